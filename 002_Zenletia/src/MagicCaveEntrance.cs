/*
 * Controls the magic cave entrance visuals. Initialize finds the Spine child and the escape
 * particle, and it must run before ShowEffect. ShowEffect switches to the escape look.
 * CaveAnimation turns the rotating effect on or off, and EntrancePosition gives a fixed point on
 * the entrance in world space.
 */
using Spine.Unity;
using UnityEngine;

public class MagicCaveEntrance : MonoBehaviour
{
    private SkeletonAnimation spine;
    private GameObject escapeParticle;

    public MagicCaveEntrance()
    {
    }

    public void Initialize()
    {
        this.spine = this.transform.FindChild("spine").GetComponent<SkeletonAnimation>();
        this.escapeParticle = this.transform.FindChild("escape_particle").gameObject;
    }

    public void ShowEffect()
    {
        this.spine.gameObject.SetActive(true);
        this.escapeParticle.SetActive(true);
        this.transform.FindChild("sprite/effect").gameObject.SetActive(false);
        // Hides the idle effect and stops its particles when the escape visuals start.
        this.transform.FindChild("sprite/particle").GetComponent<ParticleSystem>().Stop();
    }

    public Vector3 EntrancePosition
    {
        get
        {
            // Converts the local offset (9, -21, 0) to world space, so the point follows the
            // entrance's position, rotation and scale.
            return this.transform.TransformPoint(9f, -21f, 0.0f);
        }
    }

    public void CaveAnimation(bool enabled)
    {
        Transform transform = this.transform.FindChild("sprite/effect");
        // Returns quietly when the effect child or its rotation tween is missing.
        if (!transform)
            return;
        TweenRotation360 component = transform.GetComponent<TweenRotation360>();
        if (!component)
            return;
        component.enabled = enabled;
    }
}
