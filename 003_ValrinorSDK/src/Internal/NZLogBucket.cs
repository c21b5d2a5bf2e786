using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Internal
{
    /// <summary>
    /// The SDK's log server, reached through the broker: the far side keeps the share of exception
    /// logs it takes and writes the logs.
    /// </summary>
    internal static class NZLogBucket
    {
        public static void UpdateExceptionLogPerc()
        {
            InterfaceBroker.Request("Valrinor://LogBucket.updateExceptionLogPerc", () => null);
        }

        /// <summary>
        /// Called from the log callback, on any thread; exceptions logged before the SDK has
        /// started are not sent.
        /// </summary>
        public static void WriteBasicLogForException(string logType, string logTypeVersion, string source, Dictionary<string, object> detail)
        {
            if (NZApplication.asyncManager == null || !InterfaceBroker.initialized) return;
            InterfaceBroker.Request("Valrinor://LogBucket.writeBasicLog", () => new Dictionary<string, object> {
                { "logType", logType },
                { "logTypeVersion", logTypeVersion },
                { "source", source },
                { "detail", detail }
            });
        }
    }
}
