using System;
using System.Collections.Generic;
using Valrinor.Base;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
    /// <summary>
    /// A cross promotion the SDK's promotion service offers.
    /// </summary>
    public sealed class NZPromotion : NZObject<string, object>
    {
        internal NZPromotion(Dictionary<string, object> dic) : base(dic)
        {
        }

        /// <summary>
        /// Loads the promotion to show when the game ends; the content is null when there is none.
        /// </summary>
        public static void LoadEndingPromotion(Action<NZResult<NZPromotion>> callback)
        {
            InterfaceBroker.Request(
                uri: "Valrinor://Promotion.loadEndingPromotion",
                request: () => null,
                parser: (int code, string description, Dictionary<string, object> contents) =>
                {
                    var promotion = InterfaceBroker.Content<Dictionary<string, object>>(contents, "promotion");
                    return (code == NZResult.NZResultCode.Success && promotion != null) ? new NZPromotion(promotion) : null;
                },
                callback: callback);
        }
    }
}
