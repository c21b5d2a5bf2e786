using System;
using System.Collections.Generic;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
    public static class NZUtility
    {
        /// <summary>
        /// Shows url in the SDK's in-app web view; the callback runs when it is closed.
        /// </summary>
        public static void ShowInAppWebView(string url, Action<NZResult<string>> callback)
        {
            InterfaceBroker.RequestView("Valrinor://Utility.showInAppWebView", new Dictionary<string, object> { { "url", url } }, callback);
        }
    }
}
