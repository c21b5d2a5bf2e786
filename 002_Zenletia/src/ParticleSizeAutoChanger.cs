/*
 * Once, multiplies start size and start speed of every particle system here and below by this
 * object's local x scale. For example, scale 0.5 turns size 2 into 1.
 */
using UnityEngine;

public class ParticleSizeAutoChanger : MonoBehaviour
{

    /// <summary>
    /// Lets whichever of Awake or Start runs first do the scaling, and makes the other skip it.
    /// </summary>
    private bool _is_init = false;

    // Use this for initialization
    public void Start()
    {
        if (_is_init) return;
        _init();
    }

    public void Awake()
    {
        if (_is_init) return;
        _init();
    }

    void _init()
    {
        var _cur_scale = this.transform.localScale.x;
        var _ps = this.GetComponentsInChildren<ParticleSystem>();
        foreach (var _p in _ps)
        {
            _p.startSize = _p.startSize * _cur_scale;
            _p.startSpeed = _p.startSpeed * _cur_scale;
        }
        _is_init = true;
    }
}
