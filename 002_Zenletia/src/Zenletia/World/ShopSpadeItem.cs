/*
 * Sets up one shop entry from a Product and picks one of four layouts: discounted, bundle with
 * extra goods, bonus amount, or plain. Init first hides every optional widget. It then turns on
 * only what the chosen branch needs, so the result does not depend on what an earlier Init call
 * showed. The branches are tested in order: a nonzero discountRate wins over a bundle type, and a
 * bundle type wins over a nonzero bonusAmount. Buy uses the product and ShopLayer stored by Init,
 * so Init must have run before Buy. One hard-coded product id gets a lock-icon layout and its own
 * confirmation text.
 */
using UnityEngine;
using Zenletia.Model;

namespace Zenletia.World
{
    public class ShopSpadeItem : MonoBehaviour
    {
        // AmountRoot
        public UILabel labelAmountNormal;
        public UILabel labelAmountAfter;
        public UILabel labelAmountBefore;
        public UISprite amountCancelBar;

        // PriceRoot
        public UILabel labelPriceNormal;
        public UILabel labelPriceAfter;
        public UILabel labelPriceBefore;
        public UISprite priceCancelBar;

        // BonusRoot
        public GameObject xNormal;
        public GameObject xBonus;
        public GameObject containerBonusRate;
        public UILabel labelBonusRate;
        public UISprite bundleItem;
        public UILabel LabelbundleItemAmount;
        public UISprite badge;
        private Product product;
        private ShopLayer shopLayer;
        public GameObject limitedItem;

