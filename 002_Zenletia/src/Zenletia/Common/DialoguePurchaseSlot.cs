/*
 * Base for purchase dialogues. SetPrice does nothing here, and subclasses override it to display
 * prices.
 */
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.Common
{
    public class DialoguePurchaseSlot : DialogueWindowBase
    {
        public virtual void SetPrice(double priceBefore, double priceAfter)
        {

        }
    }
}
