/*
 * Replays a non-looping UISpriteAnimation at random intervals. Each play runs to its end, rewinds
 * and pauses, then schedules the next play after a random delay between delayFrom and delayTo,
 * clamped at zero. The waiting flag stops a pending Invoke from starting a second play while one
 * is still running.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UISpriteAnimation))]
public class SpriteAnimationController : MonoBehaviour
{
    public float delayFrom;
    public float delayTo;

    UISpriteAnimation spriteAnimation;
    bool waiting = false;
    
    void Awake()
    {
        spriteAnimation = GetComponent<UISpriteAnimation>();
        spriteAnimation.loop = false;

        PlayAnimation();
    }
    
    void InvokeAnimation()
    {
        CancelInvoke("PlayAnimation");
        
        var invokeTime = Mathf.Max(0f, Random.Range(delayFrom, delayTo));
        Invoke("PlayAnimation", invokeTime);
    }
    
    void PlayAnimation()
    {
        if (!waiting)
        {
            StartCoroutine(WaitForPlayAnimation());
        }
    }
    
    IEnumerator WaitForPlayAnimation()
    {
        spriteAnimation.Play();
        waiting = true;
        
        while (spriteAnimation.isPlaying)
            yield return null;
        
        waiting = false;
        spriteAnimation.ResetToBeginning();
        spriteAnimation.Pause();
        
        InvokeAnimation();
    }
}
