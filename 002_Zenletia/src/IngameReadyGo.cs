/*
 * Plays the READY/GO intro before a round. Initialize finds the Spine skeleton and subscribes to
 * its events. Show raises the object to y = 50, activates it and starts PlayAnimation.
 * PlayAnimation spawns and zooms in the user's equipped pet, waits for the skeleton state, then
 * starts the one-shot intro. Named Spine events trigger voice lines, and block_open zooms the pet
 * out and fires onComplete before the animation ends. The Complete handler unsubscribes and
 * destroys the object.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ZenleTia.Extensions;
using ZentazoGameObjectExtension;
using Zenletia.Support;
using Solvilin;
using Spine.Unity;
using Zenletia.Model;

public class IngameReadyGo : MonoBehaviour
{
    SkeletonAnimation spineAnimation;

    Friend friend;

    System.Action onComplete;
    
    public static IngameReadyGo Create(GameObject parent)
    {
        var prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "IngameReadyGo");
        
        if (prefab)
        {
            return NGUITools.AddChild(parent, prefab).GetComponent<IngameReadyGo>().Initialize();
        }

        return null;
    }

    public void Show(Action onComplete)
    {
        this.onComplete = onComplete;

        transform.SetLocalpositionY(50F);

        gameObject.SetActive(true);
        
        StartCoroutine(PlayAnimation());
    }

    private IEnumerator PlayAnimation()
    {
        // 育成中のベビーがいた場合出してしまう
        var user = Zenletia.Support.LineGameManager.instance.GetUser();

        // A pet is shown only when a user, an equipped pet and a non-empty friendId all exist.
        if(user != null && user.GetEquipPet() != null && !string.IsNullOrEmpty(user.GetEquipPet().friendId))
        {
            friend = Friend.Create(user.GetEquipPet().friendId, gameObject, null);
            if (friend)
            {
                friend.SetSortingLayer("Popup");
                friend.SetSortingOrder(50);
                friend.ChangePivotPoint(false);
                // Places the pet 100 units below the banner's origin.
                friend.transform.localPosition = new Vector3(0, -100F);
                StartCoroutine(ZoomFriend(true));
            }
        }
        
        // Polls once per frame until the skeleton has built its AnimationState.
        while( spineAnimation.state == null )
        {
            yield return null;
        }

        spineAnimation.state.SetAnimation(0, "ingame_ready_base2", false);
    }

    /// <summary>
    /// Moves Scale between 0 and 1 at 4 units per second, so a full zoom takes about 0.25 s. The
    /// exact equality check works because MoveTowards returns the target once it is within range.
    /// </summary>
    private IEnumerator ZoomFriend(bool zoomIn)
    {
        if (friend)
        {
            var from = zoomIn ? 0f : 1f;
            var to = 1f - from;
            friend.Scale = from;

            while(true)
            {
                friend.Scale = Mathf.MoveTowards(friend.Scale, to, Time.deltaTime * 4f);

                if(friend.Scale == to)break;

                yield return null;
            }
 
            // Only a zoom-in ends with the pet starting its action.
            if(zoomIn)
            {
                friend.DoAction(0f);
            }
        }
    }

    void Ready()
    {
        SoundManager.instance.Play("voice_ready");
    }

    void Go()
    {
        SoundManager.instance.Play("voice_go");
    }

    /// <summary>
    /// Fired from the block_open event, not from Complete, so the caller resumes while the
    /// animation is still finishing.
    /// </summary>
    void raiseEvent()
    {
        if(onComplete != null)onComplete();
    }

    IngameReadyGo Initialize()
    {
        GetObjectReference();

        spineAnimation.state.Event += SpineAnimation_state_Event;
        spineAnimation.state.Complete += SpineAnimation_state_Complete;

        return this;
    }

    private void SpineAnimation_state_Complete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        spineAnimation.state.Event -= SpineAnimation_state_Event;
        spineAnimation.state.Complete -= SpineAnimation_state_Complete;

        // Destroying the object also stops any ZoomFriend coroutine still running on it.
        Destroy(gameObject);
    }

    private void SpineAnimation_state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        var name = (e != null && e.Data != null) ? e.Data.Name : null;
        switch (name)
        {
            case "ready":
                Ready();
                break;

            case "go":
                Go();
                break;

            case "block_open":
                StartCoroutine(ZoomFriend(false));
                raiseEvent();
                break;

            default:
                // Unrecognised event names are logged as errors, including null when the event has
                // no data.
                Debug.LogError(name);
                break;
        }
    }

    private void GetObjectReference()
    {
        spineAnimation = transform.FindChild("spine").GetComponent<SkeletonAnimation>();
    }
}
