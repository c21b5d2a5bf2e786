/*
 * Limited-shop pricing; GetOriginalPrice chooses which stored original price to show and returns
 * it as a string.
 */
using System;
using UnityEngine;

namespace Zenletia.Model
{
    public class LimitedShop
    {
        public PurchaseMethod purchaseMethod { get; set; }

        public int originalPrice { get; set; }


        public double originalPriceDollor { get; set; }
        public int originalPriceYen { get; set; }
        public int originalPriceNTDollor { get; set; }


        public int discountRate { get; set; }

        /// <summary>
        /// 本住服の価格を返す.UIで利用する.
        /// </summary>
        /// <returns>The original price.</returns>
        public string GetOriginalPrice()
        {
            switch (purchaseMethod)
            {
            case PurchaseMethod.IAP:
                // An IAP item shows yen only when the saved LANGUAGE preference equals "Japanese".
                // Any other value, or a missing key, shows dollars.
                if (PlayerPrefs.GetString("LANGUAGE").Equals(SystemLanguage.Japanese.ToString()))
                {
                    return originalPriceYen.ToString();
                }
                else
                {
                    // double.ToString follows the current culture, so 0.99 may render as "0,99".
                    return originalPriceDollor.ToString();
                }
            // Every purchase method other than IAP shows the generic originalPrice.
            default:
                return originalPrice.ToString();
            }
        }
    }
}
