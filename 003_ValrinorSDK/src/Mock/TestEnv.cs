using System;
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Mock
{
    /// <summary>
    /// The simulation's answers, by request URI. An answer is the JSON object that the native
    /// side would send for the call: {"status":200,"desc":"...","content":{...}} ("message"
    /// optional). A URI with no answer fails with NZResultCode.NotSupported.
    /// </summary>
    public static class TestEnv
    {
        private static readonly Dictionary<string, string> responses = new Dictionary<string, string>();

        /// <summary>
        /// Defines (or replaces) the answer for uri; throws when response is not such an object.
        /// </summary>
        public static void DefineResponse(string uri, string response)
        {
            var footer = NZJson.JsonToObject<Dictionary<string, object>>(response);
            if (footer == null || !(footer.ContainsKey("status") && footer["status"] is int)
                || !footer.ContainsKey("desc") || !(footer.ContainsKey("content") && footer["content"] is Dictionary<string, object>))
                throw new ArgumentException("TestEnv : the answer for " + uri + " needs an int status, a desc and an object content");
            lock (responses)
                responses[uri] = response;
        }

        internal static void Clear()
        {
            lock (responses)
                responses.Clear();
        }

        internal static bool TryGetResponse(string uri, out string response)
        {
            lock (responses)
                return responses.TryGetValue(uri, out response);
        }
    }
}
