/*
 * Shows a purchase confirmation popup for either a Product paid in coins or diamonds or a
 * StarProduct paid in stars with a sales limit. Initialize takes the item and callbacks from the
 * parameter array by type, then Show fills in the description, prices, discount, bonus and bundle
 * badges, and the player's balance. OnBuy either calls onStarBuy or sends the product to
 * CoinManager.BuyProduct. A successful purchase closes the popup and calls onBuy and onBuyList. A
 * failed one closes it and fires onCancel. The invoked flag keeps a second buy or close tap from
 * acting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Zenletia.Support;
using Zenletia.Model;
using I2.Loc;

namespace Zenletia.World
{
    public class ItemBuyConfirmLayer : WindowBase
    {
        private UILabel desc;
        private GameObject remainCountObj;
        private UILabel remainCount;
        private UILabel totalCount;
        private UISprite itemIcon;
        private UILabel itemCount;
        private GameObject costStatic;
        private UISprite costIcon;
        private UISprite costShadow;
        private UISprite costStar;
        private UILabel costCount;

        private UISprite buttonCostIcon;
        private UISprite buttonCostShadow;
        private UISprite buttonCostStar;
        private UILabel buttonCostCount;
        private UILabel buttonCostCountSale;
        private UILabel buttonCostCountOriginal;

        private GameObject eventBonusObj;
        private UILabel eventBonusCount;
        private GameObject eventBundleObj;
        private UISprite eventBundleIcon;
        private UILabel eventBundleCount;

        private GameObject buttonDiscount;
        private UILabel buttonDiscountRate;

        /// <summary>
        /// Initialize sets at most one of these two, and Show branches on starProduct being
        /// non-null. Show reads product fields otherwise, so param[0] must be one of the two types.
        /// </summary>
        private Product product;
        private StarProduct starProduct;

		private Action onStarBuy;
        private Action<Product> onBuy;
        private Action<List<PurchaseResult>> onBuyList;
        private Action<Product> onCancel;

        /// <summary>
        /// Set by the first buy or close action so that repeated taps return early.
        /// </summary>
        private bool invoked;

        protected override void GetRefObject()
        {
            desc = transform.Find("Context/Desc/Label").GetComponent<UILabel>();
            remainCountObj = transform.Find("Context/BuyCount").gameObject;
            remainCount = transform.Find("Context/BuyCount/RemainCount").GetComponent<UILabel>();
            totalCount = transform.Find("Context/BuyCount/TotalCount").GetComponent<UILabel>();
            itemIcon = transform.Find("Context/Item/Icon").GetComponent<UISprite>();
            itemCount = transform.Find("Context/Item/Count").GetComponent<UILabel>();
            costStatic = transform.Find("Context/Desc/UseInfo/Label").gameObject;
            costIcon = transform.Find("Context/Desc/UseInfo/Icon").GetComponent<UISprite>();
            costShadow = transform.Find("Context/Desc/UseInfo/Icon/Shadow").GetComponent<UISprite>();
            costStar = transform.Find("Context/Desc/UseInfo/Star").GetComponent<UISprite>();
            costCount = transform.Find("Context/Desc/UseInfo/Count").GetComponent<UILabel>();

            eventBonusObj = transform.Find("Context/Bonus").gameObject;
            eventBonusCount = transform.Find("Context/Bonus/Amount").GetComponent<UILabel>();
            eventBundleObj = transform.Find("Context/Bundle").gameObject;
            eventBundleIcon = transform.Find("Context/Bundle/Icon").GetComponent<UISprite>();
            eventBundleCount = transform.Find("Context/Bundle/Amount").GetComponent<UILabel>();

            buttonCostIcon = transform.Find("Button/Buy/p/Icon").GetComponent<UISprite>();
            buttonCostShadow = transform.Find("Button/Buy/p/Icon/Shadow").GetComponent<UISprite>();
            buttonCostStar = transform.Find("Button/Buy/p/Star").GetComponent<UISprite>();
            buttonCostCount = transform.Find("Button/Buy/p/Price").GetComponent<UILabel>();
            buttonCostCountOriginal = transform.Find("Button/Buy/p/PriceSale").GetComponent<UILabel>();
            buttonCostCountSale = transform.Find("Button/Buy/p/PriceSale/Sale").GetComponent<UILabel>();

            buttonDiscount = transform.Find("Button/Discount").gameObject;
            buttonDiscountRate = transform.Find("Button/Discount/Rate").GetComponent<UILabel>();
        }

        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            // Every time the popup opens it is placed at a fixed local position.
            transform.localPosition = new Vector3(0, 350, 0);

            if (param.Length > 0)
            {
                if (param[0] is Product)
                    product = param[0] as Product;
                else if (param[0] is StarProduct)
                    starProduct = param[0] as StarProduct;
            }

            if (param.Length > 1)
            {
                // The three delegate types are unrelated, so a given param[1] is stored in exactly
                // one of onBuy, onStarBuy or onBuyList, or in none of them.
                if (param[1] is Action<Product>)
                {
                    onBuy = param[1] as Action<Product>;
                }
                else if (param[1] is Action)
                {
					onStarBuy = param[1] as Action;
                }
            }

            if (param.Length > 1 && param[1] is Action<List<PurchaseResult>>)
                onBuyList = param[1] as Action<List<PurchaseResult>>;

            // param[2] is optional. It is called only through ClosePopup(true), after the layer
            // hides.
            if (param.Length > 2 && param[2] is Action<Product>)
                onCancel = param[2] as Action<Product>;

            Show();
        }

        private void Show()
        {
            bool isStarProduct = (starProduct != null);

            GoodsType goodsType = (isStarProduct) ? starProduct.goods.goodsType : product.goodsType;
            // A star product uses its single price for both the sale and original price and is
            // always paid in STAR. A Product's currency comes from its purchase method.
            int goodsAmount = (isStarProduct) ? starProduct.goods.amount : product.totalGoodsAmount;

            int salePrice = (isStarProduct) ? starProduct.price : (int)product.salePrice;
            int originalPrice = (isStarProduct) ? starProduct.price : (int)product.originalPrice;

            GoodsType costGoodsType = (isStarProduct) ? GoodsType.STAR : (GoodsType)ItemTypeUtil.GetPurchaseGoodsType(product.purchaseMethod);

            // Localization keys use the numeric enum value. For example, a type with value 3 reads
            // "Text.Item.3.Name".
            string goodsTypeString = ScriptLocalization.Get("Text.Item." + ((int)goodsType) + ".Name");
            string costTypeString = ScriptLocalization.Get("Text.Item." + ((int)costGoodsType) + ".Name");

            // The label's existing text is the format template: {0} goods name, {1} amount, {2}
            // currency name, {3} sale price.
            string description = desc.text;

            itemIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(goodsType);
            itemCount.text = "x" + goodsAmount;
            desc.text = string.Format(description, goodsTypeString, goodsAmount, costTypeString, salePrice);

            // Price and the Sale child of PriceSale both show the sale price, and PriceSale shows
            // the original price. Only one group is visible, as chosen below.
            buttonCostCount.text = buttonCostCountSale.text = salePrice + " ";
            buttonCostCountOriginal.text = originalPrice + " ";

            // The plain price is shown for star products and for undiscounted products. A discount
            // above zero shows the original-plus-sale group instead.
            buttonCostCount.gameObject.SetActive(isStarProduct || (product.discountRate <= 0));
            buttonCostCountOriginal.gameObject.SetActive(!isStarProduct && (product.discountRate > 0));

            costIcon.gameObject.SetActive(!isStarProduct);
            costStar.gameObject.SetActive(isStarProduct);

            buttonCostIcon.gameObject.SetActive(!isStarProduct);
            buttonCostStar.gameObject.SetActive(isStarProduct);

            // The remaining/total counter is used only for star products.
            remainCountObj.SetActive(isStarProduct);

            if (isStarProduct == true)
            {
                costCount.text = LineGameManager.instance.GetUser().star.ToString();
                totalCount.text = "/" + starProduct.sellLimitCount;
                // For example, a limit of 5 with 2 already bought shows "3" next to "/5".
                remainCount.text = (starProduct.sellLimitCount - starProduct.buyCount).ToString();
            }
            else
            {
                buttonCostIcon.spriteName = costIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(costGoodsType);
                buttonCostShadow.spriteName = costShadow.spriteName = ZenleTiaUtils.GetGoodsNormalShadowIconName(costGoodsType);

                // Only DIAMOND and COIN set the balance label. Any other currency leaves costCount
                // with its earlier text.
                if (costGoodsType == GoodsType.DIAMOND)
                {
                    costCount.text = LineGameManager.instance.GetUser().totalDiamond.ToString();
                }
                else if (costGoodsType == GoodsType.COIN)
                {
                    costCount.text = LineGameManager.instance.GetUser().totalCoin.ToString();
                }

                // activeSelf reads the value SetActive just set, so each label is filled only when
                // its badge is visible. Unlike ItemBuyLayer, discount, bonus and bundle badges can
                // all show at once.
                buttonDiscount.SetActive((product.discountRate > 0));
                if (buttonDiscount.activeSelf) buttonDiscountRate.text = string.Format("{0}%", product.discountRate);

                eventBonusObj.SetActive((product.bonusAmount > 0));
                if (eventBonusObj.activeSelf) eventBonusCount.text = string.Format("+{0}", product.bonusAmount);

                eventBundleObj.SetActive((product.bundleGoodsAmount > 0));
                if (eventBundleObj.activeSelf)
                {
                    eventBundleCount.text = product.bundleGoodsAmount.ToString();
                    eventBundleIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(product.bundleGoodsType);
                }
            }

            // Centers the "uses" text, the currency icon or star, and the balance as one row.
            ZenleTiaUtils.SetCenterOrder(new GameObject[] { costStatic.gameObject, (isStarProduct) ? costStar.gameObject : costIcon.gameObject, costCount.gameObject });
            buttonCostCount.transform.parent.GetComponent<CenterAlign>().RecenterOnUpdate = true;

            Show(null, true);
        }

        private void OnBuy()
        {
            if (invoked == true) return;
            invoked = true;

            // Touch is turned off for the duration of the purchase, and ClosePopup turns it back
            // on. In the star branch, nothing in this class turns touch back on or clears invoked.
            SceneManager.instance.SetTouchActivate(false);

            if (starProduct != null)
            {
				if (onStarBuy != null)
					onStarBuy();
            }
            else
            {
                // invoked is cleared before the request, so in the product branch the flag stays
                // set only for the moment before BuyProduct is called.
                invoked = false;
                CoinManager.instance.BuyProduct(product, string.Empty, (r) =>
                {
                    // The success path closes without the cancel event, then reports the product
                    // to onBuy and the result list to onBuyList.
                    ClosePopup();
                    if (onBuy != null) onBuy(product);
                    if (onBuyList != null) onBuyList(r);
                },
                () =>
                {
                    // The failure path closes with fireEvent true, so onCancel receives the
                    // product after the layer hides.
                    ClosePopup(true);
                });
            }
        }

        private void Close()
        {
            // Close sets invoked, so a later OnBuy tap on this instance is ignored.
            if (invoked == true) return;

            invoked = true;
            ClosePopup(true);
        }

        public override bool Closeable
        {
            get
            {
                return true;
            }
        }

        public override void CloseByButton()
        {
            Close();
        }

        /// <summary>
        /// Touch is re-enabled before hiding. onCancel runs inside the HideLayer callback and only
        /// when fireEvent is true.
        /// </summary>
        void ClosePopup(bool fireEvent = false)
        {
            SceneManager.instance.SetTouchActivate(true);
            SceneManager.instance.HideLayer(() =>
            {
                if (fireEvent && onCancel != null) onCancel(product);
            });
        }
    }
}
