using System;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
    /// <summary>
    /// The SDK's help desk.
    /// </summary>
    public static class NZSupport
    {
        /// <summary>
        /// Shows the notice view; the callback runs when it is closed.
        /// </summary>
        public static void ShowNoticeView(Action<NZResult<string>> callback)
        {
            InterfaceBroker.RequestView("Valrinor://Support.showNoticeView", null, callback);
        }
    }
}
