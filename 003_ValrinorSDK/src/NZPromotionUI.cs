using System;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
    /// <summary>
    /// The SDK's promotion popups. The callback runs when the popups are closed; its content is
    /// the popups' "result" value.
    /// </summary>
    public static class NZPromotionUI
    {
        public static void ShowStartingPromotionPopups(Action<NZResult<string>> callback)
        {
            InterfaceBroker.RequestView("Valrinor://PromotionUI.showStartingPromotionPopups", null, callback);
        }

        public static void ShowEndingPromotionPopups(Action<NZResult<string>> callback)
        {
            InterfaceBroker.RequestView("Valrinor://PromotionUI.showEndingPromotionPopups", null, callback);
        }
    }
}
