/*
 * One owned item: its item type and amount.
 */
using UnityEngine;

namespace Zenletia.Model
{
    public class OwnItems
    {
        public ItemsType itemType { get; set; }

        public int amount { get; set; }
    }
}
