/*
 * Runs the game's purchase flow and keeps the on-screen currency displays in step with the user's
 * balance. A purchase starts at one of the BuyProduct overloads, which store the callbacks and
 * product in shared fields, optionally ask for confirmation, then reach CheckProcessPurchase,
 * which routes to either a store in-app purchase or a diamond or coin purchase checked against the
 * balance. Store receipts are written to PlayerPrefs before they are sent to the server and
 * removed only after the server accepts or rejects them. This lets CheckIncompletedReceipt resend
 * a leftover receipt later. Every path ends in OnSuccessPurchase or OnFailPurchase, which release
 * the input lock and call whichever callbacks the starting overload set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Zenletia.Common;
using Zenletia.World;
using LitJson;
using IgaworksUnityAOS;

/// <summary>
/// Other scripts reach this component through the static instance, which is null before Start runs
/// and again after OnDestroy.
/// </summary>
public class CoinManager : MonoBehaviour {
    public delegate void DelegateOnComplete(List<Zenletia.Model.PurchaseResult> r);
    public delegate void DelegateOnFail();
    public DelegateOnComplete OnComplete = null;
    public DelegateOnFail OnFail = null;
    public DelegateOnComplete OnUpdateUser = null;
    const string START_IAP_PLAYERPREFS_KEY = "IAP_BABO";

    /// <summary>
    /// Set in Start and cleared in OnDestroy, so callers must check it for null before using it.
    /// </summary>
    public static CoinManager instance = null;
    public GameObject menu;
    public GameObject header;
    /// <summary>
    /// Extra menus that only get their post and treasure badges refreshed by UpdateCoins; AddMenu
    /// keeps duplicates out.
    /// </summary>
    List<Menu> additionalMenus = new List<Menu>();
    Action<List<Zenletia.Model.PurchaseResult>> successCallback;
    Action errorCallback;

    /// <summary>
    /// The product of the purchase in progress, read by every step after BuyProduct.
    /// CheckIncompletedReceipt sets it to null, so a recovered purchase plays no receive animation.
    /// </summary>
    Zenletia.Model.Product product = null;
    static Dictionary<string, int> akq;

    void Start() {
        instance = this;
    }

    private void OnDestroy() {
        instance = null;
    }

    /// <summary>
    /// Refreshes every registered display from the current user data; call it after anything
    /// changes the balance or the badges.
    /// </summary>
    public void UpdateCoins() {
        //menu
        if (menu != null) {
            menu.GetComponent<Menu>().UpdateDiamond();
            menu.GetComponent<Menu>().UpdateCoin();
            menu.GetComponent<Menu>().UpdateHeart();
            menu.GetComponent<Menu>().ShowNewPost();
            menu.GetComponent<Menu>().ShowNewDailyMissionClear();
            menu.GetComponent<Menu>().ShowNewTreasure();
        }
        //header
        if (header != null) {
            header.GetComponent<Zenletia.Common.Header>().UpdateDiamond();
            header.GetComponent<Zenletia.Common.Header>().UpdateCoin();
            header.GetComponent<Zenletia.Common.Header>().UpdateSpade();
        }
        // Additional menus refresh only the post and treasure indicators, not the currency counts.
        if (additionalMenus != null) {
            foreach(Menu m in additionalMenus) {
                m.ShowNewPost();
                m.ShowNewTreasure();
            }
        }
    }

    public void AddMenu(Menu m) {
        if (!additionalMenus.Contains(m)) {
            additionalMenus.Add(m);
        }
    }

    /// <summary>
    /// Removing a menu that was never added does nothing.
    /// </summary>
    public void RemoveMenu(Menu m) {
        additionalMenus.Remove(m);
    }

    public void PlayReceiveAnim(Zenletia.Model.GoodsType goodsType) {
        // Only heart, diamond and coin have a receive animation; any other goods type is ignored.
        if (goodsType == Zenletia.Model.GoodsType.HEART ||
        goodsType == Zenletia.Model.GoodsType.DIAMOND ||
        goodsType == Zenletia.Model.GoodsType.COIN) {
            if (menu != null) {
                menu.GetComponent<Menu>().PlayReceiveAnim(goodsType);
            }
        }
    }

    /// <summary>
    /// Passes a negative amount to test a spend. For example, a 300-coin price arrives as -300, and
    /// with 250 coins the sum is -50, so the check fails. The method then returns false at once and
    /// leaves the outcome to the popup. Confirming the popup opens the shop, and cancelling it runs
    /// cancelAction.
    /// </summary>
    bool isAvailableCoin(int coin, Action cancelAction = null) {
        Zenletia.Model.User user = Zenletia.Support.LineGameManager.instance.GetUser();
        int money = user.totalCoin;

        if (money + coin >= 0) {
            money += coin;
            return true;
        }

        string alertText = I2.Loc.ScriptLocalization.Get("Text.CoinLack");
        SceneManager.instance.ShowPopup(
            PopupLayer.PopupType.CONFIRM,
            SceneManager.HidePrevLayerType.NONE,
            alertText,
            UIWidget.Pivot.Center,
            () => {
                Zenletia.Support.WindowBase toppestLayer = SceneManager.instance.GetToppestLayer();
                // When the shop is already the top layer, it is reused instead of opening a second
                // one, and its close action is replaced with cancelAction.
                if (toppestLayer != null && toppestLayer.name.Equals("ShopLayer")) {
                    ShopLayer shopLayer = (ShopLayer)(object)toppestLayer;
                    shopLayer.SetCloseAction(cancelAction);
                    shopLayer.ShowGemShop();
                } else  {
                    // Otherwise the shop opens on the coin product group, and closing it runs
                    // cancelAction.
                    SceneManager.instance.ShowLayer(
                        "ShopLayer",
                        SceneManager.HidePrevLayerType.NONE,
                        Zenletia.Model.ProductGroup.COIN,
                        new Action(() => {
                            if (cancelAction != null) {
                                cancelAction();
                            }
                        })
                    );
                }
            },
            () => {
                if (cancelAction != null) {
                    cancelAction();
                }
            }
        );

        return false;
    }

    /// <summary>
    /// Works the same way as isAvailableCoin, but uses the diamond balance and opens the shop on
    /// the diamond group.
    /// </summary>
    public bool isAvailableDiamond(int diamond, Action cancelAction = null) {
        Zenletia.Model.User user = Zenletia.Support.LineGameManager.instance.GetUser();
        int money = user.totalDiamond;

        if (money + diamond >= 0) {
            money += diamond;
            return true;
        }

        string alertText = I2.Loc.ScriptLocalization.Get("Text.DiamondLack");
        SceneManager.instance.ShowPopup(
            PopupLayer.PopupType.CONFIRM,
            SceneManager.HidePrevLayerType.NONE,
            alertText,
            UIWidget.Pivot.Center,
            () => {
                Zenletia.Support.WindowBase toppestLayer = SceneManager.instance.GetToppestLayer();
                if (toppestLayer != null && toppestLayer.name.Equals("ShopLayer")) {
                    ShopLayer shopLayer = (ShopLayer)(object)toppestLayer;
                    shopLayer.SetCloseAction(cancelAction);
                    shopLayer.ShowGemShop();
                } else {
                    SceneManager.instance.ShowLayer(
                        "ShopLayer",
                        SceneManager.HidePrevLayerType.NONE,
                        Zenletia.Model.ProductGroup.DIAMOND,
                        new Action(() => {
                            if (cancelAction != null) {
                                cancelAction();
                            }
                        })
                    );
                }

            },
            () => {
                if (cancelAction!=null) {
                    cancelAction();
                }
            }
        );

        return false;
    }

    /// <summary>
    /// Unlike the coin and diamond checks, a shortfall here only shows a message layer and offers
    /// no shop.
    /// </summary>
    bool isAvailableHeart(int heart) {
        Zenletia.Model.User user = Zenletia.Support.LineGameManager.instance.GetUser();
        int hearts = user.totalHeart;

        if (hearts + heart >= 0) {
            hearts += heart;
            return true;
        }

        string msg = I2.Loc.ScriptLocalization.Get("Text.HeartLack");
        SceneManager.instance.ShowLayer("PopupLayer", SceneManager.HidePrevLayerType.NONE, msg);
        return false;
    }

    /// <summary>
    /// Starts a purchase that reports back through the delegate fields. It clears the Action
    /// callbacks so that callbacks from an earlier purchase cannot fire. Only a null msg skips the
    /// dialogue; an empty string still shows it.
    /// </summary>
    public void BuyProduct(
        string prefabName,
        Zenletia.Model.Product prd,
        string msg,
        DelegateOnComplete callBackOnComplete,
        DelegateOnFail callBackOnFail = null
    ) {
        OnComplete = callBackOnComplete;
        OnFail = callBackOnFail;
        successCallback = null;
        errorCallback = null;
        product = prd;

        if (msg == null) {
            CheckProcessPurchase();
        } else {
            DialoguePurchaseSlot d = SceneManager.instance.ShowDialogue(prefabName).GetComponent<DialoguePurchaseSlot>();
            // The purchase continues only if the dialogue's confirm event fires; no other path is
            // wired here.
            d.onConfirm += CheckProcessPurchase;
            d.SetMainText(msg);
            d.SetPrice(prd.originalPrice, prd.salePrice);
        }
    }

    /// <summary>
    /// Starts a purchase that reports back through Action callbacks. It clears OnComplete, and
    /// cancelCallback becomes OnFail. A null or empty msg skips confirmation.
    /// </summary>
    public void BuyProduct(Zenletia.Model.Product _product, string msg, Action<List<Zenletia.Model.PurchaseResult>> _successCallback = null, Action _errorCallback = null, DelegateOnFail cancelCallback = null) {
        OnComplete = null;
        OnFail = cancelCallback;
        successCallback = _successCallback;
        errorCallback = _errorCallback;
        product = _product;

        if (string.IsNullOrEmpty(msg)) {
            CheckProcessPurchase();
        } else {
            SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM,
                SceneManager.HidePrevLayerType.NONE,
                msg,
                UIWidget.Pivot.Center,
                () => {
                    CheckProcessPurchase();
                },
                () => {
                    if (errorCallback != null) {
                        errorCallback();
                    }
                }
            );
        }
    }

    /// <summary>
    /// Shared success path for every kind of purchase, including recovered receipts. It releases
    /// the input lock, stores the result for other screens, plays a sound, reports analytics, and
    /// shows a completion popup.
    /// </summary>
    private void OnSuccessPurchase(Zenletia.Model.Result result) {
        SetInputLockWhilePurchase(false);
        Zenletia.Support.SharedData.instance.resultAtPurchase = result;

        bool isPlaySoundEffect = true;
        // The completion sound is skipped if any returned item is coin, diamond or heart.
        if (result.purchaseResults != null) {
            foreach(Zenletia.Model.PurchaseResult pr in result.purchaseResults) {
                if (pr.goodsType == Zenletia.Model.GoodsType.COIN ||
                    pr.goodsType == Zenletia.Model.GoodsType.DIAMOND ||
                    pr.goodsType == Zenletia.Model.GoodsType.HEART
                ) {
                    isPlaySoundEffect = false;
                    break;
                }
            }
        }

        if (isPlaySoundEffect) {
            SoundManager.instance.PlaySound("se_popup_completion");
        }

        // Maps a fixed set of product ids to analytics event names. Unknown ids leave t empty, so
        // no event is sent. Any exception from the analytics plugins is swallowed so that it
        // cannot block the completion popup.
        if (product != null && !String.IsNullOrEmpty(product.productId)) {
            try {
                if (!String.IsNullOrEmpty(product.productId)) {
                    string t = "";
                    switch (product.productId) {
                        case "DP001": t = "buy_18"; break;
                        case "DP002": t = "buy_50"; break;
                        case "DP003": t = "buy_104"; break;
                        case "DP004": t = "buy_338"; break;
                        case "DP005": t = "buy_585"; break;
                        case "DP006": t = "buy_1134"; break;
                        case "SP006": t = "buy_100_special"; break;
                        case "LP001": t = "buy_120_limit"; break;
                        case "LP002": t = "buy_140_limit"; break;
                    }
                    if (!String.IsNullOrEmpty(t)) {
                        if (Application.platform == RuntimePlatform.Android) {
                            IgaworksUnityPluginAOS.Adbrix.buy(t);
                        } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                            AdBrixPluginIOS.Buy(t);
                        }
                    }
                }
            } catch {
            }
        }

        // The caller's callbacks run only from the popup's callback, in this order:
        // successCallback, then OnComplete, then OnUpdateUser.
        SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, "구매가 완료되었어요!", UIWidget.Pivot.Center, () => {

            if (successCallback != null) {
                successCallback(result.purchaseResults);
            }   

            if (OnComplete != null) {
                OnComplete(result.purchaseResults);
            }
            if (OnUpdateUser != null) {
                OnUpdateUser(result.purchaseResults);
            }
        }, null);


        // Looks up the menu by object name instead of the menu field; it is skipped when product
        // is null.
        GameObject g = SceneManager.instance.FindGameObject("Menu");
        
        if (g != null && product != null) {
            g.GetComponent<Menu>().PlayReceiveAnim(product.goodsType);
        }
    }

    /// <summary>
    /// Shared failure path. It releases the input lock, then calls errorCallback followed by
    /// OnFail; either may be null depending on which BuyProduct overload started the purchase.
    /// </summary>
    public void OnFailPurchase() {
        Zentazo.Logger.LogError("Fail purchase");

        SetInputLockWhilePurchase(false);

        if (errorCallback != null) {
            errorCallback();
        }

        if (OnFail != null) {
            OnFail();
        }
    }

    /// <summary>
    /// Spends diamonds or coins on the server. Products in the LIMITED and SPECIAL groups use a
    /// separate endpoint; all other groups use the normal purchase call.
    /// </summary>
    private void PurchaseNoneIAP() {
        Zenletia.Support.SharedData.instance.resultAtPurchase = null;
        Hashtable param = new Hashtable();
        param.Add("productId", product.productId);

        if (product.productGroup != Zenletia.Model.ProductGroup.LIMITED &&
            product.productGroup != Zenletia.Model.ProductGroup.SPECIAL
        ) {
            Zenletia.Support.ApiRequest.Purchase(param).Call(
                (result) => {
                    OnSuccessPurchase(result);
                },
                (a) => {
                    OnFailPurchase();
                }
            );
        } else  {
            Zenletia.Support.ApiRequest.PurchaseLimited(param).Call(
                (result) => {
                    OnSuccessPurchase(result);
                },
                (a) => {
                    OnFailPurchase();
                }
            );
        }
    }

    /// <summary>
    /// PlayerPrefs key that holds a JSON list of pending receipts. Each entry joins productId,
    /// purchaseData, dataSignature, price and currency with "||".
    /// </summary>
    const string receiptSaveKey = "PurchaseReceipt";

    /// <summary>
    /// Adds the receipt to the pending list and saves it right away. An identical entry is not
    /// added twice. Unreadable stored JSON is replaced by a new list, which drops any entries it
    /// held.
    /// </summary>
    public void SavePurchaseReceipt(string productId, string purchaseData, string dataSignature, string price, string currency) {
        string s = string.Join("||", new string[] { productId, purchaseData, dataSignature, price, currency });
        string o = PlayerPrefs.GetString(receiptSaveKey, string.Empty);

        List<string> l = null;
        try {
            l = JsonMapper.ToObject<List<string>>(o);
        } catch {
            l = null;
        }

        if (l == null) {
            l = new List<string>();
        }

        if (!l.Contains(s)) {
            l.Add(s);
        }

        PlayerPrefs.SetString(receiptSaveKey, JsonMapper.ToJson(l));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Builds the same five-field key as SavePurchaseReceipt, so the arguments must match the saved
    /// ones exactly for the entry to be removed.
    /// </summary>
    private void RemovePurchaseReceipt(string productId, string purchaseData, string dataSignature, string price, string currency) {
        string s = string.Join("||", new string[] { productId, purchaseData, dataSignature, price, currency });
        string o = PlayerPrefs.GetString(receiptSaveKey, string.Empty);

        List<string> l = null;
        try {
            l = JsonMapper.ToObject<List<string>>(o);
        } catch {
            l = null;
        }

        if (l == null) {
            l = new List<string>();
        }

        if (l.Contains(s)) {
            l.Remove(s);
        }

        PlayerPrefs.SetString(receiptSaveKey, JsonMapper.ToJson(l));
        PlayerPrefs.Save();
    }

    public class NativePaymentInfo {
        public string a;
        public string b;
        public string c;
    }

    /// <summary>
    /// Resends at most one stored receipt per call. It does nothing while an in-app purchase holds
    /// the input lock.
    /// </summary>
    public void CheckIncompletedReceipt() {
        if (SceneManager.instance.IsProcessIAP) {
            return;
        }

        string o = PlayerPrefs.GetString(receiptSaveKey, string.Empty);

        List<string> l = null;
        try {
            l = JsonMapper.ToObject<List<string>>(o);
        } catch {
            l = null;
        }

        if (l == null) {
            l = new List<string>();
        }

        if (l!=null && l.Count>0) {
            SceneManager.instance.ShowLoading();
            Zentazo.Logger.LogWarning("Process incomplete Receipt "+l.Count);

            OnComplete = null;
            successCallback = null;
            product = null;

            // The index only moves past malformed entries, which are removed. The first
            // well-formed entry is sent and the loop breaks, so later receipts wait for another
            // call.
            for (int i = 0; i < l.Count;) {
                string line = l[i];
                // RemoveEmptyEntries means any empty field leaves fewer than five tokens, so that
                // receipt is discarded.
                string[] token = line.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);

                if (token.Length !=5) {
                    l.RemoveAt(i);
                } else {
                    Hashtable param = new Hashtable();
                    param.Add("productId", token[0]);
                    
                    param.Add("price", token[3]);
                    param.Add("currencyCode", token[4]);

                    // The same stored fields are sent under different names per platform. On iOS,
                    // token[1] is the transaction id. On Android, tokens 1 and 2 are the two
                    // receipt fields. Other platforms send only the product id, price and
                    // currency.
                    if (Application.platform == RuntimePlatform.IPhonePlayer) {
                        //iOS
                        param.Add("transactionId", token[1]);
                        param.Add("transactionReceipt1", token[2]);
                    } else if (Application.platform == RuntimePlatform.Android) {
                        //ANDROID
                        param.Add("transactionReceipt1", token[1]);
                        param.Add("transactionReceipt2", token[2]);
                    }

                    Zenletia.Support.ApiRequest.PurchaseReceipt(param).Call((result) => {
                        RemovePurchaseReceipt(token[0], token[1], token[2], token[3], token[4]);

                        OnSuccessPurchase(result);
                    }, (error) => {
                        // If the server reports the receipt as already charged or duplicated, or
                        // the token as invalid, the receipt is removed with a message. Any other
                        // error keeps it for a later retry.
                        if (error == Zenletia.Support.ApiErrorType.PAYMENT_ALREADY_CHARGED ||
                            error == Zenletia.Support.ApiErrorType.PAYMENT_RECEIPT_HASH_DUPLICATED) {
                            RemovePurchaseReceipt(token[0], token[1], token[2], token[3], token[4]);
                            SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, "이전에 구매하신 상픔지급이\n확인되었습니다!", UIWidget.Pivot.Center, null, null);
                        }

                        if (error == Zenletia.Support.ApiErrorType.PAYMENT_INVALID_TOKEN) {
                            RemovePurchaseReceipt(token[0], token[1], token[2], token[3], token[4]);
                            SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, "결제가 정상적으로 처리되지 않았습니다!\n고객센터를 통해 문의바랍니다.", UIWidget.Pivot.Center, null, null);
                        }

                        SceneManager.instance.HideLoading();

                        Zenletia.Support.ApiRequest.CreateHeart().Call(null, null);
                    });

                    break;
                }
            }

            // Saves the list with malformed entries removed; the entry just sent stays stored
            // until its callback removes it.
            PlayerPrefs.SetString(receiptSaveKey, JsonMapper.ToJson(l));
            PlayerPrefs.Save();

            // If every entry was malformed, no request went out, so the loading screen is hidden
            // here.
            if (l.Count == 0) {
                SceneManager.instance.HideLoading();
            }
        } else {
            Zentazo.Logger.LogWarning("no incomplete Receipts...");
        }
    }

    /// <summary>
    /// Sets the in-app purchase flag and blocks touch with a loading screen, or clears all three.
    /// The flag is what makes CheckIncompletedReceipt skip recovery during a purchase.
    /// </summary>
    private void SetInputLockWhilePurchase(bool on) {
        if (on) {
            SceneManager.instance.SetIsProcessIAP();
            SceneManager.instance.DisableTouchScreen();
            SceneManager.instance.ShowLoading();
        } else {
            SceneManager.instance.SetIsNotProcessIAP();
            SceneManager.instance.EnableTouchScreen();
            SceneManager.instance.HideLoading();
        }
    }

    /// <summary>
    /// Dispatches on the purchase method only from the success callback of CreateHeart. A purchase
    /// method other than IAP, DIAMOND or COIN does nothing. salePrice must print as a whole number,
    /// because it is parsed and negated for the balance check.
    /// </summary>
    private void CheckProcessPurchase() {
        Zenletia.Support.ApiRequest.CreateHeart().Call((a) => {
            switch (product.purchaseMethod) {
                case Zenletia.Model.PurchaseMethod.IAP: {
                        PurchaseIAP();
                    }
                    break;
                case Zenletia.Model.PurchaseMethod.DIAMOND: {
                        // errorCallback doubles as the cancel action, so declining the shortfall
                        // popup or closing the shop reports the failure.
                        if (isAvailableDiamond(-int.Parse(product.salePrice.ToString()), errorCallback)) {
                            PurchaseNoneIAP();
                        }
                    }
                    break;
                case Zenletia.Model.PurchaseMethod.COIN: {
                        if (isAvailableCoin(-int.Parse(product.salePrice.ToString()), errorCallback)) {
                            PurchaseNoneIAP();
                        }
                    }
                    break;
            }
        }, null);
    }

    /// <summary>
    /// Store purchase: it locks input, gets a payment token from the server, and hands it to the
    /// platform SDK. Every failure path goes through OnFailPurchase, which releases the lock.
    /// </summary>
    private void PurchaseIAP() {
        PlayerPrefs.SetInt(START_IAP_PLAYERPREFS_KEY, 1);
        PlayerPrefs.Save();

        SetInputLockWhilePurchase(true);

        Zenletia.Support.ApiRequest.PurchaseToken().Call(
            (result) => {
                string paymentToken = result.paymentToken;
                if (string.IsNullOrEmpty(paymentToken)) {
                    OnFailPurchase();
                } else {
                    // The store is given iapProductId, while the receipt is recorded under
                    // productId.
                    SdkManager.instance.Purchase(product.iapProductId, paymentToken, 
                    (purchaseData, dataSignature, price, currency) => {
                        SendPurchaseReceipt(product.productId, purchaseData, dataSignature, price, currency);
                    },
                    () => {
                        OnFailPurchase();
                    });
                }
            },
            (obj) => {
                OnFailPurchase();
            }
        );
    }

    /// <summary>
    /// Saves the receipt before sending it, so that a failed or interrupted request leaves it for
    /// CheckIncompletedReceipt. Only a successful response removes it; a failure keeps the receipt
    /// and reports the failure.
    /// </summary>
    public void SendPurchaseReceipt(string productId, string purchaseData, string dataSignature, string price, string currency) {
        Hashtable param = new Hashtable();
        param.Add("productId", productId);

        param.Add("price", price);
        param.Add("currencyCode", currency);
        param.Add("transactionReceipt1", purchaseData);
        param.Add("transactionReceipt2", dataSignature);

        SavePurchaseReceipt(productId, purchaseData, dataSignature, price, currency);

        Zenletia.Support.ApiRequest.PurchaseReceipt(param).Call(
            (result) => {
                RemovePurchaseReceipt(productId, purchaseData, dataSignature, price, currency);
                OnSuccessPurchase(result);
            },
            (_obj) => {
                OnFailPurchase();
            }
        );
    }
}
