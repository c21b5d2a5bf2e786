/*
 * Plays the time-extension banner before play resumes. Initialize finds the two Spine skeletons
 * and subscribes the same Event and Complete handlers to both. Show picks the no-item skeleton for
 * NONE and the item skeleton otherwise, sets a 10sec or 20sec skin, and starts a one-shot
 * animation. Each Spine event plays a counting sound. On completion, all handlers are removed, and
 * 0.2 s later raiseEvent calls onComplete and destroys the object.
 */
using System;
using UnityEngine;
using ZenleTia.Extensions;
using ZentazoGameObjectExtension;
using Spine.Unity;
using Zenletia.Model;

public class IngameReadyForExtendTime : MonoBehaviour
{
    SkeletonAnimation spineAnimation;
    SkeletonAnimation spineAnimationForNoItem;

    System.Action onComplete;

    public static IngameReadyForExtendTime Create(GameObject parent)
    {
        var prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "IngameReadyForExtendTime");
        
        if (prefab)
        {
            return NGUITools.AddChild(parent, prefab).GetComponent<IngameReadyForExtendTime>().Initialize();
        }

        return null;
    }

    public void Show(GoodsType itemType, Action onComplete)
    {
        this.onComplete = onComplete;

        var spine = itemType == GoodsType.NONE ? spineAnimationForNoItem : spineAnimation;

        switch(itemType)
        {
            case GoodsType.ADHOC_TIME_EXTENDER_10:
            case GoodsType.ADHOC_TIME_EXTENDER_2_10:
            spine.skeleton.SetSkin("10sec");
            break;
            case GoodsType.ADHOC_TIME_EXTENDER_20:
            case GoodsType.ADHOC_TIME_EXTENDER_2_20:
            spine.skeleton.SetSkin("20sec");
            break;
            // Any other type, NONE included, uses the 10sec skin.
            default:
            // 予防的
            spine.skeleton.SetSkin("10sec");
            break;
        }

        // Track 0 without looping, so Complete fires once per Show.
        spine.state.SetAnimation(0, "animation", false);

    }

    /// <summary>
    /// Called by name through Invoke, so renaming it silently stops completion.
    /// </summary>
    void raiseEvent()
    {
        if (onComplete != null)
        {
            onComplete();
        }

        Destroy(gameObject);
    }

    IngameReadyForExtendTime Initialize()
    {
        GetObjectReference();

        spineAnimation.state.Event += SpineAnimation_state_Event;
        spineAnimation.state.Complete += SpineAnimation_state_Complete;

        spineAnimationForNoItem.state.Event += SpineAnimation_state_Event;
        spineAnimationForNoItem.state.Complete += SpineAnimation_state_Complete;

        return this;
    }

    private void SpineAnimation_state_Complete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Unsubscribing from both skeletons first keeps later events from replaying the sound or
        // scheduling raiseEvent again.
        spineAnimation.state.Event -= SpineAnimation_state_Event;
        spineAnimation.state.Complete -= SpineAnimation_state_Complete;

        spineAnimationForNoItem.state.Event -= SpineAnimation_state_Event;
        spineAnimationForNoItem.state.Complete -= SpineAnimation_state_Complete;

        // Invoke runs on scaled time and needs this component alive and enabled.
        Invoke("raiseEvent", 0.2f);
    }

    private void SpineAnimation_state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        SoundManager.instance.PlaySound("se_retry_count");
        
        var name = (e != null && e.Data != null) ? e.Data.Name : null;
    }

    private void GetObjectReference()
    {
        spineAnimation = transform.FindChild("spine").GetComponent<SkeletonAnimation>();
        spineAnimationForNoItem = transform.FindChild("spine_noitem").GetComponent<SkeletonAnimation>();
    }
}
