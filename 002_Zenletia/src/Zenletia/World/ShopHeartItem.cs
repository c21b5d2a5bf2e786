/*
 * Fills one heart shop entry and hands purchases to ShopLayer. Init first hides the amount, price,
 * badge, bundle and limited-item widgets. It then enables the pieces for one of five layouts in
 * the order discount, bundle, bonus amount, plain. A final check for product id HP004 runs after
 * every branch: it shows limitedItemHeart and hides the amount, bundle and icon children. Buy uses
 * the same id test to choose its confirmation template.
 */
using Zenletia.Model;
using UnityEngine;

namespace Zenletia.World
{
    public class ShopHeartItem : MonoBehaviour
    {
        public UILabel labelAmountNormal;
        public UILabel labelAmountAfter;
        public UILabel labelAmountBefore;
        public UISprite amountCancelBar;
        public UILabel labelPriceNormal;
        public UILabel labelPriceAfter;
        public UILabel labelPriceBefore;
        public UISprite priceCancelBar;
        public GameObject xNormal;
        public GameObject xBonus;
        public GameObject containerBonusRate;
        public UILabel labelBonusRate;
        public UISprite bundleItem;
        public UILabel LabelbundleItemAmount;
        public UISprite badge;
        public GameObject limitedItemHeart;

        /// <summary>
        /// Both fields are assigned by Init and read by Buy.
        /// </summary>
        Product product;
        ShopLayer shopLayer;

