// Stand-in for the game's server: the platform list, the activation check (always refused),
// region reports and the static files under res_url.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace GameServer
{
    public class Server
    {
        public string url;
        private string _data_file;
        private string _report_file;
        private HttpListener _listener;
        private JsonArray _platforms;
        private string _config;
        private byte[] _game_base;

        public Server(int port, string data_file, string report_file)
        {
            url = "http://127.0.0.1:" + port;
            _data_file = data_file;
            _report_file = report_file;
        }

        public void Start()
        {
            JsonNode data = JsonNode.Parse(File.ReadAllText(_data_file));
            _platforms = data["platforms"].AsArray();
            _config = (string)data["config"] ?? "";
            _game_base = Compress(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "GameBase.dll")));
            _listener = new HttpListener();
            _listener.Prefixes.Add(url + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        /// <summary>zlib inside, gzip outside: the launcher undoes gzip first.</summary>
        private static byte[] Compress(byte[] bytes)
        {
            MemoryStream inner = new MemoryStream();
            using (ZLibStream z = new ZLibStream(inner, CompressionLevel.Optimal)) z.Write(bytes);
            MemoryStream outer = new MemoryStream();
            using (GZipStream g = new GZipStream(outer, CompressionLevel.Optimal)) g.Write(inner.ToArray());
            return outer.ToArray();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(ctx); }
                catch (Exception e)
                {
                    try { Answer(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
                }
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string path = req.Url.AbsolutePath;
            string[] parts = path.Split('/');
            bool post = req.HttpMethod == "POST";
            if (path == "/servinfo.php")
            {
                JsonArray list = new JsonArray();
                foreach (JsonNode p in _platforms)
                {
                    JsonNode copy = p.DeepClone();
                    copy["res_url"] = url + "/res/";
                    list.Add(copy);
                }
                AnswerJson(ctx, list.ToJsonString());
            }
            else if (post && path == "/active_code.php")
            {
                if (req.QueryString["act"] == "active")
                {
                    string code = ReadForm(req)["code"];
                    AnswerJson(ctx, new JsonObject { ["ret_msg"] = "activation code refused: " + code }.ToJsonString());
                }
                else
                    AnswerJson(ctx, "{}");
            }
            else if (post && path == "/region_report.php")
            {
                var form = ReadForm(req);
                string line = "region_report: " + string.Join(", ", form.AllKeys.Select(k => k + "=" + form[k]));
                Console.WriteLine(line);
                lock (this) File.AppendAllText(_report_file, line + Environment.NewLine);
                AnswerJson(ctx, "{\"ret\":0}");
            }
            else if (parts.Length == 5 && path.StartsWith("/res/share_assetbundles/") && parts[4] == "version.ini")
                Answer(ctx, 200, "text/plain", Encoding.UTF8.GetBytes(_config));
            else if (parts.Length == 7 && path.StartsWith("/res/share_assetbundles/")
                && path.EndsWith("/share_data/plugins/GameBase.dll.gz"))
                Answer(ctx, 200, "application/octet-stream", _game_base);
            else
                Answer(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
        }

        private static System.Collections.Specialized.NameValueCollection ReadForm(HttpListenerRequest req)
        {
            using StreamReader reader = new StreamReader(req.InputStream, Encoding.UTF8);
            return HttpUtility.ParseQueryString(reader.ReadToEnd());
        }

        private static void AnswerJson(HttpListenerContext ctx, string json)
        {
            Answer(ctx, 200, "application/json", Encoding.UTF8.GetBytes(json));
        }

        private static void Answer(HttpListenerContext ctx, int status, string type, byte[] body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body);
            ctx.Response.Close();
        }
    }
}
