// Stand-in for the library's web server (see ../../README.md): it answers the calls of the
// contract in DESIGN.md from the files of a data folder. users.json lists the users, each with
// its sign-in fields and its borrowed items; every other path is served as the file of that name.
// An address field of an item that starts with '/' is given back under this server's own base.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace LibraryServer
{
    public class LibraryServer
    {
        static readonly string[] ADDRESS_FIELDS = { "download", "img_url", "item_url", "media_link" };

        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: LibraryServer.exe <data folder> <prefix, e.g. http://127.0.0.1:8080/>");
                Environment.Exit(2);
            }
            Start(args[0], args[1]);
            Console.WriteLine("LibraryServer: " + args[1] + " serves " + Path.GetFullPath(args[0]));
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(string dataFolder, string prefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Thread thread = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    try { Answer(context, dataFolder, prefix.TrimEnd('/')); }
                    catch (Exception ex) { Console.Error.WriteLine(ex); }
                    finally { context.Response.Close(); }
                }
            }) { IsBackground = true };
            thread.Start();
            return listener;
        }

        static void Answer(HttpListenerContext context, string dataFolder, string baseUrl)
        {
            HttpListenerRequest rq = context.Request;
            string path = rq.Url.AbsolutePath;
            Console.WriteLine(rq.HttpMethod + " " + rq.Url.PathAndQuery);
            if (path == "/evnebex_api/login_lib.php")
            {
                JObject user = findUser(dataFolder, u =>
                    ((string)u["pass"] ?? "") == rq.QueryString["pass"] &&
                    (rq.QueryString["email"] != null ? (string)u["user_email"] == rq.QueryString["email"] : (string)u["user"] == rq.QueryString["user"]));
                JArray result = new JArray();
                if (user != null)
                {
                    result.Add(new JObject(new JProperty("user_id", user["user_id"]), new JProperty("user_email", user["user_email"]),
                        new JProperty("user_name", user["user_name"]), new JProperty("user_lastname", user["user_lastname"])));
                }
                sendJson(context, result, user != null);
            }
            else if (path == "/evnebex_api/get_item.php")
            {
                JObject user = findUser(dataFolder, u => (string)u["user_id"] == rq.QueryString["user_id"]);
                JArray items = user == null ? new JArray() : (JArray)(user["items"] ?? new JArray());
                foreach (JToken t in items.SelectTokens("..*").ToList())
                {
                    JProperty p = t.Parent as JProperty;
                    if (p != null && ADDRESS_FIELDS.Contains(p.Name) && t.Type == JTokenType.String && ((string)t).StartsWith("/"))
                    {
                        p.Value = baseUrl + (string)t;
                    }
                }
                sendJson(context, items, user != null);
            }
            else if (path == "/library/register")
            {
                send(context, 200, "text/html", Encoding.UTF8.GetBytes("<html><body><h1>Library register</h1></body></html>"));
            }
            else
            {
                string file = Path.GetFullPath(Path.Combine(dataFolder, Uri.UnescapeDataString(path).TrimStart('/')));
                if (file.StartsWith(Path.GetFullPath(dataFolder)) && File.Exists(file))
                {
                    send(context, 200, "application/octet-stream", File.ReadAllBytes(file));
                }
                else
                {
                    send(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                }
            }
        }

        static JObject findUser(string dataFolder, Func<JObject, bool> match)
        {
            JArray users = JArray.Parse(File.ReadAllText(Path.Combine(dataFolder, "users.json")));
            return users.OfType<JObject>().FirstOrDefault(match);
        }

        static void sendJson(HttpListenerContext context, JArray result, bool status)
        {
            JObject reply = new JObject(new JProperty("status", status ? "true" : "false"), new JProperty("result", result));
            send(context, 200, "application/json", Encoding.UTF8.GetBytes(reply.ToString()));
        }

        static void send(HttpListenerContext context, int status, string type, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
