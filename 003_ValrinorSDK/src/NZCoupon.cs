using System;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
    /// <summary>
    /// The SDK's coupon popup.
    /// </summary>
    public static class NZCoupon
    {
        /// <summary>
        /// Shows the coupon popup; the callback gets Success when a coupon was redeemed.
        /// </summary>
        public static void ShowCouponPopup(Action<NZResult> callback)
        {
            InterfaceBroker.RequestAsync(uri: "Valrinor://Coupon.showCouponPopup", request: () => null, callback: callback);
        }
    }
}
