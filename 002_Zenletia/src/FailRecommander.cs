/*
 * Shows a purchase suggestion on the stage fail screen when the last two entries of the shared
 * repeated-fail history name the same stage, then clears that history. Suggestions come from a
 * rotation of eight types kept as a list saved per user: each showing takes the head of the list
 * and saves the rest, and an empty or missing list is rebuilt in its fixed order. SetItem fills
 * the labels and icon for the drawn type and, where matching products or a special sale exist,
 * stores a BuyAction that opens the matching shop layer. OnClickBuy runs that action, and the
 * opened window's OnActivatedFromBack callback hides this object.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

/// <summary>
/// Fail Recommander
/// 스테이지 실패 화면에서 부스터 아이템 추천
/// 같은 스테이지 연속 두 번 실패 시 추천
/// 추천 화면은 큐로 관리
/// </summary>
public class FailRecommander : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Type currently on screen, set by DequeueNewRecommandType. CreateItemInfo reads it again when
    /// the buy button is tapped, so it must still match what SetItem displayed.
    /// </summary>
    FailRecommandType recommandType;
    /// <summary>
    /// Remaining rotation, whose first element is shown next. Show always reloads it from prefs, so
    /// its in-memory value between showings is not relied on.
    /// </summary>
    List<FailRecommandType> recommandTypeQueue;
    /// <summary>
    /// Found by child path in InitRefObject and null until Show runs.
    /// </summary>
    UILabel titleLabel, descLabel, buyButtonLabel;
    UISprite iconSprite;

    /// <summary>
    /// Format string whose {0} is filled with the user id, so each account keeps its own rotation.
    /// </summary>
    readonly string PREFS_KEY = "FailRecommandItemQueue_{0}";

    /// <summary>
    /// Set by SetItem and left null when no matching products or special sale are found.
    /// </summary>
    Action BuyAction;

    /// <summary>
    /// Fail Layer 가 Open되는 상태에서 실행시킴.
    /// Fail Layer 안의 추천자 object 이므로 레이어 외부에서 호출 불가
    /// </summary>
    public void CheckRecommandAndShow()
    {
        // 2번 연속 fail 했는가?
        if (AlwaysOnMonoBehaviour<SharedData>.instance.repeatedFailStageHistory == null)
        {
            Zentazo.Logger.LogError("SharedData's playStageNumHistory is NULL!");
            return;
        }

        // At least two entries are needed to compare the last two; with fewer, nothing is shown
        // and the history is kept.
        if (AlwaysOnMonoBehaviour<SharedData>.instance.repeatedFailStageHistory.Count > 1)
        {
            // The last entry is the stage just failed and the one before it the previous fail. For
            // example, history [3, 5, 5] compares 5 with 5 and shows the recommender.
            int currentHistory = AlwaysOnMonoBehaviour<SharedData>.instance.repeatedFailStageHistory[AlwaysOnMonoBehaviour<SharedData>.instance.repeatedFailStageHistory.Count - 1];
            int previousHistory = AlwaysOnMonoBehaviour<SharedData>.instance.repeatedFailStageHistory[AlwaysOnMonoBehaviour<SharedData>.instance.repeatedFailStageHistory.Count - 2];

            if (currentHistory == previousHistory)
            {
                Show();
                // 연속 실패 스테이지 히스토리는 추천자 노출시 초기화
                AlwaysOnMonoBehaviour<SharedData>.instance.repeatedFailStageHistory.Clear();
            }
        }
    }

    void InitRefObject()
    {
        // Paths must match the child hierarchy. If a child is absent, Find returns null and the
        // GetComponent call throws.
        titleLabel = transform.Find("TitleLabel").GetComponent<UILabel>();
        iconSprite = transform.Find("ItemIconSprite").GetComponent<UISprite>();
        descLabel = transform.Find("DescLabel").GetComponent<UILabel>();
        buyButtonLabel = transform.Find("BuyButton/Text").GetComponent<UILabel>();
    }

    /// <summary>
    /// 추천 리스트를 모두 읽었으면 다시 리스트를 초기화해줘야 함.
    /// </summary>
    void RefreshRecommandQueue()
    {
        // A new list in display order; this order is the order suggestions appear across repeated
        // double fails.
        recommandTypeQueue = new List<FailRecommandType>();

        recommandTypeQueue.Add(FailRecommandType.HINT_ITEM);
        recommandTypeQueue.Add(FailRecommandType.SHUFFLE_ITEM);
        recommandTypeQueue.Add(FailRecommandType.HAMMER_ITEM);
        recommandTypeQueue.Add(FailRecommandType.MISSILE_ITEM);
        recommandTypeQueue.Add(FailRecommandType.EASY_MODE_ITEM);
        recommandTypeQueue.Add(FailRecommandType.HEART_EXTENDER);
        recommandTypeQueue.Add(FailRecommandType.TIME_FREEZE);
        recommandTypeQueue.Add(FailRecommandType.PET_SHOP);

        // Saved at once, although DequeueNewRecommandType saves again right after the first pick.
        SaveRecommandQueue();
    }

    void LoadRecommandQueue()
    {
        // Reads the stored list for the current user, using null as the default when nothing has
        // been saved yet.
        recommandTypeQueue = PrefsUtils.GetObject<List<FailRecommandType>>(string.Format(PREFS_KEY, SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID)), null);
        // Both a missing entry and a list emptied after every type was used restart the rotation
        // from HINT_ITEM.
        if (recommandTypeQueue == null || recommandTypeQueue.Count == 0)
        {
            RefreshRecommandQueue();
        }
    }

    void SaveRecommandQueue()
    {
        PrefsUtils.SetObject(string.Format(PREFS_KEY, SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID)), recommandTypeQueue);
    }

    void DequeueNewRecommandType()
    {
        // Takes the head and saves the shortened list, so a suggestion counts as used even if the
        // player never taps buy. The list must not be empty here; LoadRecommandQueue refills an
        // empty one before the first call.
        recommandType = recommandTypeQueue[0];
        recommandTypeQueue.RemoveAt(0);
        SaveRecommandQueue();
    }

    void Show()
    {
        // References must be found before SetItem writes to them, and the queue must be loaded
        // before it is dequeued.
        InitRefObject();
        LoadRecommandQueue();
        SetItem();

        // The panel is activated only after its content is set.
        gameObject.SetActive(true);
    }

    void SetItem()
    {
        DequeueNewRecommandType();
        // Cleared on every pick so that a skipped or product-less type cannot keep the previous
        // type's action.
        BuyAction = null;

        // If the user flag shows heart extender or time freeze was already obtained, that type is
        // consumed and SetItem recurses to the next entry. For example, queue [HEART_EXTENDER,
        // TIME_FREEZE, PET_SHOP] with both flags set shows PET_SHOP and saves an empty list.
        if (recommandType == FailRecommandType.HEART_EXTENDER && LineGameManager.instance.GetUser().heartExtended == true)
        {
            SetItem();
            return;
        }

        if (recommandType == FailRecommandType.TIME_FREEZE && LineGameManager.instance.GetUser().gameFreezerPurchased == true)
        {
            SetItem();
            return;
        }

        switch (recommandType)
        {
            case FailRecommandType.HINT_ITEM:
                titleLabel.text = "힌트";
                iconSprite.spriteName = "item04_hint_normal";
                descLabel.text = ScriptLocalization.Get("Text.Ingame.LeadItemBuy.Hint");
                buyButtonLabel.text = "구매";

                List<Product> hintProducts;
                // The action is created only if the shared outplay product table has an entry
                // under this key. The captured list is passed to the item buy layer along with
                // CreateItemInfo().
                if (AlwaysOnMonoBehaviour<SharedData>.instance.outplayProducts.TryGetValue("HINT", out hintProducts))
                {
                    // Runs on the button tap. It opens the buy layer without hiding the previous
                    // layer, and this recommender is hidden when the opened window's
                    // OnActivatedFromBack callback fires.
                    BuyAction = () =>
                    {
                        WindowBase window = SceneManager.instance.ShowLayer("ItemBuy_Layer", SceneManager.HidePrevLayerType.NONE, CreateItemInfo(), hintProducts, null);
                        window.OnActivatedFromBack = () =>
                        {
                            gameObject.SetActive(false);
                        };
                    };
                }
                break;
            // Same pattern as the hint case with the SHUFFLE key; the hammer, missile and easy
            // cases differ only in labels, icon and product key.
            case FailRecommandType.SHUFFLE_ITEM:
                titleLabel.text = "블록섞기";
                iconSprite.spriteName = "item05_shuffle_normal";
                descLabel.text = ScriptLocalization.Get("Text.Ingame.LeadItemBuy.Shuffle");
                buyButtonLabel.text = "구매";

                List<Product> shuffleProducts;
                if (AlwaysOnMonoBehaviour<SharedData>.instance.outplayProducts.TryGetValue("SHUFFLE", out shuffleProducts))
                {
                    BuyAction = () =>
                    {
                        WindowBase window = SceneManager.instance.ShowLayer("ItemBuy_Layer", SceneManager.HidePrevLayerType.NONE, CreateItemInfo(), shuffleProducts, null);
                        window.OnActivatedFromBack = () =>
                        {
                            gameObject.SetActive(false);
                        };
                    };
                }
                break;
            case FailRecommandType.HAMMER_ITEM:
                titleLabel.text = "별망치";
                iconSprite.spriteName = "item06_hammer_normal";
                descLabel.text = ScriptLocalization.Get("Text.Ingame.LeadItemBuy.Hammer");
                buyButtonLabel.text = "구매";

                List<Product> hammerProducts;
                if (AlwaysOnMonoBehaviour<SharedData>.instance.outplayProducts.TryGetValue("HAMMER", out hammerProducts))
                {
                    BuyAction = () =>
                    {
                        WindowBase window = SceneManager.instance.ShowLayer("ItemBuy_Layer", SceneManager.HidePrevLayerType.NONE, CreateItemInfo(), hammerProducts, null);
                        window.OnActivatedFromBack = () =>
                        {
                            gameObject.SetActive(false);
                        };
                    };
                }
                break;
            case FailRecommandType.MISSILE_ITEM:
                titleLabel.text = "미사일";
                iconSprite.spriteName = "item07_missile_normal";
                descLabel.text = ScriptLocalization.Get("Text.Ingame.LeadItemBuy.Missile");
                buyButtonLabel.text = "구매";

                List<Product> missileProducts;
                if (AlwaysOnMonoBehaviour<SharedData>.instance.outplayProducts.TryGetValue("MISSILE", out missileProducts))
                {
                    BuyAction = () =>
                    {
                        WindowBase window = SceneManager.instance.ShowLayer("ItemBuy_Layer", SceneManager.HidePrevLayerType.NONE, CreateItemInfo(), missileProducts, null);
                        window.OnActivatedFromBack = () =>
                        {
                            gameObject.SetActive(false);
                        };
                    };
                }
                break;
            case FailRecommandType.EASY_MODE_ITEM:
                titleLabel.text = "이지모드";
                iconSprite.spriteName = "item08_easymode_normal";
                descLabel.text = ScriptLocalization.Get("Text.Ingame.LeadItemBuy.EasyMode");
                buyButtonLabel.text = "구매";

                List<Product> easyProducts;
                if (AlwaysOnMonoBehaviour<SharedData>.instance.outplayProducts.TryGetValue("EASY", out easyProducts))
                {
                    BuyAction = () =>
                    {
                        WindowBase window = SceneManager.instance.ShowLayer("ItemBuy_Layer", SceneManager.HidePrevLayerType.NONE, CreateItemInfo(), easyProducts, null);
                        window.OnActivatedFromBack = () =>
                        {
                            gameObject.SetActive(false);
                        };
                    };
                }
                break;

            #region Inplay Sales

            case FailRecommandType.HEART_EXTENDER:
                titleLabel.text = "하트맥스플러스";
                iconSprite.spriteName = "item11_maxhar_normal";
                descLabel.text = ScriptLocalization.Get("Text.Ingame.LeadItemBuy.HeartExtender");
                buyButtonLabel.text = "구매";

                // Heart extender is sold through the special shop instead of the item buy layer,
                // so the action depends on special sale SP001 being present, not on
                // outplayProducts.
                if (AlwaysOnMonoBehaviour<SharedData>.instance.specialSales.Exists(m => m.product.productId == "SP001") == true)
                {
                    // Removes every other special sale from the shared list so the special shop
                    // shows only this product; the next fail result, or a world answer with
                    // special sales, sets the list again.
                    AlwaysOnMonoBehaviour<SharedData>.instance.specialSales.RemoveAll(m => m.product.productId != "SP001");
                    BuyAction = () =>
                    {
                        WindowBase window = SceneManager.instance.ShowLayer("SpecialShopLayer", SceneManager.HidePrevLayerType.NONE, null);
                        window.OnActivatedFromBack = () =>
                        {
                            gameObject.SetActive(false);
                        };

                        // Hides the shop's Timer child if the window has one; the null check
                        // covers windows without it.
                        Transform btnTimer = window.transform.Find("Timer");
                        if (btnTimer != null)
                        {
                            btnTimer.gameObject.SetActive(false);
                        }
                    };
                }
                break;

            case FailRecommandType.TIME_FREEZE:
                titleLabel.text = "타임프리즈";
                // Replaces the literal title set on the line above with the localized item name.
                titleLabel.text = ScriptLocalization.Get("Text.Item.13.Name");
                iconSprite.spriteName = "item10_time_normal";
                descLabel.text = ScriptLocalization.Get("Text.Ingame.LeadItemBuy.GameFreezer");
                buyButtonLabel.text = "구매";

                if (AlwaysOnMonoBehaviour<SharedData>.instance.specialSales.Exists(m => m.product.productId == "SP002") == true)
                {
                    // Same narrowing as for SP001, keeping only SP002 in the shared sale list.
                    AlwaysOnMonoBehaviour<SharedData>.instance.specialSales.RemoveAll(m => m.product.productId != "SP002");
                    BuyAction = () =>
                    {
                        WindowBase window = SceneManager.instance.ShowLayer("SpecialShopLayer", SceneManager.HidePrevLayerType.NONE, null);
                        window.OnActivatedFromBack = () =>
                        {
                            gameObject.SetActive(false);
                        };

                        Transform btnTimer = window.transform.Find("Timer");
                        if (btnTimer != null)
                        {
                            btnTimer.gameObject.SetActive(false);
                        }
                    };
                }
                break;
            #endregion

            case FailRecommandType.PET_SHOP:
                titleLabel.text = "프렌즈 뽑기";
                // The pet shop shows a Pet child object in place of the item icon sprite.
                iconSprite.gameObject.SetActive(false);
                transform.Find("Pet").gameObject.SetActive(true);
                descLabel.text = ScriptLocalization.Get("Text.Ingame.LeadItemBuy.PetShop");
                buyButtonLabel.text = "이동";

                // Set without any product check, because it only navigates to the pet shop layer;
                // the boxed false is passed as that layer's argument.
                BuyAction = () =>
                {
                    WindowBase window = SceneManager.instance.ShowLayer("PetShopLayer", SceneManager.HidePrevLayerType.NONE, (object)false);
                    window.OnActivatedFromBack = () =>
                    {
                        gameObject.SetActive(false);
                    };
                };

                break;
        }
    }

    /// <summary>
    /// Builds the item description the item buy layer needs. Only the five outplay item types have
    /// one and all others get null; those other types' actions open different layers and never call
    /// this.
    /// </summary>
    StageReadyItem CreateItemInfo()
    {
        switch (recommandType)
        {
            // ready_item에 아이템을 배치하지 않으면 아이템 구매 레이어에서 아이템 정보를 얻지 못함
            case FailRecommandType.HINT_ITEM:
                // Frame name and openStage are fixed per item: easy mode uses openStage 7 and the
                // other four use 6.
                return new StageReadyItem { goodsType = (int)GoodsType.HINT_ITEM, itemTypeKey = "HINT", frame = "popup_buy_img_01", openStage = 6 };
            case FailRecommandType.SHUFFLE_ITEM:
                return new StageReadyItem { goodsType = (int)GoodsType.SHUFFLE_ITEM, itemTypeKey = "SHUFFLE", frame = "popup_buy_img_02", openStage = 6 };
            case FailRecommandType.HAMMER_ITEM:
                return new StageReadyItem { goodsType = (int)GoodsType.HAMMER_ITEM, itemTypeKey = "HAMMER", frame = "popup_buy_img_03", openStage = 6 };
            case FailRecommandType.MISSILE_ITEM:
                return new StageReadyItem { goodsType = (int)GoodsType.MISSILE_ITEM, itemTypeKey = "MISSILE", frame = "popup_buy_img_04", openStage = 6 };
            case FailRecommandType.EASY_MODE_ITEM:
                return new StageReadyItem { goodsType = (int)GoodsType.EASY_ITEM, itemTypeKey = "EASY", frame = "popup_buy_img_06", openStage = 7 };
        }
        return null;
    }

    /// <summary>
    /// Does nothing when SetItem left BuyAction null, for example a hint with no HINT entry in
    /// outplayProducts.
    /// </summary>
    void OnClickBuy()
    {
        if (BuyAction != null)
        {
            BuyAction();
        }
    }

    /// <summary>
    /// Declaration order matches the rotation order built in RefreshRecommandQueue, and saved
    /// per-user lists hold values of this type.
    /// </summary>
    public enum FailRecommandType
    {
        HINT_ITEM,
        SHUFFLE_ITEM,
        HAMMER_ITEM,
        MISSILE_ITEM,
        EASY_MODE_ITEM,
        HEART_EXTENDER,
        TIME_FREEZE,
        PET_SHOP,
    }
}
