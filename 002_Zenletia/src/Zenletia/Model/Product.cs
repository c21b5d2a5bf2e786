using Zenletia.Model;
using System.Collections.Generic;

namespace Zenletia.Model {
    /// <summary>
    /// Product in the shop. The price fields share one base value with one variant per currency;
    /// the app chooses which one to show.
    /// </summary>
    public class Product {

        public string productId { get; set; }
        public PurchaseMethod purchaseMethod { get; set; }
        public ProductGroup productGroup { get; set; }
        /// <summary>
        /// shopType is a raw int rather than an enum, so unknown values pass through without a
        /// parse error.
        /// </summary>
        public int shopType { get; set; }
        public double originalPrice { get; set; }
        public double originalPriceYen { get; set; } // Second Price
        public double originalPriceDollar { get; set; } // Third Price
        public double originalPriceTwd { get; set; } // Fourth Price
        public double salePrice { get; set; }
        public double salePriceYen { get; set; } // Second Price
        public double salePriceDollar { get; set; } // Third Price
        public double salePriceTwd { get; set; } // Fourth Price
        public int discountRate { get; set; }
        public int bonusRate { get; set; }
        public GoodsType goodsType { get; set; }
        /// <summary>
        /// The three amounts split a total into paid and free parts plus a bonus; the code does not
        /// check that they add up.
        /// </summary>
        public int totalGoodsAmount { get; set; }
        public int goodsPaidAmount { get; set; }
        public int goodsFreeAmount { get; set; }
        public int bonusAmount { get; set; }
        public GoodsType bundleGoodsType { get; set; }
        public int bundleGoodsAmount { get; set; }
        public string iapProductId { get; set; }

        // Below fields are exist in "GET /api/game/products" query result
        public int originalGoodsAmount { get; set; }

        // Below fields are exist in "GET /api/game/shop_items" query result
        public List<Goods> bundleGoods { get; set; }

        public bool promotionApplied { get; set; }
    }
}
