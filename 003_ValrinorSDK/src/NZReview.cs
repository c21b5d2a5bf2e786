using System.Collections.Generic;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
    /// <summary>
    /// The store-review setting of the running app version.
    /// </summary>
    public static class NZReview
    {
        /// <summary>
        /// The game-server address to use while this app version is in store review; null when it
        /// is not in review. Blocks until answered.
        /// </summary>
        public static string reviewServerAddress
        {
            get
            {
                return InterfaceBroker.Request(
                    uri: "Valrinor://Review.getReviewServerAddress",
                    request: () => null,
                    parser: (int code, string description, Dictionary<string, object> contents) =>
                        code == NZResult.NZResultCode.Success ? InterfaceBroker.Content<string>(contents, "reviewServerAddress") : null)
                    .Acquire(false).content;
            }
        }
    }
}
