/*
 * At Start, applies one render queue value to the materials of every mesh, legacy particle and
 * particle system renderer on this object and its children.
 */
using UnityEngine;

public class LV1_RQChanger : MonoBehaviour
{

    public int RenderQueue;

    // Use this for initialization
    void Start()
    {
        Transform[] _ts = this.GetComponentsInChildren<Transform>();
        foreach (Transform _t in _ts)
        {
            var _mr = _t.gameObject.GetComponent<MeshRenderer>();
            var _pr = _t.gameObject.GetComponent<ParticleRenderer>();
            var _pr2 = _t.gameObject.GetComponent<ParticleSystemRenderer>();
            if (_mr != null && _mr.sharedMaterial != null)
            {
                // sharedMaterial changes the material asset itself, so every other renderer using
                // that material gets the same queue.
                _mr.sharedMaterial.renderQueue = RenderQueue;
            }
            if (_pr != null && _pr.sharedMaterial != null)
            {
                _pr.sharedMaterial.renderQueue = RenderQueue;
            }
            if (_pr2 != null && _pr2.sharedMaterial != null)
            {
                _pr2.sharedMaterial.renderQueue = RenderQueue;
            }
        }
    }

}
