using System.Collections.Generic;
using Valrinor.Base;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
    /// <summary>
    /// The app's info desk: the market address and the app options set for this app version
    /// (server and CDN addresses, support-page address…).
    /// </summary>
    public sealed class NZInfodesk : NZObject<string, object>
    {
        public sealed class NZInfodeskAppOption : NZObject<string, object>
        {
            internal NZInfodeskAppOption(Dictionary<string, object> dic) : base(dic)
            {
            }

            /// <summary>
            /// The option's value; null when the option is not set.
            /// </summary>
            public string Get(string key)
            {
                return this.GetValueOrDefault<string, string>(key, null);
            }
        }

        internal NZInfodesk(Dictionary<string, object> dic) : base(dic)
        {
        }

        public string marketUrl
        {
            get { return this.GetValueOrDefault<string, string>("marketUrl", null); }
        }

        public NZInfodeskAppOption appOption
        {
            get { return new NZInfodeskAppOption(this.GetValueOrDefault<string, Dictionary<string, object>>("appOption", null)); }
        }

        /// <summary>
        /// The info desk of the running app; null when it could not be had. Blocks until answered.
        /// </summary>
        public static NZInfodesk currentInfodesk
        {
            get
            {
                return InterfaceBroker.Request(
                    uri: "Valrinor://Infodesk.getCurrentInfodesk",
                    request: () => null,
                    parser: (int code, string description, Dictionary<string, object> contents) =>
                    {
                        var infodesk = InterfaceBroker.Content<Dictionary<string, object>>(contents, "infodesk");
                        return (code == NZResult.NZResultCode.Success && infodesk != null) ? new NZInfodesk(infodesk) : null;
                    })
                    .Acquire(false).content;
            }
        }
    }
}
