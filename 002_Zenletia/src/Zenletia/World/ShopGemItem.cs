/*
 * Fills one gem shop entry and hands purchase requests to ShopLayer. Init stores the product and
 * layer for Buy and chooses the bonus or single-amount layout from bonusAmount. It then writes the
 * price through DisplayPrice and shows the first-purchase badge from the current user's iapCount.
 * Buy reads the same iapCount to choose between two wordings of its confirmation text.
 */
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.World
{
    public class ShopGemItem : MonoBehaviour
    {
        public GameObject bonusAmountObj;
        public GameObject normalAmountObj;
        public GameObject bonusRateObj;
        public UISprite bonusEventBadge;
        public UISprite bonusNormalBadge;
        public UISprite etcBadge;
        public UISprite firstBadge;
        public UILabel normalAmount;
        public UILabel totalAmount;
        public UILabel originalAmount;
        public UILabel bonusRate;
        public UISprite amountCancelBar;
        public UILabel normalPrice;

        private Product product;
        private ShopLayer shopLayer;

        public void Init(Product product, ShopLayer shopLayer)
        {
            this.product = product;
            this.shopLayer = shopLayer;
            gameObject.name = this.product.productId;
            // bonusAmount, not bonusRate, decides the layout; the rate label then prints
            // bonusRate.
            if (product.bonusAmount != 0)
            {
                normalAmountObj.SetActive(false);
                bonusAmountObj.SetActive(true);
                // A promotion shows the event badge plus etcBadge. Otherwise only the normal bonus
                // badge shows.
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
                // Same placement rule as the other shop entries: label x plus width plus 55. A
                // label at x 0 with width 120 puts the rate group at 175.
                bonusRateObj.transform.localPosition = new Vector3(originalAmount.transform.localPosition.x + originalAmount.width + 55f, bonusRateObj.transform.localPosition.y, 0);
                bonusRate.text = "+" + product.bonusRate + "%";
                // Both branches end in DisplayPrice, so the price text is produced the same way
                // for either layout.
                DisplayPrice();
            }
            else
            {
                normalAmountObj.SetActive(true);
                bonusAmountObj.SetActive(false);
                normalAmount.text = string.Format("{0:0,0}", this.product.totalGoodsAmount);
                etcBadge.gameObject.SetActive(false);
                DisplayPrice();
            }
            // When no user is available, firstBadge keeps whatever state it already had.
            User user = LineGameManager.instance.GetUser();
            if (user != null)
            {
                // An iapCount of 0 or below counts as no purchase yet and shows the badge; a count
                // of 1 hides it.
                firstBadge.gameObject.SetActive(user.iapCount <= 0);
            }
        }

        private void DisplayPrice()
        {
            string countryCode = AlwaysOnMonoBehaviour<SharedData>.instance.deviceCountry;

            // The country code picks a currency prefix: JP for yen, TW for NT$, anything else for
            // dollars. Whichever branch runs, the assignment after the if chain replaces its text.
            if (countryCode == "JP")
            {
                normalPrice.text = '¥' + " " + product.originalPriceYen.ToString();
            }
            else if (countryCode == "TW")
            {
                normalPrice.text = "NT$ " + product.originalPriceTwd;
            }
            else
            {
                normalPrice.text = "$ " + product.originalPriceDollar.ToString();
            }

            // 원화 기준 가격으로 대체
            normalPrice.text = '₩' + " " + product.originalPriceTwd.ToString();
        }

        void Buy()
        {
            string content = null;
            if (LineGameManager.instance.GetUser().iapCount <= 0)
            {
                // First-time buyers get an amount argument in which the total fills both {0} slots
                // of the inline pattern. A total of 100 therefore appears once as the amount and
                // again inside the bonus suffix.
                content = string.Format(I2.Loc.ScriptLocalization.Get("Text.Question.BuyGem"),
                    (string.Format("{0} (+보너스 {0})", product.totalGoodsAmount.ToString())),
                    (product.salePrice.ToString()));
            }
            else
            {
                // Buyers with at least one purchase get the bare total and the sale price.
                content = string.Format(I2.Loc.ScriptLocalization.Get("Text.Question.BuyGem"),
                    product.totalGoodsAmount.ToString(),
                    product.salePrice.ToString());
            }

            shopLayer.Buy(product, content);
        }
    }
}
