// Stand-in for the game server (not rebuilt): answers API paths from api/<path>.json and serves files/.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>
    /// An HttpListener on 127.0.0.1. "/api/a/b?x=1" (any method) answers with api/a/b.json, read
    /// from disk at each request; "/files/x" with files/x; anything else, or a missing file, is 404.
    /// </summary>
    public class GameServerStandIn
    {
        HttpListener listener;

        /// <summary>The folder holding api/ and files/ (default: the repo's stubs/GameServer).</summary>
        public string Folder { get; set; }

        public int Port { get; private set; }

        /// <summary>"http://127.0.0.1:port", without a trailing slash (as Constant.GAME_SERVER_HOST).</summary>
        public string Url { get { return "http://127.0.0.1:" + Port; } }

        /// <summary>Starts listening on port, or on a free one when port is 0.</summary>
        public void Start(int port = 0)
        {
            if (Folder == null)
                Folder = FindFolder();
            if (port == 0)
                port = FreePort();
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Port = port;
            HttpListener current = listener;
            Task.Run(() => Serve(current));
        }

        public void Stop()
        {
            if (listener == null)
                return;
            listener.Close();
            listener = null;
        }

        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        static string FindFolder()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string folder = Path.Combine(dir.FullName, "stubs", "GameServer");
                if (Directory.Exists(Path.Combine(folder, "api")))
                    return folder;
            }
            throw new DirectoryNotFoundException("stubs/GameServer/api not found above " + AppContext.BaseDirectory);
        }

        async Task Serve(HttpListener listener)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            string file = null;
            string type = "application/octet-stream";
            if (path.StartsWith("/api/"))
            {
                file = Path.Combine(Folder, "api", path.Substring("/api/".Length) + ".json");
                type = "application/json;charset=utf-8";
            }
            else if (path.StartsWith("/files/"))
                file = Path.Combine(Folder, "files", path.Substring("/files/".Length));

            using (HttpListenerResponse response = context.Response)
            {
                if (file == null || !File.Exists(file))
                {
                    response.StatusCode = 404;
                    return;
                }
                byte[] body = File.ReadAllBytes(file);
                response.ContentType = type;
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
        }
    }
}
