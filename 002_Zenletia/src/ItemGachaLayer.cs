/*
 * Runs an item gacha window: opening it requests the gacha product and event info from the server
 * while a coroutine brings up the machine and capsule Spine animations. From then on Spine
 * animation events drive the UI, showing the pull buttons, dimming the screen, revealing the
 * capsule and opening the reward window. A pull asks for confirmation, calls the free-pull or
 * purchase API, then plays the click animation. When the reward window closes, ResetGacha returns
 * the machine to idle and shows the buttons again. isPlayingGacha is set when a pull starts and
 * cleared on failure or reset; while it is set, closing and further clicks are ignored.
 */
using System.Collections.Generic;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using I2.Loc;
using Zentazo;
using System.Collections;
using UnityEngine;
using Logger = Zentazo.Logger;


public class ItemGachaLayer : WindowBase
{
    private Spine.Unity.SkeletonAnimation gachaMachineSpine;

    private Spine.Unity.SkeletonAnimation gachaCapsuleSpine;

    private GameObject selfDim;

    private GameObject bgLightSprite;

    private GameObject buttonRoot;

    private GameObject freeButton;
    private GameObject couponButton;
    private GameObject conButton;

    private UILabel couponCountLabel;
    private UILabel conCountLabel;

    /// <summary>
    /// First product from the ItemGachaProduct response, or null if the list was empty. Its price
    /// fills the coin label and its productId is sent for coupon and coin pulls.
    /// </summary>
    private Product conProduct;
    /// <summary>
    /// Filled from the free-pull or purchase response and read when the capsule-open event fires;
    /// while null, no reward is shown and the machine just resets.
    /// </summary>
    private Goods rewardGood;

    // To prevent duplicate calls
    private bool isPlayingGacha = false;

    private enum GachaButtonState
    {
        FREE,
        COUPON,
        CON
    }
    /// <summary>
    /// Recomputed in SetButtonState; selects which API path ProcessBuyItemGacha takes.
    /// </summary>
    private GachaButtonState buttonState = GachaButtonState.CON;

    protected override void GetRefObject()
    {
        // Children are found by path, so these names must match the prefab hierarchy or
        // GetComponent is called on null.
        gachaMachineSpine = transform.Find("GachaMachine").GetComponent<Spine.Unity.SkeletonAnimation>();
        gachaCapsuleSpine = transform.Find("GachaCapsule").GetComponent<Spine.Unity.SkeletonAnimation>();

        selfDim = transform.Find("DimPanel").gameObject;
        // Dim, backlight and buttons start hidden; Spine events turn them on later.
        selfDim.SetActive(false);

        bgLightSprite = transform.Find("BgLightSprite").gameObject;
        bgLightSprite.SetActive(false);

        buttonRoot = transform.Find("GachaButton").gameObject;
        buttonRoot.SetActive(false);

        freeButton = transform.Find("GachaButton/FreeButton").gameObject;
        couponButton = transform.Find("GachaButton/CouponButton").gameObject;
        conButton = transform.Find("GachaButton/ConButton").gameObject;
    }

    // 버튼이 보이기 시작할 때 쓰는 함수
    private void SetButtonState()
    {
        // Example: free is false and the user holds 2 coupons, so the state is COUPON; with 0
        // coupons it is CON and the coin price label is filled in.
        User user = LineGameManager.instance.GetUser();

        // Without gacha info or a user, or without a product to pay a pull that is not free, the
        // layer closes and no buttons are shown.
        if (SharedData.instance.itemGachaInfo != null && user != null && (SharedData.instance.itemGachaInfo.free || conProduct != null))
        {
            if (SharedData.instance.itemGachaInfo.free)
            {
                buttonState = GachaButtonState.FREE;
            }
            else
            {

                buttonState = user.GetOwnItemCount(GoodsType.GACHA_COUPON) > 0 ? GachaButtonState.COUPON : GachaButtonState.CON;
            }
        }
        else
        {
            // When reached from ResetGacha, isPlayingGacha is still true, so CloseByButton does
            // nothing at that point.
            CloseByButton();
            return;
        }

        freeButton.SetActive(buttonState == GachaButtonState.FREE);
        couponButton.SetActive(buttonState == GachaButtonState.COUPON);
        conButton.SetActive(buttonState == GachaButtonState.CON);

        if (buttonState == GachaButtonState.CON)
        {
            // The coin label is only looked up in the coin state, where conProduct is known to be
            // non-null.
            conCountLabel = conButton.transform.Find("CountLabel").GetComponent<UILabel>();
            conCountLabel.text = conProduct.salePrice.ToString();
        }

        buttonRoot.SetActive(true);
    }

