/*
 * A Product on limited sale, with its sale type, discount and bonus rates, and remaining seconds.
 */
using UnityEngine;

namespace Zenletia.Model
{
    public class LimitedSale
    {
        public int limitedSaleType { get; set; }

        public Product product { get; set; }

        public int discountRate { get; set; }

        public int bonusRate { get; set; }

        public long remainSeconds { get; set; }
    }
}
