/*
 * Banner entry: an order id plus title and content texture names.
 */
using UnityEngine;

namespace Zenletia.Model
{
    public class EventNoticeBanner
    {
        public int orderId { get; set; }

        public string titleTextureName { get; set; }

        public string contentTextureName { get; set; }
    }
}
