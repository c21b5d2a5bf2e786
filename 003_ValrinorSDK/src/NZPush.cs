using System.Collections.Generic;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
    /// <summary>
    /// The player's push options, kept by the SDK's push service.
    /// </summary>
    public static class NZPush
    {
        public static readonly string PushOptionPlayer = "player";
        public static readonly string PushOptionNight = "night";

        /// <summary>
        /// Turns the push option on or off. Blocks until answered.
        /// </summary>
        public static void EnablePush(string option, bool enable)
        {
            InterfaceBroker.Request(
                uri: "Valrinor://Push.enablePush",
                request: () => new Dictionary<string, object> { { "option", option }, { "enable", enable } })
                .Acquire(false);
        }

        /// <summary>
        /// Whether the push option is on; false when it could not be had. Blocks until answered.
        /// </summary>
        public static bool IsEnablePush(string option)
        {
            return InterfaceBroker.Request(
                uri: "Valrinor://Push.isEnablePush",
                request: () => new Dictionary<string, object> { { "option", option } },
                parser: (int code, string description, Dictionary<string, object> contents) =>
                    code == NZResult.NZResultCode.Success && InterfaceBroker.Content<bool>(contents, "enabled"))
                .Acquire(false).content;
        }
    }
}
