/*
 * Shows a single goods reward — icon, localized name and amount — in a RewardWindow. Initialize
 * accepts only a Goods object; otherwise it destroys itself and returns null. ShowItem fills the
 * UI and uses the window's CurrentInfo to decide whether the post description and title appear.
 * Show, run as a coroutine, plays a sound, re-enables touch, and after half a second calls
 * HideRewardFrom. Hide fades the object out and removes it.
 */
using UnityEngine;
using System;
using System.Collections;
using Zenletia.Model;
using Zenletia.Support;

public class Reward_Item : MonoBehaviour, IRewardObject
{
    Goods goods;
    RewardWindow rewardWindow;

    public IRewardObject Initialize(RewardWindow rewardWindow, object reward)
    {
        this.rewardWindow = rewardWindow;
        if (reward is Goods)
        {
            goods = reward as Goods;
        }

        if(goods == null)
        {
            UnityEngine.Object.Destroy(gameObject);
            return null;
        }

        ShowItem();

        return this;
    }

    public void Hide()
    {
        // The fade and the self-destroy delay are both 0.5 seconds, so the object disappears as
        // the fade ends.
        TweenAlpha.Begin(gameObject, 0.5f, 0);
        SelfDestroyObject self = gameObject.AddComponent<SelfDestroyObject>();
        self.defaultDelay = 0.5f;
    }

    public void Destroy()
    {
        if (gameObject)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    public IEnumerator Show()
    {
        gameObject.SetActive(true);

        SoundManager.instance.PlaySound("se_reward_get");

        rewardWindow.ShowButtons(RewardWindow.RewardWindowButton.Ok);

        // 일단 제일 나중에 보상이 지급된 아이템만 보상창에 띄워주므로,
        // 보상 지급완료시 터치 풀어줌
        SceneManager.instance.SetTouchActivate(true);

        yield return new WaitForSeconds(0.5f);
        ///     보상창 닫힌 후부터 터치가 작동하지 않아 추가함
        rewardWindow.HideRewardFrom();
    }

    void ShowItem()
    {
        Transform iconTrans = transform.FindChild("icon");
        UISprite iconSprite = iconTrans != null ? iconTrans.GetComponent<UISprite>() : null;
        if (iconSprite)
        {
            // The icon is first sized to the sprite, then enlarged by 1.3 on x and y.
            iconSprite.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(goods.goodsType);
            iconSprite.MakePixelPerfect();
            iconSprite.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
        }

        Transform titleTrans = transform.FindChild("info/name");
        UILabel titleLabel = titleTrans != null ? titleTrans.GetComponent<UILabel>() : null;
        if (titleLabel)
        {
            // The key uses the enum's numeric value: a goods type with value 5 gives
            // "Text.Item.5.Name".
            titleLabel.text = I2.Loc.ScriptLocalization.Get("Text.Item." + (int)goods.goodsType + ".Name");

        }

        Transform amountTrans = transform.FindChild("info/amount");
        UILabel amountLabel = amountTrans != null ? amountTrans.GetComponent<UILabel>() : null;
        if (amountLabel)
        {
            // Displays as, for example, " x3" for an amount of 3.
            amountLabel.text = " x" + goods.amount;
        }

        try
        {
            transform.FindChild("info").GetComponent<CenterAlign>().RecenterOnUpdate = true;
        }
        catch
        {
        }

        // PostDesc is hidden for anniversary, event and attendance boxes, SpecialShop, a Box whose
        // rewardFrom is the string "3", ItemGacha and BlockCollectEvent. It is shown in every
        // other case, including when there is no window or no CurrentInfo.
        GameObject postDesc = transform.FindChild("PostDesc") != null ? transform.FindChild("PostDesc").gameObject : null;
        if (postDesc)
        {
            if (rewardWindow != null && rewardWindow.CurrentInfo != null &&
                (((rewardWindow.CurrentInfo.rewardFrom is RewardWindow.BoxType) && ((RewardWindow.BoxType)rewardWindow.CurrentInfo.rewardFrom == RewardWindow.BoxType.ANNIVERSARY || (RewardWindow.BoxType)rewardWindow.CurrentInfo.rewardFrom == RewardWindow.BoxType.EVENT || (RewardWindow.BoxType)rewardWindow.CurrentInfo.rewardFrom == RewardWindow.BoxType.ATTENDANCE))
                  || rewardWindow.CurrentInfo.from == RewardWindow.RewardFrom.SpecialShop ||
                  (rewardWindow.CurrentInfo.from == RewardWindow.RewardFrom.Box && rewardWindow.CurrentInfo.rewardFrom is string && (string)rewardWindow.CurrentInfo.rewardFrom == "3")
                  || rewardWindow.CurrentInfo.from == RewardWindow.RewardFrom.ItemGacha || rewardWindow.CurrentInfo.from == RewardWindow.RewardFrom.BlockCollectEvent))
                postDesc.SetActive(false);
            else
                postDesc.SetActive(true);
        }

        // The title is only switched on here, for ItemGacha and BlockCollectEvent. In other cases
        // it keeps whatever state the object already had.
        Transform titleUI = this.transform.Find("title");
        if (titleUI != null && rewardWindow != null && rewardWindow.CurrentInfo != null)
        {
            if (rewardWindow.CurrentInfo.from == RewardWindow.RewardFrom.ItemGacha || rewardWindow.CurrentInfo.from == RewardWindow.RewardFrom.BlockCollectEvent)
            {
                titleUI.gameObject.SetActive(true);
            }
        }
    }


}
