/*
 * Goods type and amount of one purchase result.
 */
using Zenletia.Model;

namespace Zenletia.Model {
    public class PurchaseResult {
        public PurchaseResult() {
        }
        public GoodsType goodsType { get; set; }
        public int amount { get; set; }
    }
}
