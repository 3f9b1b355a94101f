// Plain stand-in for the game's content and ad server (not that server): it serves on 127.0.0.1 and answers each request
// the game sends (ac=<name>, and ctl=Init&func=getPrivacy) with the JSON file of that name kept in data/, any /pic/ path
// with the blank placeholder picture data/pic.png, and /page/<name> and /apk/<name> with that file in data/page/ and
// data/apk/, each with its length. A request it has no file for gets 404.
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
            string path = request.Url.AbsolutePath;
            string served = path.StartsWith("/pic/") ? Path.Combine(_dataDir, "pic.png")
                : path.StartsWith("/page/") || path.StartsWith("/apk/") ? Path.Combine(_dataDir, path.Split('/')[1], Path.GetFileName(path)) : null;
            byte[] body = null;
            if (served != null && File.Exists(served))
            {
                body = File.ReadAllBytes(served);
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
            if (body != null)
            {
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
