/*
 * Purchase dialogue for treasures. It shows either one price or a before-and-after price on the OK
 * button, plus a discount percentage when a Sale/Rate label exists. GetRefObject finds and hides
 * both containers, and SetPrice shows one of them.
 */
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.Common
{
    public class DialoguePurchaseTreasureSlot : DialoguePurchaseSlot
    {
        GameObject _containerNormalPrice;
        GameObject _containerDiscountedPrice;

        protected override void GetRefObject()
        {
            base.GetRefObject();

            _containerDiscountedPrice = transform.Find("BtnOk/ContainerDiscountedPrice").gameObject;
            _containerNormalPrice = transform.Find("BtnOk/ContainerNormalPrice").gameObject;

            _containerDiscountedPrice.SetActive(false);
            _containerNormalPrice.SetActive(false);
        }

        public override void SetPrice(double priceOriginal, double priceSale)
        {
            if (priceOriginal == priceSale)
            {
                _containerNormalPrice.SetActive(true);
                _containerDiscountedPrice.SetActive(false);
                _containerNormalPrice.transform.Find("LabelPriceBefore").GetComponent<UILabel>().text = priceOriginal.ToString();
            }
            else
            {
                _containerNormalPrice.SetActive(false);
                _containerDiscountedPrice.SetActive(true);
                _containerDiscountedPrice.transform.Find("LabelPriceBefore").GetComponent<UILabel>().text = priceOriginal.ToString();
                _containerDiscountedPrice.transform.Find("LabelPriceAfter").GetComponent<UILabel>().text = priceSale.ToString();

                if (transform.Find("BtnOk/ContainerDiscountedPrice/Sale/Rate") != null)
                {
                    UILabel rate = transform.Find("BtnOk/ContainerDiscountedPrice/Sale/Rate").GetComponent<UILabel>();
                    // The percentage is truncated toward zero. For example, original 150 and sale
                    // 100 give 50 / 150 * 100 = 33.3, which is shown as 33%.
                    rate.text = string.Format("{0}%", (int)((priceOriginal - priceSale) / priceOriginal * 100));
                }
            }
        }
    }
}
