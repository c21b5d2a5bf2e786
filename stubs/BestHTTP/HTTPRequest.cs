// Stand-in for BestHTTP (outside library): HTTPRequest, sent for real over System.Net.Http.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    /// <summary>
    /// Send works on the thread pool; OnStreaming, OnProgress and the finished callback run on the
    /// main thread from HTTPManager.OnUpdate, in order. Send may be called again after it finished.
    /// </summary>
    public class HTTPRequest
    {
        static readonly HttpRequestOptionsKey<HTTPRequest> OptionKey = new HttpRequestOptionsKey<HTTPRequest>("BestHTTP.HTTPRequest");

        readonly Uri uri;
        readonly HTTPMethods methodType;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        CancellationTokenSource cancellation;
        int run;

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, true, false, null) { }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, true, false, callback) { }

        /// <summary>
        /// isKeepAlive is ignored in this stub; in BestHTTP it chooses between keeping the
        /// connection alive and closing it.
        /// </summary>
        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.methodType = methodType;
            Callback = callback;
            DisableCache = disableCache;
            Timeout = TimeSpan.FromSeconds(60);
            ConnectTimeout = TimeSpan.FromSeconds(20);
            StreamFragmentSize = 4 * 1024;
        }

        public byte[] RawData { get; set; }
        /// <summary>The time for the request once connected.</summary>
        public TimeSpan Timeout { get; set; }
        public TimeSpan ConnectTimeout { get; set; }
        /// <summary>
        /// DisableRetry, DisableCache and UseAlternateSSL are stored but never read in this stub,
        /// so it never retries, caches responses or switches TLS stacks, all of which BestHTTP
        /// does.
        /// </summary>
        public bool DisableRetry { get; set; }
        public bool DisableCache { get; set; }
        public bool UseAlternateSSL { get; set; }
        public bool UseStreaming { get; set; }
        public int StreamFragmentSize { get; set; }
        public OnStreamingDelegate OnStreaming { get; set; }
        public OnDownloadProgressDelegate OnProgress { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }

        public HTTPRequestStates State { get; private set; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        public void AddHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void Send()
        {
            HTTPManager.HookFrameLoop();
            State = HTTPRequestStates.Processing;
            Response = null;
            Exception = null;

            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(methodType.ToString().ToUpperInvariant()), uri);
            if (RawData != null)
                message.Content = new ByteArrayContent(RawData);
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            message.Options.Set(OptionKey, this);

            run = HTTPManager.Run;
            HttpClient client = HTTPManager.Client;
            CancellationTokenSource cts = cancellation = new CancellationTokenSource(Timeout);
            Task.Run(() => Process(client, message, cts));
        }

        public void Abort()
        {
            if (State != HTTPRequestStates.Processing)
                return;
            State = HTTPRequestStates.Aborted;
            cancellation.Cancel();
        }

        async Task Process(HttpClient client, HttpRequestMessage message, CancellationTokenSource cts)
        {
            HTTPResponse response = null;
            Exception error = null;
            try
            {
                using (HttpResponseMessage answer = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                using (Stream body = await answer.Content.ReadAsStreamAsync(cts.Token))
                {
                    response = new HTTPResponse { StatusCode = (int)answer.StatusCode };
                    if (UseStreaming)
                        await ReadFragments(body, response, (int)(answer.Content.Headers.ContentLength ?? -1), cts.Token);
                    else
                    {
                        MemoryStream data = new MemoryStream();
                        await body.CopyToAsync(data, cts.Token);
                        response.Data = data.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                response = null;
                error = ex;
            }
            Post(() => Finish(response, error, cts));
        }

        /// <summary>Hands the body on in fragments of StreamFragmentSize (the last may be shorter).</summary>
        async Task ReadFragments(Stream body, HTTPResponse response, int length, CancellationToken token)
        {
            Post(() => Response = response);
            byte[] fragment = new byte[StreamFragmentSize];
            int filled = 0;
            int downloaded = 0;
            int read;
            while ((read = await body.ReadAsync(fragment, filled, fragment.Length - filled, token)) > 0)
            {
                filled += read;
                downloaded += read;
                if (filled == fragment.Length)
                {
                    Deliver(fragment, filled, downloaded, length);
                    fragment = new byte[StreamFragmentSize];
                    filled = 0;
                }
            }
            if (filled > 0)
                Deliver(fragment, filled, downloaded, length);
            Post(() =>
            {
                response.IsStreamingFinished = true;
                if (State == HTTPRequestStates.Processing && OnProgress != null)
                    OnProgress(this, downloaded, length);
            });
        }

        void Deliver(byte[] fragment, int count, int downloaded, int length)
        {
            Post(() =>
            {
                if (State != HTTPRequestStates.Processing)
                    return;
                if (OnStreaming != null)
                    OnStreaming(this, fragment, 0, count);
                if (OnProgress != null)
                    OnProgress(this, downloaded, length);
            });
        }

        /// <summary>Queues work for the main thread; dropped when the app quit after the request was sent.</summary>
        void Post(Action action)
        {
            int sentIn = run;
            HTTPManager.RunOnMainThread(() => { if (sentIn == HTTPManager.Run) action(); });
        }

        void Finish(HTTPResponse response, Exception error, CancellationTokenSource cts)
        {
            if (State == HTTPRequestStates.Aborted)
                Response = null;
            else if (error == null)
            {
                State = HTTPRequestStates.Finished;
                Response = response;
            }
            else
            {
                Exception = error;
                Response = null;
                if (IsConnectTimeout(error))
                    State = HTTPRequestStates.ConnectionTimedOut;
                else if (cts.IsCancellationRequested)
                    State = HTTPRequestStates.TimedOut;
                else
                    State = HTTPRequestStates.Error;
            }
            if (Callback != null)
                Callback(this, Response);
        }

        static bool IsConnectTimeout(Exception error)
        {
            for (Exception ex = error; ex != null; ex = ex.InnerException)
            {
                if (ex is TimeoutException)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the connection within the request's ConnectTimeout (a TimeoutException when it
        /// passes); the request's Timeout starts again once connected.
        /// </summary>
        internal static async ValueTask<Stream> Connect(SocketsHttpConnectionContext context, CancellationToken token)
        {
            HTTPRequest request;
            context.InitialRequestMessage.Options.TryGetValue(OptionKey, out request);
            if (request != null)
                request.cancellation.CancelAfter(request.ConnectTimeout + request.Timeout);

            Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            try
            {
                using (CancellationTokenSource timer = CancellationTokenSource.CreateLinkedTokenSource(token))
                {
                    timer.CancelAfter(request != null ? request.ConnectTimeout : TimeSpan.FromSeconds(20));
                    try
                    {
                        await socket.ConnectAsync(context.DnsEndPoint, timer.Token);
                    }
                    catch (OperationCanceledException) when (!token.IsCancellationRequested)
                    {
                        throw new TimeoutException("Connection to " + context.DnsEndPoint + " timed out");
                    }
                }
            }
            catch
            {
                socket.Dispose();
                throw;
            }
            if (request != null)
                request.cancellation.CancelAfter(request.Timeout);
            return new NetworkStream(socket, true);
        }
    }
}
