/*
 * A star shop entry: id, order, goods or friend id, price, event flag, and sellLimitCount next to
 * buyCount.
 */
using Zenletia.Model;

namespace Zenletia.Model {
    public class StarProduct {
        
        public string id { get; set; }
        public int order { get; set; }
        public Goods goods { get; set; }
        public string friendId { get; set; }
        public int price { get; set; }
        public int sellLimitCount { get; set; }
        public bool isEvent { get; set; }
        public int buyCount { get; set; }
    }
}
