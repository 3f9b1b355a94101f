// Plain stand-in for the game's content and ad server (not that server): it serves on 127.0.0.1 and answers each request
// the game sends (ac=<name>, and ctl=Init&func=getPrivacy) with the JSON file of that name kept in data/, and any /pic/
// path with a blank picture. A request it has no file for gets 404.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace ContentServer
{
    public sealed class Server : IDisposable
    {
        public const int DefaultPort = 18080;

        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");

        readonly HttpListener _listener = new HttpListener();
        readonly string _dataDir = Path.Combine(AppContext.BaseDirectory, "ContentServer", "data");

        public int Requests { get; private set; }

        Server(int port)
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        public static Server Start(int port = DefaultPort)
        {
            return new Server(port);
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Requests++;
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            string name = request.QueryString["ac"] ?? request.QueryString["func"];
            string file = name == null ? null : Path.Combine(_dataDir, Path.GetFileName(name) + ".json");
            byte[] body = null;
            if (request.Url.AbsolutePath.StartsWith("/pic/"))
            {
                body = BlankPng;
                context.Response.ContentType = "image/png";
            }
            else if (file != null && File.Exists(file))
            {
                body = Encoding.UTF8.GetBytes(File.ReadAllText(file).Replace("{host}", "http://" + request.Url.Authority));
                context.Response.ContentType = "application/json";
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            if (body != null) context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
