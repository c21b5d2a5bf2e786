// Stand-in for BestHTTP (outside library): HTTPManager, the shared client and the main-thread queue.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using UnityEngine;

namespace BestHTTP
{
    public static class HTTPManager
    {
        public static byte MaxConnectionPerServer = 4;

        public static Func<string> RootCacheFolderProvider;

        static readonly ConcurrentQueue<Action> mainThreadQueue = new ConcurrentQueue<Action>();
        static HttpClient client;
        /// <summary>Counts the app's quits: a request's main-thread work runs only in the run it was sent in.</summary>
        internal static int Run { get; private set; }

        /// <summary>Made on the first Send, with the connection limit set by then.</summary>
        internal static HttpClient Client
        {
            get
            {
                if (client == null)
                {
                    SocketsHttpHandler handler = new SocketsHttpHandler
                    {
                        MaxConnectionsPerServer = MaxConnectionPerServer,
                        AutomaticDecompression = DecompressionMethods.All,
                        ConnectCallback = HTTPRequest.Connect
                    };
                    client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
                }
                return client;
            }
        }

        internal static void RunOnMainThread(Action action)
        {
            mainThreadQueue.Enqueue(action);
        }

        /// <summary>Called by each Send, so the pump is hooked again after EngineHost.Reset.</summary>
        internal static void HookFrameLoop()
        {
            EngineHost.OnFrame -= OnUpdate;
            EngineHost.OnFrame += OnUpdate;
            Application.quitting -= OnQuit;
            Application.quitting += OnQuit;
        }

        static void OnQuit()
        {
            Run++;
        }

        /// <summary>Runs the callbacks of the requests' finished work, once a frame, on the main thread.</summary>
        public static void OnUpdate()
        {
            Action action;
            while (mainThreadQueue.TryDequeue(out action))
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }
    }
}
