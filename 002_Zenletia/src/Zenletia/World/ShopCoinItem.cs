/*
 * Fills one coin shop entry from a Product and hands purchases to ShopLayer. Init must run before
 * Buy, because it stores the product and layer that Buy reads. Init also renames the GameObject to
 * the product id and picks one of five layouts in a fixed order of precedence: discount, then a
 * bundled goods type, then a nonzero bonusAmount, then the plain layout. Nothing is reset up
 * front, so each branch switches on or off only the widgets it names.
 */
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.World
{
    public class ShopCoinItem : MonoBehaviour
    {
        /// <summary>
        /// Amount widgets: bonusAmountObj holds a struck-through original amount beside a total,
        /// while normalAmountObj holds a single amount. Every branch of Init activates exactly one
        /// of the two.
        /// </summary>
        public GameObject bonusAmountObj;
        public GameObject normalAmountObj;
        public GameObject bonusRateObj;
        public UISprite bonusEventBadge;
        public UISprite bonusNormalBadge;
        public UILabel normalAmount;
        public UILabel totalAmount;
        public UILabel originalAmount;
        public UILabel bonusRate;
        public UISprite amountCancelBar;
        public UISprite normalPriceTypeIcon;
        public UISprite salePriceTypeIcon;
        /// <summary>
        /// The two price groups are also exclusive. Only the discount branch shows salePriceObj,
        /// with the struck original price and the sale price. Every other branch shows
        /// normalPriceObj.
        /// </summary>
        public GameObject normalPriceObj;
        public GameObject salePriceObj;
        public UILabel normalPrice;
        public UILabel salePrice;
        public UILabel originalPrice;
        public UISprite priceCancelBar;
        public GameObject bundleItemObj;
        public UILabel bundleItemAmount;
        public UISprite bundleItemIcon;
        public UISprite itemBonusBadge;
        public UISprite etcBadge;

        /// <summary>
        /// Both fields are assigned by Init and read by Buy, so Buy needs Init to have run first.
        /// </summary>
        private Product product;
        private ShopLayer shopLayer;

        public void Init(Product product, ShopLayer shopLayer)
        {
            this.product = product;
            this.shopLayer = shopLayer;
            gameObject.name = this.product.productId;
            // A nonzero discountRate wins over bundles and bonus amounts. The test is != 0, so a
            // negative rate also selects this layout.
            if (product.discountRate != 0)
            {
                if (product.bonusRate != 0)
                {
                    normalAmountObj.SetActive(false);
                    bonusAmountObj.SetActive(true);
                    // "{0:0,0}" groups thousands and pads to at least two digits: 1234 gives
                    // x1,234 and 5 gives x05.
                    originalAmount.text = "x" + string.Format("{0:0,0}", this.product.originalGoodsAmount);
                    totalAmount.text = string.Format("{0:0,0}", this.product.totalGoodsAmount);
                    // The strike bar and the bonus-rate group both read the label width only after
                    // the text above is assigned. The group goes at the label's x plus its width
                    // plus 55, so a label at x 10 with width 80 puts it at 145.
                    amountCancelBar.width = originalAmount.width;
                    bonusRateObj.transform.localPosition = new Vector3(originalAmount.transform.localPosition.x + originalAmount.width + 55f, bonusRateObj.transform.localPosition.y, 0);
                    bonusRate.text = "+" + product.bonusRate + "%";
                    // In the discount layout the normal bonus badge is always used, never the
                    // event badge.
                    bonusEventBadge.gameObject.SetActive(false);
                    bonusNormalBadge.gameObject.SetActive(true);
                }
                else
                {
                    normalAmountObj.SetActive(true);
                    bonusAmountObj.SetActive(false);
                    // This single amount has no "x" prefix, unlike the bundle layout's single
                    // amount.
                    normalAmount.text = string.Format("{0:0,0}", this.product.totalGoodsAmount);
                }
                // Discounted entries show etcBadge and hide the item bonus badge and the bundle
                // row, whether or not they carry a bonus.
                itemBonusBadge.gameObject.SetActive(false);
                etcBadge.gameObject.SetActive(true);
                normalPriceObj.SetActive(false);
                salePriceObj.SetActive(true);
                originalPrice.text = product.originalPrice.ToString();
                salePrice.text = product.salePrice.ToString();
                // The price strike bar is sized from the original price label after its text is
                // set.
                priceCancelBar.width = originalPrice.width;
                // Moves the currency icon left of the sale price by half the label width,
                // integer-divided, plus 30. For example, x 0 and width 61 give 0 - 30 - 30 = -60.
                salePriceTypeIcon.transform.localPosition = new Vector3(salePrice.transform.localPosition.x - salePrice.width / 2 - 30, salePriceTypeIcon.transform.localPosition.y, 0);
                bundleItemObj.SetActive(false);
            }
            else
            {
                // With no discount, a bundled goods type selects the bundle layout. That layout
                // still tests bonusRate, whereas the non-bundle path tests bonusAmount.
                if (this.product.bundleGoodsType != GoodsType.NONE)
                {
                    if (product.bonusRate != 0)
                    {
                        normalAmountObj.SetActive(false);
                        bonusAmountObj.SetActive(true);
                        originalAmount.text = "x" + string.Format("{0:0,0}", this.product.originalGoodsAmount);
                        totalAmount.text = string.Format("{0:0,0}", this.product.totalGoodsAmount);
                        amountCancelBar.width = originalAmount.width;
                        bonusRateObj.transform.localPosition = new Vector3(originalAmount.transform.localPosition.x + originalAmount.width + 55f, bonusRateObj.transform.localPosition.y, 0);
                        bonusRate.text = "+" + product.bonusRate + "%";
                        bonusEventBadge.gameObject.SetActive(false);
                        bonusNormalBadge.gameObject.SetActive(true);
                    }
                    else
                    {
                        normalAmountObj.SetActive(true);
                        bonusAmountObj.SetActive(false);
                        normalAmount.text = "x" + string.Format("{0:0,0}", this.product.totalGoodsAmount);
                    }
                    // Bundle entries reverse the discount badges: the item bonus badge is on and
                    // etcBadge is off. The regular price row shows salePrice.
                    itemBonusBadge.gameObject.SetActive(true);
                    etcBadge.gameObject.SetActive(false);
                    normalPriceObj.SetActive(true);
                    salePriceObj.SetActive(false);
                    normalPrice.text = product.salePrice.ToString();
                    normalPriceTypeIcon.transform.localPosition = new Vector3(normalPrice.transform.localPosition.x - normalPrice.width / 2 - 30, normalPriceTypeIcon.transform.localPosition.y, 0);
                    bundleItemObj.SetActive(true);
                    // The bundle count is concatenated without thousands grouping, so 12 gives
                    // x12.
                    bundleItemAmount.text = "x" + product.bundleGoodsAmount;
                    // Only hammer and hint items map to a sprite. Any other bundled type leaves
                    // the icon's current spriteName unchanged.
                    switch (product.bundleGoodsType)
                    {
                        case GoodsType.HAMMER_ITEM:
                            bundleItemIcon.spriteName = "bs_s";
                            break;
                        case GoodsType.HINT_ITEM:
                            bundleItemIcon.spriteName = "hc_s";
                            break;
                    }
                }
                else
                {
                    // Non-bundle entries enter the bonus layout on bonusAmount, yet the rate label
                    // below prints bonusRate.
                    if (product.bonusAmount != 0)
                    {
                        normalAmountObj.SetActive(false);
                        bonusAmountObj.SetActive(true);
                        // promotionApplied shows the event badge together with etcBadge. Otherwise
                        // the normal bonus badge shows and etcBadge is hidden.
                        if (product.promotionApplied)
                        {
                            etcBadge.gameObject.SetActive(true);
                            bonusEventBadge.gameObject.SetActive(true);
                            bonusNormalBadge.gameObject.SetActive(false);
                        }
                        else
                        {
                            etcBadge.gameObject.SetActive(false);
                            bonusEventBadge.gameObject.SetActive(false);
                            bonusNormalBadge.gameObject.SetActive(true);
                        }
                        originalAmount.text = "x" + string.Format("{0:0,0}", this.product.originalGoodsAmount);
                        totalAmount.text = string.Format("{0:0,0}", this.product.totalGoodsAmount);
                        amountCancelBar.width = originalAmount.width;
                        bonusRateObj.transform.localPosition = new Vector3(originalAmount.transform.localPosition.x + originalAmount.width + 55f, bonusRateObj.transform.localPosition.y, 0);
                        bonusRate.text = "+" + product.bonusRate + "%";
                        normalPriceObj.SetActive(true);
                        salePriceObj.SetActive(false);
                        // Even without a discount, the regular price label is filled from
                        // salePrice, not originalPrice.
                        normalPrice.text = product.salePrice.ToString();
                        normalPriceTypeIcon.transform.localPosition = new Vector3(normalPrice.transform.localPosition.x - normalPrice.width / 2 - 30, normalPriceTypeIcon.transform.localPosition.y, 0);
                        bundleItemObj.SetActive(false);
                        itemBonusBadge.gameObject.SetActive(false);
                    }
                    else
                    {
                        // Plain layout: a single amount and the regular price, with the item and
                        // etc badges and the bundle row hidden. The two bonus badges are left as
                        // they were.
                        normalAmountObj.SetActive(true);
                        bonusAmountObj.SetActive(false);
                        normalAmount.text = string.Format("{0:0,0}", this.product.totalGoodsAmount);
                        itemBonusBadge.gameObject.SetActive(false);
                        etcBadge.gameObject.SetActive(false);
                        normalPriceObj.SetActive(true);
                        salePriceObj.SetActive(false);
                        normalPrice.text = product.salePrice.ToString();
                        normalPriceTypeIcon.transform.localPosition = new Vector3(normalPrice.transform.localPosition.x - normalPrice.width / 2 - 30, normalPriceTypeIcon.transform.localPosition.y, 0);
                        bundleItemObj.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Formats the localized coin-purchase question with the total amount and the sale price as
        /// its two arguments, then passes it with the product to ShopLayer.Buy.
        /// </summary>
        void Buy()
        {
            shopLayer.Buy(product, string.Format(I2.Loc.ScriptLocalization.Get("Text.Question.BuyCoin"), product.totalGoodsAmount.ToString(), product.salePrice.ToString()));
        }
    }
}
