using System.Collections.Generic;
using UnityEngine;
using Valrinor.Base;
using Valrinor.SDK.Internal;
using Valrinor.SDK.Internal.Broker;

namespace Valrinor.SDK.Mock
{
    /// <summary>
    /// The SDK's simulation of its far side (the native plugin and the sign-in and social
    /// services): it answers each request with the answer TestEnv holds for its URI.
    /// </summary>
    public static class NZMock
    {
        /// <summary>
        /// Path (under Resources) of the presets: a JSON array of {"uri": ..., "response": ...}
        /// objects, where response is the answer's JSON as a string (see TestEnv).
        /// </summary>
        public const string PresetsResource = "Valrinor/ValrinorPresets";

        /// <summary>
        /// Sets the answers back to the presets alone.
        /// </summary>
        public static void Initialize()
        {
            TestEnv.Clear();
            var presets = Resources.Load<TextAsset>(PresetsResource);
            if (presets == null)
            {
                NZDebug.Warning("NZMock : no presets at Resources/" + PresetsResource);
                return;
            }
            foreach (var preset in NZJson.JsonToObject<Dictionary<string, string>[]>(presets.text))
                TestEnv.DefineResponse(preset["uri"], preset["response"]);
        }
    }

    /// <summary>
    /// The request pool of the simulation: the answer goes back as a protocol V2 message through
    /// InterfaceBroker.NotifyResponse on the main thread, the way the native plugin's answer comes.
    /// </summary>
    internal class NZMockRequestPool : RequestPool
    {
        public override void OnRequest(NZRawRequest request)
        {
            NZDebug.Verbose("NZMock request : " + request.BuildForProtocolV2());
            string response;
            object footer;
            if (TestEnv.TryGetResponse(request.scheme, out response))
                footer = NZJson.JsonToObject<Dictionary<string, object>>(response);
            else
                footer = new Dictionary<string, object> {
                    { "status", NZResult.NZResultCode.NotSupported },
                    { "desc", "No simulated response for " + request.scheme },
                    { "content", new Dictionary<string, object>() }
                };
            var message = NZJson.ObjectToJson(new List<object> {
                request.scheme,
                new Dictionary<string, object> { { "txNo", request.txNo } },
                footer
            });
            NZApplication.asyncManager.QueueOnMainThread(() => InterfaceBroker.NotifyResponse(message));
        }

        public override NZRawResult OnResponse(string result)
        {
            return NZRawResult.CreateFromProtocolV2(result);
        }
    }
}