    private void ProcessGachaAnimation()
    {
        // The rest of the pull is driven by the Spine events handled in Spine_state_Event.
        gachaMachineSpine.state.SetAnimation(0, "3_click", false);

        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_gacha_2");

        // Invoked by method name, so renaming CapsuleSound requires changing this string.
        Invoke("CapsuleSound", 2.5f);

        SceneManager.instance.LoadLayer("RewardWindow");
    }

    #region Override method
    public override void Initialize(params object[] param)
    {
        base.Initialize(param);

        Show();
        // Started by name, so the string must match the coroutine InitializeSpine.
        StartCoroutine("InitializeSpine");
    }

    private void Show()
    {
        // The response is asynchronous; if the button event fires first, SetButtonState sees
        // whatever itemGachaInfo and conProduct hold at that moment.
        ApiRequest.ItemGachaProduct().Call(result =>
        {
            if (result.products != null && result.products.Count > 0)
            {
                conProduct = result.products[0];
            }

            SharedData.instance.itemGachaInfo = result.gachaEvent;

            // Without an active gacha event there is nothing to pull, so the layer closes.
            if (result.gachaEvent == null)
            {
                CloseByButton();
                return;
            }
        }, e =>
        {
            Logger.LogError(e.ToString());
        });

        this.Show(() => {
            if (ZenleTiaUtils.CheckTutorial(TutorialType.ITEM_GACHA))
            {
                //튜토리얼 보이기
                SimpleTutorialLayer.ShowTutorial(false, TutorialType.ITEM_GACHA);
            }
        }, false);
    }

    public override bool Closeable
    {
        get { return true; }
    }

    /// <summary>
    /// Closing is ignored while a pull runs; after hiding, the world menu's gacha button is
    /// refreshed.
    /// </summary>
    public override void CloseByButton()
    {
        if (!isPlayingGacha)
        {
            SceneManager.instance.HideLayer(() => UpdateMenuButton());
        }
    }
    #endregion

