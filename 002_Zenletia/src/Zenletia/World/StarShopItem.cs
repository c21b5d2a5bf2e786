/*
 * Drives one cell of the star shop grid. Awake caches the child widgets by path, and the shop
 * layer then calls Init with a product, or Empty for a blank cell; the cell shows either a friend
 * model or a goods icon, plus the price. A purchase starts in OnBuy, which checks the remaining
 * sell limit and opens a confirm layer or a pet info layer. That layer's callback runs OnStarBuy,
 * which checks friend max level and the user's stars before sending the buy request. On success it
 * replaces the user, counts the purchase locally and calls onBuyCallback so the owner can refresh.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using I2.Loc;

using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
    public class StarShopItem : MonoBehaviour
    {
        #region Private
        private GameObject lightObj;
        private GameObject productObj;

        private GameObject itemObj;
        private UISprite itemIcon;
        private UILabel itemAmount;

        private GameObject friendObj;
        private GameObject friendIconObj;
        private Renderer particle;

        private UILabel price;
        private CenterAlign priceCenter;

        /// <summary>
        /// Created from the first friend product this cell receives and then kept, so later Init
        /// calls reuse the same model.
        /// </summary>
        private Friend friend;
        #endregion

        private StarProduct product;
        /// <summary>
        /// Invoked after a successful purchase; the shop layer sets it to refresh its star counter.
        /// </summary>
        public System.Action onBuyCallback;

        /// <summary>
        /// Set while a buy request is in flight and cleared by both the success and the error
        /// callback, so repeated taps during a request send no second purchase.
        /// </summary>
        private bool invoked = false;

        /// <summary>
        /// Every reference is resolved by hierarchy path; if a child is missing, Find returns null
        /// and the lookup throws, so the prefab layout must match these paths.
        /// </summary>
        private void Awake()
        {
            lightObj = transform.Find("Light").gameObject;
            productObj = transform.Find("Product").gameObject;

            itemObj = transform.Find("Product/Item").gameObject;
            friendObj = transform.Find("Product/Friends").gameObject;
            friendIconObj = transform.Find("Product/Friends/FriendObj").gameObject;
            particle = transform.Find("Product/Friends/Particle").GetComponent<Renderer>();

            itemIcon = transform.Find("Product/Item/Icon").GetComponent<UISprite>();
            itemAmount = transform.Find("Product/Item/AmountBg/Amount").GetComponent<UILabel>();
            price = transform.Find("Product/Button/Center/Price").GetComponent<UILabel>();
            priceCenter = transform.Find("Product/Button/Center").GetComponent<CenterAlign>();
        }

        public void Init(StarProduct product, UIPanel parentPanel)
        {
            this.product = product;
            productObj.SetActive(true);
            lightObj.SetActive(true);

            // The literal "NONE" marks a goods product; any other id is treated as a friend, which
            // shows the friend container instead of the item container.
            bool isFriend = product.friendId != "NONE";
            friendObj.SetActive(isFriend);
            itemObj.SetActive(!isFriend);

            if (isFriend)
            {
                // The model is created only when none exists yet, so a second Init on this cell
                // keeps the model from the first call.
                if (this.friend == null)
                {
                    friend = Friend.Create(product.friendId, friendIconObj);
                }

                if (friend != null)
                {
                    WindowBase winbase = parentPanel.GetComponent<WindowBase>();
                    if (winbase)
                    {
                        // Places the friend 30 above the parent window's highest sorting order and
                        // the particle 35 above it, so the particle draws over the friend and both
                        // draw over the window; a maximum of 100 gives 130 and 135.
                        friend.SetSortingLayer(winbase.SortingLayerName);
                        friend.SetSortingOrder(winbase.SortingOrderMax + 30);
                        if (particle)
                        {
                            particle.sortingLayerName = winbase.SortingLayerName;
                            particle.sortingOrder = winbase.SortingOrderMax + 35;
                        }
                    }

                    friend.Scale = 0.7f;
                }
            }
            else
            {
                // The icon is sized to its sprite and then shrunk to 65 percent; the label shows
                // the goods amount.
                itemIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(product.goods.goodsType);
                itemIcon.MakePixelPerfect();
                itemIcon.transform.localScale = new Vector3(0.65f, 0.65f, 0);

                itemAmount.text = product.goods.amount.ToString();
            }
            
            price.text = product.price.ToString();
        }

        /// <summary>
        /// Hides the product and light objects and drops the product; the buy handlers dereference
        /// product, so they rely on Init having run on this cell.
        /// </summary>
        public void Empty()
        {
            product = null;
            productObj.SetActive(false);
            lightObj.SetActive(false);
        }

        /// <summary>
        /// Plays the friend action only when a friend model exists; goods cells ignore the call.
        /// </summary>
        public void PlayAnim()
        {
            if(friend != null)
            {
                friend.DoAction();
            }
        }

        #region Callback
        /// <summary>
        /// Runs after the player confirms in the layer opened by OnBuy. The order matters: the
        /// friend max-level check comes first, then the star balance, and only then the guarded
        /// server request.
        /// </summary>
        private void OnStarBuy()
        {
            bool isFriend = product.friendId != "NONE";
            if( isFriend == true )
            {
                // A friend already at max level cannot be bought; this shows FriendsMaxLayer and
                // stops before any star check.
                if( PetInspector.instance.IsMaxLevel(product.friendId) == true )
                {
                    SceneManager.instance.ShowLayer("FriendsMaxLayer", SceneManager.HidePrevLayerType.ONE);
                    return;
                }
            }

            // 만약 가진 별보다 많이 소유하려고할 때
            if (product.price > LineGameManager.instance.GetUser().star) 
            {
                // Fills the fail layer's counts. With a sell limit of 5 and 2 already bought, it
                // shows 3 and /5, followed by the user's current stars.
                WindowBase window = SceneManager.instance.ShowLayer("StarShopFailLayer", SceneManager.HidePrevLayerType.ONE);

                UILabel remainCount = window.transform.Find("Content/BuyCount/RemainCount").GetComponent<UILabel>();
                remainCount.text = (product.sellLimitCount - product.buyCount).ToString();

                UILabel totalCount = window.transform.Find("Content/BuyCount/TotalCount").GetComponent<UILabel>();
                totalCount.text = "/" + product.sellLimitCount.ToString();

                UILabel purchaseCount = window.transform.Find("Content/Desc/UseInfo/Count").GetComponent<UILabel>();
                purchaseCount.text = LineGameManager.instance.GetUser().star.ToString();
            }
            else
            {
                if (invoked == true)
                {
                    return;
                }

                invoked = true;

                // The request carries only the product id; the user returned in the result
                // replaces the local user.
                Hashtable parameters = new Hashtable();
                parameters.Add("starShopId", product.id);
                ApiRequest.BuyStarShopItem(parameters).Call(
                    (Result result) =>
                    {
                        LineGameManager.instance.SetUser(result.user);
                        // buyCount is raised locally so the next limit check in OnBuy sees this
                        // purchase without refetching the shop.
                        product.buyCount = product.buyCount + 1;

                        bool isFriendProduct = product.friendId != null && product.friendId != "NONE";
                        if (isFriendProduct == true)
                        {
                            RewardWindow window = SceneManager.instance.ShowLayer<RewardWindow>("RewardWindow", SceneManager.HidePrevLayerType.ONE);
                            window.InitializeWindow(RewardWindow.RewardFrom.None, null, product.friendId);
                            window.Show();
                        }
                        else
                        {
                            SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.ONE, ScriptLocalization.Get("Text.StarShop.Buy.Done"));
                        }

                        // Diamond, heart and coin purchases play the Menu's receive animation when
                        // a Menu object exists; any other goods type except NONE plays a
                        // completion sound instead.
                        if (product.goods.goodsType == GoodsType.DIAMOND || product.goods.goodsType == GoodsType.HEART || product.goods.goodsType == GoodsType.COIN)
                        {
                            GameObject menu = SceneManager.instance.FindGameObject("Menu");
                            if (menu != null)
                            {
                                Menu menuScript = menu.GetComponent<Menu>();
                                menuScript.PlayReceiveAnim(product.goods.goodsType);
                            }
                        }
                        else if (product.goods.goodsType != GoodsType.NONE)
                        {
                            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_popup_completion");
                        }

                        if (onBuyCallback != null)
                        {
                            onBuyCallback();
                        }

                        // Cleared last, after the callback, so another purchase can start; the
                        // error handler below clears it as well.
                        invoked = false;
                    },
                    (ApiErrorType a) =>
                    {
                        invoked = false;
                    });
            }
        }

        /// <summary>
        /// Entry point of a purchase. It blocks sold-out products; otherwise it opens a confirm
        /// layer for goods or the pet info layer for friends, and each layer gets a callback that
        /// runs OnStarBuy.
        /// </summary>
        private void OnBuy()
        {
            // 구매 조건에 맞지 않으면 아래의 팝업창을 보여준다.
            if (product.sellLimitCount - product.buyCount <= 0)
            {
                // For a sold-out product it shows the general popup, then adds a copy of the
                // popup's text label 25 units above the original, at size 45. The copy reads
                // 0/limit in two colors through NGUI color markup, so a limit of 5 reads 0/5.
                string msg = ScriptLocalization.Get("Text.StarShop.BuyCountMax");
                PopupLayer layer = (PopupLayer)SceneManager.instance.ShowLayer("PopupLayer", SceneManager.HidePrevLayerType.NONE,
                            new object[] { msg, PopupLayer.PopupType.GENERAL, null, null, UIWidget.Pivot.Center, null, null, null, true });

                UILabel label = layer.transform.Find("Content/General/Text").GetComponent<UILabel>();
                UILabel label2 = (UILabel)GameObject.Instantiate(label.gameObject).GetComponent<UILabel>();
                label2.transform.parent = label.transform.parent;
                label2.transform.localScale = Vector3.one;
                label2.transform.localPosition = new Vector3(label.transform.localPosition.x, label.transform.localPosition.y + 25, 0);
                label2.fontSize = 45;
                label2.color = Color.white;
                label2.text = string.Format("[D13025FF]{0}[-][725E3DFF]/{1}[-]", 0, product.sellLimitCount);
            }
            else
            {
                bool isFriend = (product.friendId != "NONE");
                if (isFriend == false)
                {
                    SceneManager.instance.ShowLayer("ItemBuyConfirm_Layer", SceneManager.HidePrevLayerType.NONE , product, new System.Action(() => 
                        {
                            OnStarBuy();
                        }));
                }
                else
                {
                    // Fetches the pet info for the friend id and passes it along with the
                    // BUY_FRIEND call type and the product.
                    Pet friend = PetInspector.instance.GetPetInfo(product.friendId, true);
                    SceneManager.instance.ShowLayer("PetInfoLayer", SceneManager.HidePrevLayerType.NONE , friend, PET_INFO_CALL_TYPE.BUY_FRIEND, product, new System.Action(()=>
                        {
                            OnStarBuy();
                        }));
                }
            }
        }
        #endregion
    }
}
