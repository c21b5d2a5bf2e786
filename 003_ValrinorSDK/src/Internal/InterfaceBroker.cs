using System;
using System.Collections.Generic;
using Valrinor.Base;
using Valrinor.SDK.Internal.Broker;
using Valrinor.SDK.Mock;

namespace Valrinor.SDK.Internal
{
    /// <summary>
    /// Sends each SDK call as a request for a URI to the far side, and turns the answer into an
    /// NZResult: the parser reads the answer's code, description and content on the main thread,
    /// and the result goes to the callback and to the returned future.
    /// </summary>
    internal static class InterfaceBroker
    {
        private static RequestPool pool;

        internal static bool initialized
        {
            get { return pool != null; }
        }

        /// <summary>
        /// No native plugin is built in, so the far side is the SDK's simulation (NZMock), which
        /// answers through NotifyResponse as the plugin would.
        /// </summary>
        public static void Initialize()
        {
            pool = new NZMockRequestPool();
        }

        /// <summary>
        /// An answer from the far side, a JSON array of scheme, header (txNo) and footer (status,
        /// desc, content, message).
        /// </summary>
        public static void NotifyResponse(string message)
        {
            pool.ProcessResponse(message);
        }

        public static Future<NZResult<T>> Request<T>(string uri, Func<Dictionary<string, object>> request,
            Func<int, string, Dictionary<string, object>, T> parser, Action<NZResult<T>> callback = null)
        {
            var context = new NZRequestContext<T>
            {
                uri = uri,
                args = request(),
                callback = callback,
                futureWithContent = new Future<NZResult<T>>()
            };
            Send(context, parser);
            return context.futureWithContent;
        }

        public static Future<NZResult> Request(string uri, Func<Dictionary<string, object>> request, Action<NZResult> callback = null)
        {
            return RequestAsync(uri, request, callback);
        }

        public static Future<NZResult> RequestAsync(string uri, Func<Dictionary<string, object>> request, Action<NZResult> callback)
        {
            var context = new NZRequestContext<object>
            {
                uri = uri,
                args = request(),
                futureWithoutContent = new Future<NZResult>()
            };
            if (callback != null)
                context.callback = result => callback(result);
            Send(context, null);
            return context.futureWithoutContent;
        }

        /// <summary>
        /// A request for a view of the SDK (web view, notice, promotion popups), answered when the
        /// view closes; the result's content is the answer's "result" string.
        /// </summary>
        internal static void RequestView(string uri, Dictionary<string, object> args, Action<NZResult<string>> callback)
        {
            Request(uri, () => args,
                (int code, string description, Dictionary<string, object> contents) => Content<string>(contents, "result"),
                callback);
        }

        /// <summary>
        /// The content's value under key as T; default(T) when it is missing or null.
        /// </summary>
        internal static T Content<T>(Dictionary<string, object> contents, string key)
        {
            object value;
            if (contents == null || !contents.TryGetValue(key, out value) || value == null)
                return default(T);
            return (T)NZJson.ConvertTo(value, typeof(T));
        }

        /// <summary>
        /// A parser that throws gives a ClientException result with no content.
        /// </summary>
        private static void Send<T>(NZRequestContext<T> context, Func<int, string, Dictionary<string, object>, T> parser)
        {
            var raw = new NZRawRequest { scheme = context.uri, content = context.args };
            pool.Request(raw, result =>
            {
                int code = result.code;
                string description = result.description;
                T content = default(T);
                if (parser != null)
                {
                    try
                    {
                        content = parser(result.code, result.description, result.content);
                    }
                    catch (Exception e)
                    {
                        NZDebug.Error("InterfaceBroker : parser of " + context.uri + " failed - " + e.Message);
                        code = NZResult.NZResultCode.ClientException;
                        description = e.Message;
                    }
                }
                context.Produce(new NZResult<T>(code, description, content));
            });
        }
    }
}