    #region Gacha button action
    public void OnClickGachaButton()
    {
        if (!isPlayingGacha)
        {
            // Example: price 300 with 200 coins gives the shortage popup, whose OK opens the shop
            // on the coin group.
            if (buttonState == GachaButtonState.CON && conProduct.salePrice > LineGameManager.instance.GetUser().totalCoin)
            {
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, ScriptLocalization.Get("Text.CoinLack"),
                        okCallback: () => SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, ProductGroup.COIN));
            }
            else
            {
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, "아이템 뽑기를 돌리실래요?",
                        okCallback: ProcessBuyItemGacha);
            }
        }
    }

    private void ProcessBuyItemGacha()
    {
        // Set before any request so repeated taps and close attempts are ignored until FailToGacha
        // or ResetGacha clears it.
        isPlayingGacha = true;

        if (buttonState == GachaButtonState.FREE)
        {
            ApiRequest.FreeItemGacha().Call(result =>
            {
                if (result.rewardGoods != null && result.rewardGoods.Count > 0)
                {
                    rewardGood = result.rewardGoods[0];
                }
                SharedData.instance.itemGachaInfo = result.gachaEvent;

                ProcessGachaAnimation();

            }, e =>
            {
                Logger.LogError(e.ToString());

                // The free-pull limit error gets its own message; every other error shows the
                // generic failure text.
                if (e == ApiErrorType.EXCEED_FREE_GACHA_LIMIT)
                {
                    FailToGacha("무료뽑기 횟수를 초과했어요!");
                }
                else
                {
                    FailToGacha("무료뽑기에 실패했어요!");
                }
            });
        }
        else if (buttonState == GachaButtonState.COUPON)
        {
            // Coupon and coin pulls send the same purchase request with conProduct's id.
            PurchaseGachaProduct();
        }
        else if (buttonState == GachaButtonState.CON)
        {
            PurchaseGachaProduct();
        }
    }

    private void PurchaseGachaProduct()
    {
        Hashtable reqPacket = new Hashtable();
        reqPacket.Add("productId", conProduct.productId);

        ApiRequest.Purchase(reqPacket).Call(result =>
        {
            if (result.purchaseResults != null && result.purchaseResults.Count > 0)
            {
                // Only the type and amount of the first purchase result become the reward.
                rewardGood = new Goods();
                rewardGood.goodsType = result.purchaseResults[0].goodsType;
                rewardGood.amount = result.purchaseResults[0].amount;
            }

            // 구매 뽑기의 경우 응답 패킷에 gachaEvent 정보가 없을 수 있기 때문에 필요할 때 요청한다.
            if (result.gachaEvent == null)
            {
                // The animation plays whether the info refetch succeeds or fails, so the pull
                // always continues.
                ApiRequest.ItemGachaProduct().Call(r => {
                    if (r != null)
                    {
                        SharedData.instance.itemGachaInfo = r.gachaEvent;
                    }
                    ProcessGachaAnimation();
                }, e =>
                {
                    Logger.LogError(e.ToString());
                    ProcessGachaAnimation();
                });
            }
            else
            {
                ProcessGachaAnimation();
            }            

        }, e =>
        {
            // The purchase error is not logged; only the failure popup is shown.
            FailToGacha("아이템 뽑기에 실패했어요!");
        });
    }

    private void FailToGacha(string msg)
    {
        // Cleared first so that CloseByButton in the popup's OK callback actually hides the layer.
        isPlayingGacha = false;
        SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, msg,
            okCallback: () => { CloseByButton(); });
    }
    #endregion

    #region Spine Animation Functions
    private void CapsuleSound()
    {
        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_gacha_3");
    }

    IEnumerator InitializeSpine()
    {
        // Waits 0.5 s, activates both skeletons, then polls each frame until both AnimationStates
        // exist before subscribing to events.
        yield return new WaitForSeconds(0.5f);

        gachaMachineSpine.gameObject.SetActive(true);
        gachaCapsuleSpine.gameObject.SetActive(true);

        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_gacha_1");

        while (gachaMachineSpine.state == null || gachaCapsuleSpine.state == null)
        {
            yield return null;
        }
        
        // Both skeletons report to the same handler, and subscription happens once per run of this
        // coroutine.
        gachaMachineSpine.state.Event += Spine_state_Event;
        gachaCapsuleSpine.state.Event += Spine_state_Event;

        // 기본적으로 hide 시킨다.
        gachaCapsuleSpine.gameObject.SetActive(false);

        // The machine switches to the looping idle animation 1.5 s after the capsule is hidden.
        yield return new WaitForSeconds(1.5f);

        gachaMachineSpine.state.SetAnimation(0, "2_idle", true);
    }

    /// <summary>
    /// Spine event
    /// 실제 연출을 반복할 수 있도록 State들을 재설정 해준다.
    /// </summary>
    /// <param name="state"></param>
    /// <param name="trackIndex"></param>
    /// <param name="e"></param>
    void Spine_state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Cases match Spine event names exactly; an event with any other name falls through and is
        // ignored.
        switch (e.Data.Name)
        {
            // Show ItemGachaMachine
            case "01_backlight,button_start":
                // Buttons and backlight appear together when the machine's start event fires.
                SetButtonState();
                bgLightSprite.SetActive(true);
                break;

            // Hide
            case "button_end":
                buttonRoot.SetActive(false);
                break;

            case "capsule_change,dimd_on":
                // The capsule animation restarts from the beginning on every pull.
                gachaCapsuleSpine.state.SetAnimation(0, "capsule", false);
                gachaCapsuleSpine.gameObject.SetActive(true);
                selfDim.SetActive(true);
                break;

            // Maybe show RewardWindow
            case "effect_capsule_open":
                // If no reward was recorded, the gacha resets immediately and no onClose handler
                // is attached.
                var window = SceneManager.instance.ShowLayer<RewardWindow>("RewardWindow");
                if (rewardGood != null)
                {
                    window.InitializeWindow(RewardWindow.RewardFrom.ItemGacha, null, rewardGood);
                }
                else
                {
                    ResetGacha();
                    return;
                }
                window.onClose = () =>
                {
                    /// 보상창 닫기가 되고나서 Gacha 연출 초기화 및 다시 버튼 활성화
                    ResetGacha();
                };
                window.Show();
                // Raises the capsule above the reward window, for example one whose highest order
                // is 10 puts the capsule at 11.
                gachaCapsuleSpine.GetComponent<MeshRenderer>().sortingLayerName = window.SortingLayerName;
                gachaCapsuleSpine.GetComponent<MeshRenderer>().sortingOrder = window.SortingOrderMax + 1;
                break;

            case "sfx":
                break;

            case "reward_start":
                // Puts the capsule back at this layer's own sorting layer and order.
                gachaCapsuleSpine.GetComponent<MeshRenderer>().sortingLayerName = this.SortingLayerName;
                gachaCapsuleSpine.GetComponent<MeshRenderer>().sortingOrder = this.SortingOrderMax;
                break;
        }

    }

    void ResetGacha()
    {
        selfDim.SetActive(false);
        gachaCapsuleSpine.gameObject.SetActive(false);

        // Clearing tracks and restoring the setup pose removes leftover click-animation state
        // before idle starts again.
        gachaMachineSpine.state.ClearTracks();
        gachaMachineSpine.skeleton.SetToSetupPose();

        gachaMachineSpine.state.SetAnimation(0, "2_idle", true);

        SetButtonState();

        // Cleared last, after the buttons have been shown again.
        isPlayingGacha = false;
    }
    #endregion

    void UpdateMenuButton()
    {
        // The menu button is refreshed only in the World scene and only when a menu exists.
        if (Application.loadedLevelName == "World" && SceneManager.instance.menu != null)
        {
            SceneManager.instance.menu.UpdateItemGacha();
        }
    }
}