        public void Init(Product product, ShopLayer shopLayer)
        {
            this.product = product;
            this.shopLayer = shopLayer;
            gameObject.name = this.product.productId;
            // Resetting first means each listed widget ends up visible only if a branch below
            // turns it on, even when Init runs again on the same entry.
            labelAmountAfter.gameObject.SetActive(false);
            labelAmountBefore.gameObject.SetActive(false);
            labelAmountNormal.gameObject.SetActive(false);
            labelPriceAfter.gameObject.SetActive(false);
            labelPriceBefore.gameObject.SetActive(false);
            labelPriceNormal.gameObject.SetActive(false);
            priceCancelBar.gameObject.SetActive(false);
            amountCancelBar.gameObject.SetActive(false);
            containerBonusRate.gameObject.SetActive(false);
            bundleItem.gameObject.SetActive(false);
            badge.gameObject.SetActive(false);
            xNormal.SetActive(false);
            xBonus.SetActive(false);
            limitedItemHeart.SetActive(false);
            // A nonzero discountRate takes precedence. Negative values count too, since the test
            // is != 0.
            if (product.discountRate != 0)
            {
                if (product.bonusRate != 0)
                {
                    labelAmountBefore.gameObject.SetActive(true);
                    labelAmountAfter.gameObject.SetActive(true);
                    amountCancelBar.gameObject.SetActive(true);
                    containerBonusRate.gameObject.SetActive(true);
                    xBonus.SetActive(true);
                    // "{0:0}" prints the integer with no grouping: 1500 gives x1500.
                    labelAmountBefore.text = "x" + string.Format("{0:0}", this.product.originalGoodsAmount);
                    labelAmountAfter.text = string.Format("{0:0}", this.product.totalGoodsAmount);
                    // The strike bar width is copied from the label after its text is set.
                    amountCancelBar.width = labelAmountBefore.width;
                    // The rate container goes at the label's x plus its width plus 55, so a label
                    // at x 20 with width 60 gives 135.
                    containerBonusRate.transform.localPosition = new Vector3(labelAmountBefore.transform.localPosition.x + labelAmountBefore.width + 55f, containerBonusRate.transform.localPosition.y, 0);
                    labelBonusRate.text = "+" + product.bonusRate + "%";
                }
                else
                {
                    xNormal.SetActive(true);
                    labelAmountNormal.gameObject.SetActive(true);
                    labelAmountNormal.text = string.Format("{0:0}", this.product.totalGoodsAmount);
                }
                //할인 상품
                badge.gameObject.SetActive(true);
                // Discount entries always carry the first event tag, whether or not they have a
                // bonus.
                badge.spriteName = "shop_event_tag_1";
                labelPriceBefore.gameObject.SetActive(true);
                labelPriceAfter.gameObject.SetActive(true);
                priceCancelBar.gameObject.SetActive(true);
                labelPriceBefore.text = product.originalPrice.ToString();
                labelPriceAfter.text = product.salePrice.ToString();
                // The price strike bar is sized from the before-price label after its text is set.
                priceCancelBar.width = labelPriceBefore.width;
            }
            else
            {
                // With no discount, a bundled goods type selects the bundle layout. That layout
                // tests bonusRate rather than bonusAmount.
                if (this.product.bundleGoodsType != GoodsType.NONE)
                {
                    if (product.bonusRate != 0)
                    {
                        labelAmountBefore.gameObject.SetActive(true);
                        labelAmountAfter.gameObject.SetActive(true);
                        amountCancelBar.gameObject.SetActive(true);
                        containerBonusRate.gameObject.SetActive(true);
                        labelBonusRate.gameObject.SetActive(true);
                        xBonus.SetActive(true);
                        labelAmountBefore.text = "x" + string.Format("{0:0}", this.product.originalGoodsAmount);
                        labelAmountAfter.text = string.Format("{0:0}", this.product.totalGoodsAmount);
                        amountCancelBar.width = labelAmountBefore.width;
                        containerBonusRate.transform.localPosition = new Vector3(labelAmountBefore.transform.localPosition.x + labelAmountBefore.width + 55f, containerBonusRate.transform.localPosition.y, 0);
                        labelBonusRate.text = "+" + product.bonusRate + "%";
                    }
                    else
                    {
                        xNormal.SetActive(true);
                        labelAmountNormal.gameObject.SetActive(true);
                        labelAmountNormal.text = string.Format("{0:0}", this.product.totalGoodsAmount);
                    }
                    // Bundle entries always use the second tag and show salePrice in the regular
                    // price label.
                    badge.gameObject.SetActive(true);
                    badge.spriteName = "shop_event_tag_2";
                    labelPriceNormal.gameObject.SetActive(true);
                    labelPriceNormal.text = product.salePrice.ToString();

                    LabelbundleItemAmount.gameObject.SetActive(true);
                    // The bundle count is printed without grouping after an "x".
                    LabelbundleItemAmount.text = "x" + product.bundleGoodsAmount.ToString();
                    bundleItem.gameObject.SetActive(true);
                    // Only hammer and hint items get a sprite name. Other types leave bundleItem's
                    // current sprite.
                    switch (product.bundleGoodsType)
                    {
                        case GoodsType.HAMMER_ITEM:
                            bundleItem.spriteName = "bs_s";
                            break;
                        case GoodsType.HINT_ITEM:
                            bundleItem.spriteName = "hc_s";
                            break;
                    }
                }
                else
                {
                    // Without a bundle, bonusAmount decides this layout while the rate label
                    // prints bonusRate.
                    if (product.bonusAmount != 0)
                    {
                        xBonus.SetActive(true);
                        badge.gameObject.SetActive(true);
                        // A promotion gets the first tag; otherwise the second tag is used.
                        if (product.promotionApplied)
                        {
                            badge.spriteName = "shop_event_tag_1";
                        }
                        else
                        {
                            badge.spriteName = "shop_event_tag_2";
                        }

                        labelAmountBefore.gameObject.SetActive(true);
                        labelAmountAfter.gameObject.SetActive(true);
                        amountCancelBar.gameObject.SetActive(true);
                        containerBonusRate.gameObject.SetActive(true);
                        labelBonusRate.gameObject.SetActive(true);
                        labelAmountBefore.text = "x" + string.Format("{0:0}", this.product.originalGoodsAmount);
                        labelAmountAfter.text = string.Format("{0:0}", this.product.totalGoodsAmount);
                        amountCancelBar.width = labelAmountBefore.width;
                        containerBonusRate.transform.localPosition = new Vector3(labelAmountBefore.transform.localPosition.x + labelAmountBefore.width + 55f, containerBonusRate.transform.localPosition.y, 0);
                        labelBonusRate.text = "+" + product.bonusRate + "%";


                        labelPriceNormal.gameObject.SetActive(true);
                        labelPriceNormal.text = product.salePrice.ToString();
                    }
                    else
                    {
                        // Plain layout: a single amount and the sale price, with no badge, since
                        // the reset above left it hidden.
                        xNormal.SetActive(true);
                        labelAmountNormal.gameObject.SetActive(true);
                        labelAmountNormal.text = string.Format("{0:0}", this.product.totalGoodsAmount);
                        labelPriceNormal.gameObject.SetActive(true);
                        labelPriceNormal.text = product.salePrice.ToString();
                    }
                }
            }

            // This check runs after every branch, so for HP004 it overrides their visibility
            // choices regardless of discount or bundle.
            if ("HP004" == product.productId)
            {
                limitedItemHeart.SetActive(true);
                // Transform.Find with a plain name searches direct children and returns null when
                // none matches. AmountNormal, AmountBonus and IconProduct must therefore exist
                // under this entry, or the .gameObject access throws.
                transform.Find("AmountNormal").gameObject.SetActive(false);
                transform.Find("AmountBonus").gameObject.SetActive(false);
                bundleItem.gameObject.SetActive(false);
                transform.Find("IconProduct").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// HP004 uses a template that takes only the sale price. Every other product uses one
        /// taking the total amount, then the sale price.
        /// </summary>
        void Buy()
        {
            if ("HP004" == product.productId)
            {
                shopLayer.Buy(product, string.Format(I2.Loc.ScriptLocalization.Get("Text.Shop.Buy.HeartFreePass"), product.salePrice.ToString()));
            }
            else
            {
                shopLayer.Buy(product, string.Format(I2.Loc.ScriptLocalization.Get("Text.Shop.Buy.HeartSet"), product.totalGoodsAmount.ToString(),
                product.salePrice.ToString()));
            }
        }
    }
}
