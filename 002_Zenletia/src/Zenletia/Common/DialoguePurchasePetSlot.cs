/*
 * Purchase dialogue that shows the pet price on the OK button, either as a single price or as an
 * original and a sale price. GetRefObject finds both price containers under BtnOk and hides them.
 * SetPrice later shows exactly one of them.
 */
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.Common
{
    public class DialoguePurchasePetSlot : DialoguePurchaseSlot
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
            // Exact equality of the two doubles selects the normal display. Any difference, higher
            // or lower, fills both labels of the discounted container.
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
            }
        }
    }
}
