using UnityEngine;

namespace Zenletia.Model
{
    /// <summary>
    /// iosによるiap商品情報.
    /// </summary>
    public class IosIapProduct
    {
        /// <summary>
        /// 通貨単位.
        /// </summary>
        /// <value>The currency.</value>
        public string currency
        {
            // Currency code for the store price.
            get;
            set;
        }

        /// <summary>
        /// 表示価格.
        /// </summary>
        /// <value>The display price.</value>
        public string displayPrice
        {
            // The price string already formatted for display.
            get;
            set;
        }

        /// <summary>
        /// 価格.
        /// </summary>
        /// <value>The price.</value>
        public string price
        {
            // Price kept as a string, exactly as the store returned it.
            get;
            set;
        }

        /// <summary>
        /// 国.
        /// </summary>
        /// <value>The location.</value>
        public string location
        {
            // Store country or region.
            get;
            set;
        }

        /// <summary>
        /// 商品ID.
        /// </summary>
        /// <value>The identifier.</value>
        public string productId
        {
            // The product ID that must match the store's product.
            get;
            set;
        }
    }
}