        /// <summary>
        /// Stores the product and layer for Buy and renames the GameObject to the product id. It
        /// then builds the layout from discountRate, bundleGoodsType, bonusRate and bonusAmount.
        /// </summary>
        public void Init(Product product, ShopLayer shopLayer)
        {
            this.product = product;
            this.shopLayer = shopLayer;

            gameObject.name = this.product.productId;

            // UI 정리
            this.labelAmountAfter.gameObject.SetActive(false);
            this.labelAmountBefore.gameObject.SetActive(false);
            this.labelAmountNormal.gameObject.SetActive(false);
            this.labelPriceAfter.gameObject.SetActive(false);
            this.labelPriceBefore.gameObject.SetActive(false);
            this.labelPriceNormal.gameObject.SetActive(false);
            this.priceCancelBar.gameObject.SetActive(false);
            this.amountCancelBar.gameObject.SetActive(false);
            this.containerBonusRate.gameObject.SetActive(false);
            this.bundleItem.gameObject.SetActive(false);
            this.badge.gameObject.SetActive(false);
            this.xNormal.SetActive(false);
            this.xBonus.SetActive(false);
            this.limitedItem.SetActive(false);

            // The discount branch never turns bundleItem back on. A product with both a discount
            // and a bundle type therefore shows no bundle icon or bundle amount.
            if (product.discountRate != 0)
            {
                // 할인 O / 보너스 O
                if (product.bonusRate != 0)
                {
                    this.labelAmountBefore.gameObject.SetActive(true);
                    this.labelAmountAfter.gameObject.SetActive(true);
                    this.amountCancelBar.gameObject.SetActive(true);
                    this.containerBonusRate.gameObject.SetActive(true);
                    this.xBonus.SetActive(true);
                    // The "{0:0}" format prints the amount with no decimals. The before-amount
                    // gets an "x" prefix, so 120 shows as "x120".
                    this.labelAmountBefore.text = "x" + string.Format("{0:0}", this.product.originalGoodsAmount);
                    this.labelAmountAfter.text = string.Format("{0:0}", this.product.totalGoodsAmount);
                    // The cancel bar width is set after the text is assigned and copies the
                    // before-label's width. This makes the strike-through span the old amount.
                    this.amountCancelBar.width = this.labelAmountBefore.width;
                    // The bonus container is placed 55 units right of the before-label's x plus
                    // its width, and keeps its own y. For example, x -40 with width 60 puts it at
                    // x 75.
                    this.containerBonusRate.transform.localPosition = new Vector3(this.labelAmountBefore.transform.localPosition.x + this.labelAmountBefore.width + 55.0f,
                                                                                  this.containerBonusRate.transform.localPosition.y,
                                                                                  0.0f);

                    // A bonusRate of 20 shows as "+20%".
                    this.labelBonusRate.text = "+" + product.bonusRate.ToString() + "%";
                }
                // 할인 O / 보너스 X
                else
                {
                    this.xNormal.SetActive(true);
                    this.labelAmountNormal.gameObject.SetActive(true);
                    this.labelAmountNormal.text = string.Format("{0:0}", this.product.totalGoodsAmount);
                }

                // Every discounted product gets event tag 1. It shows the original price with a
                // strike-through next to the sale price.
                this.badge.gameObject.SetActive(true);
                this.badge.spriteName = "shop_event_tag_1";
                this.labelPriceBefore.gameObject.SetActive(true);
                this.labelPriceAfter.gameObject.SetActive(true);
                this.priceCancelBar.gameObject.SetActive(true);
                this.labelPriceBefore.text = product.originalPrice.ToString();
                this.labelPriceAfter.text = product.salePrice.ToString();
                this.priceCancelBar.width = this.labelPriceBefore.width;
            }
            else if (this.product.bundleGoodsType != GoodsType.NONE)
            {
                // 할인 X / 보너스 O
                if (product.bonusRate != 0)
                {
                    // This branch is reached only when discountRate is 0 and a bundle goods type
                    // is set. Its amount layout mirrors the discounted one.
                    this.labelAmountBefore.gameObject.SetActive(true);
                    this.labelAmountAfter.gameObject.SetActive(true);
                    this.amountCancelBar.gameObject.SetActive(true);
                    this.containerBonusRate.gameObject.SetActive(true);
                    this.labelBonusRate.gameObject.SetActive(true);
                    this.xBonus.SetActive(true);
                    this.labelAmountBefore.text = "x" + string.Format("{0:0}", this.product.originalGoodsAmount);
                    this.labelAmountAfter.text = string.Format("{0:0}", this.product.totalGoodsAmount);
                    this.amountCancelBar.width = this.labelAmountBefore.width;
                    this.containerBonusRate.transform.localPosition = new Vector3(this.labelAmountBefore.transform.localPosition.x + this.labelAmountBefore.width + 55.0f,
                                                                                   this.containerBonusRate.transform.localPosition.y,
                                                                                   0.0f);
                    this.labelBonusRate.text = "+" + product.bonusRate.ToString() + "%";
                }
                // 할인 X / 보너스 X
                else
                {
                    this.xNormal.SetActive(true);
                    this.labelAmountNormal.gameObject.SetActive(true);
                    this.labelAmountNormal.text = string.Format("{0:0}", this.product.totalGoodsAmount);
                }

                // Bundle offers get event tag 2 and a single sale price. The bundled goods count
                // shows with an "x" prefix, so 3 becomes "x3".
                this.badge.gameObject.SetActive(true);
                this.badge.spriteName = "shop_event_tag_2";
                this.labelPriceNormal.gameObject.SetActive(true);
                this.labelPriceNormal.text = product.salePrice.ToString();
                this.LabelbundleItemAmount.gameObject.SetActive(true);
                this.LabelbundleItemAmount.text = "x" + product.bundleGoodsAmount.ToString();
                this.bundleItem.gameObject.SetActive(true);

                // Only hammer and hint goods get a sprite here. Any other bundle type keeps the
                // sprite name the widget already had.
                switch (product.bundleGoodsType)
                {
                    case GoodsType.HAMMER_ITEM:
                        this.bundleItem.spriteName = "bs_s";
                        break;

                    case GoodsType.HINT_ITEM:
                        this.bundleItem.spriteName = "hc_s";
                        break;
                }
            }
            else if (product.bonusAmount != 0)
            {
                // This branch needs no discount, no bundle type and a nonzero bonusAmount. The
                // badge is tag 1 when promotionApplied is true and tag 2 otherwise.
                this.xBonus.SetActive(true);
                this.badge.gameObject.SetActive(true);
                if (product.promotionApplied == true)
                    this.badge.spriteName = "shop_event_tag_1";
                else
                    this.badge.spriteName = "shop_event_tag_2";
                this.labelAmountBefore.gameObject.SetActive(true);
                this.labelAmountAfter.gameObject.SetActive(true);
                this.amountCancelBar.gameObject.SetActive(true);
                this.containerBonusRate.gameObject.SetActive(true);
                this.labelBonusRate.gameObject.SetActive(true);
                this.labelAmountBefore.text = "x" + string.Format("{0:0}", this.product.originalGoodsAmount);
                this.labelAmountAfter.text = string.Format("{0:0}", this.product.totalGoodsAmount);
                this.amountCancelBar.width = this.labelAmountBefore.width;
                this.containerBonusRate.transform.localPosition = new Vector3(this.labelAmountBefore.transform.localPosition.x + this.labelAmountBefore.width + 55.0f,
                                                                               this.containerBonusRate.transform.localPosition.y,
                                                                               0.0f);
                this.labelBonusRate.text = "+" + product.bonusRate.ToString() + "%";
                this.labelPriceNormal.gameObject.SetActive(true);
                this.labelPriceNormal.text = product.salePrice.ToString();
            }
            else
            {
                // The fallback layout has one amount, one price and no badge.
                this.xNormal.SetActive(true);
                this.labelAmountNormal.gameObject.SetActive(true);
                this.labelAmountNormal.text = string.Format("{0:0}", this.product.totalGoodsAmount);
                this.labelPriceNormal.gameObject.SetActive(true);
                this.labelPriceNormal.text = product.salePrice.ToString();
            }
            //해당 패키지에 자물쇠 아이콘 추가 
            if ("MP003" == product.productId)
            {
                // These steps run after the layout branches and override them. The lock object is
                // shown, and the children named AmountNormal, AmountBonus and IconProduct are
                // hidden. Find works by name, so a missing child makes these lines throw.
                this.limitedItem.SetActive(true);
                this.transform.Find("AmountNormal").gameObject.SetActive(false);
                this.transform.Find("AmountBonus").gameObject.SetActive(false);
                this.bundleItem.gameObject.SetActive(false);
                this.transform.Find("IconProduct").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Builds a localized confirmation text and passes it with the product to the ShopLayer
        /// stored by Init. The pass product gets only the sale price as a format argument. Every
        /// other product gets the total amount and then the sale price.
        /// </summary>
        private void Buy()
        {
            //스페이드 패스인 경우
            if ("MP003" == product.productId)
            {
                this.shopLayer.Buy(this.product, string.Format(I2.Loc.ScriptLocalization.Get("Text.Shop.Buy.SpadeFreePass"), product.salePrice.ToString()));
            }
            else
            {
                this.shopLayer.Buy(this.product, string.Format(I2.Loc.ScriptLocalization.Get("Text.Shop.Buy.Spade"), product.totalGoodsAmount.ToString(), product.salePrice.ToString()));
            }
        }
    }
}
