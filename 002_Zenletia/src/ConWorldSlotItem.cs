/*
 * Runs one reel of the slot machine: Initialize sets up references once and shows a first icon,
 * ShowIntro and ShowRolling replay position tweens, and each end of the rolling tween draws a new
 * random icon and restarts it until ShowResult has reserved a type. The reserved type is shown on
 * the next tween end, followed by the result tween and a Spine flash.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Zenletia.Model;
using Zenletia.Support;

public class ConWorldSlotItem : MonoBehaviour {

    List<Goods> rollingGoods;

    UISprite itemSprite;
    SkeletonAnimation slotSpine;

    TweenPosition introTween;
    TweenPosition rollingTween;
    TweenPosition resultTween;
    bool initialized = false;
    bool resultReserved = false;
    GoodsType resultReservedGoodsType;
    
    private void InitializeRefObject()
    {
        if (!initialized)
        {
            itemSprite = transform.Find("ItemSprite").GetComponent<UISprite>();
            slotSpine = transform.Find("SlotSpine").GetComponent<SkeletonAnimation>();
            // Moving the Spine object to this item's parent keeps it from being moved by the
            // item's position tweens.
            slotSpine.transform.parent = transform.parent;

            var tweenPositions = new List<TweenPosition>();
            this.GetComponents(tweenPositions);

            // The three tweens on this object are told apart by tweenGroup 0, 1 and 2.
            introTween = tweenPositions.Find(m => m.tweenGroup == 0);
            rollingTween = tweenPositions.Find(m => m.tweenGroup == 1);
            resultTween = tweenPositions.Find(m => m.tweenGroup == 2);
            introTween.AddOnFinished(OnEndIntro);
            rollingTween.AddOnFinished(OnEndRolling);
            resultTween.AddOnFinished(OnEndResult);

            StartCoroutine("InitializeSpine");
            initialized = true;
        }
    }

    public void Initialize(List<Goods> rewards, int initialIndex)
    {
        gameObject.SetActive(true);
        InitializeRefObject();
        if (rewards != null)
        {
            rollingGoods = rewards;
            // An initialIndex past the end of the list picks a random entry; a null list leaves
            // the previous list and icon in place.
            if (initialIndex < rewards.Count)
            {
                SetRollingItem(rewards[initialIndex].goodsType);
            }
            else
            {
                SetRollingItem(rewards[UnityEngine.Random.Range(0, rewards.Count)].goodsType);
            }
        }
    }

    public void ShowIntro()
    {
        introTween.ResetToBeginning();
        introTween.PlayForward();
    }

    public void ShowRolling()
    {
        rollingTween.ResetToBeginning();
        rollingTween.PlayForward();
    }

    public void ShowResult(GoodsType type)
    {
        // Nothing changes yet; the reserved type is applied when the current rolling cycle ends.
        resultReserved = true;
        resultReservedGoodsType = type;
    }

    void OnEndIntro()
    {
    }

    void OnEndRolling()
    {
        if (resultReserved)
        {
            SetRollingItem(resultReservedGoodsType);

            resultTween.ResetToBeginning();
            resultTween.PlayForward();
            resultReserved = false;
            resultReservedGoodsType = GoodsType.NONE;

            StartCoroutine("PlaySlotSpine");
        }
        else
        {
            SetRollingItem(rollingGoods[UnityEngine.Random.Range(0, rollingGoods.Count)].goodsType);
            // Each new cycle lasts a random 0.15 to 0.3 seconds.
            rollingTween.duration = UnityEngine.Random.Range(0.15f, 0.3f);

            rollingTween.ResetToBeginning();
            rollingTween.PlayForward();
        }
    }

    void OnEndResult()
    {
    }

    IEnumerator PlaySlotSpine()
    {
        // The flash starts at 70 percent of the result tween, for example 0.35 seconds into a 0.5
        // second tween.
        yield return new WaitForSeconds(resultTween.duration * 0.7f);

        slotSpine.gameObject.SetActive(true);
        slotSpine.state.SetAnimation(0, "eff_slot", false);
        SoundManager.instance.PlaySound("se_slotmachine_check");
    }

    private void SetRollingItem(GoodsType type)
    {
        itemSprite.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(type);
    }

    IEnumerator InitializeSpine()
    {
        // The object is active only until its animation state exists, so the End handler can be
        // attached; that handler hides the flash whenever a clip ends.
        slotSpine.gameObject.SetActive(true);

        while (slotSpine.state == null) yield return null;

        slotSpine.state.End += delegate
        {
            slotSpine.gameObject.SetActive(false);
        };

        slotSpine.gameObject.SetActive(false);
    }
}
