// Stand-in for the game's server: logins, real-name checks and the ad, event and record reports, as JSON over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Every request is a POST of a JSON object; every answer is a JSON object computed from it:
    /// /login {imei, channel, clientversion, ip, username, userid} registers a user under a fresh id and name when no
    /// username is sent, logs a known name in under its id, and takes an unknown name with a free id as an account made
    /// before this server started; it answers {player: {...}, ifsmrz}.
    /// /identity {userid, channel, name, idnum} answers {errorcode: 0, msg} when the name is not empty and the id number
    /// has 18 characters, else {errorcode: 1001 or 1002, msg}.
    /// /adreward {adPos, ...}, /event {eventid, ...}, /record {uid, ...} are recorded (AdRewards, Events, Records) and
    /// answered {errorcode: 0}; {errorcode: 1003, msg} when the named field is missing.
    /// A body that is not a JSON object gets status 400; an unknown path 404.
    /// </summary>
    public sealed class Server : IDisposable
    {
        private static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private readonly object _lock = new object();
        private readonly Dictionary<string, JsonObject> _users = new Dictionary<string, JsonObject>();
        private readonly List<string> _adRewards = new List<string>();
        private readonly List<string> _events = new List<string>();
        private readonly List<string> _records = new List<string>();
        private HttpListener _listener;
        private Thread _thread;
        private int _nextId = 10001;

        /// <summary>Whether a login must pass real-name checking (the login answer's ifsmrz).</summary>
        public bool RequireRealName { get; set; }

        /// <summary>The bodies of the ad reward reports received, in order.</summary>
        public IReadOnlyList<string> AdRewards
        {
            get { lock (_lock) return _adRewards.ToArray(); }
        }

        /// <summary>The bodies of the player event reports received, in order.</summary>
        public IReadOnlyList<string> Events
        {
            get { lock (_lock) return _events.ToArray(); }
        }

        /// <summary>The bodies of the player record logs received, in order.</summary>
        public IReadOnlyList<string> Records
        {
            get { lock (_lock) return _records.ToArray(); }
        }

        /// <summary>Listens on a free port of 127.0.0.1 and answers on its own thread; returns its URL, http://127.0.0.1:port.</summary>
        public string Start()
        {
            string url = null;
            for (int attempt = 0; _listener == null; attempt++)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var listener = new HttpListener();
                listener.Prefixes.Add(url + "/");
                try
                {
                    listener.Start();
                    _listener = listener;
                }
                catch (HttpListenerException) when (attempt < 5)
                {
                    listener.Close();
                }
            }
            _thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
            return url;
        }

        public void Stop()
        {
            _listener?.Close();
            _thread?.Join();
            _listener = null;
            _thread = null;
        }

        public void Dispose() => Stop();

        private void Serve()
        {
            HttpListener listener = _listener;
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e) when (e is IOException || e is HttpListenerException)
                {
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            JsonObject request = null;
            try
            {
                request = JsonNode.Parse(body) as JsonObject;
            }
            catch (JsonException)
            {
            }
            int status = 200;
            JsonObject reply;
            if (request == null)
            {
                status = 400;
                reply = Code(400, "the body is not a JSON object");
            }
            else
            {
                lock (_lock)
                {
                    switch (context.Request.Url.AbsolutePath)
                    {
                        case "/login":
                            reply = Login(request);
                            break;
                        case "/identity":
                            reply = Text(request, "name").Trim() == "" ? Code(1001, "姓名不能为空")
                                : Text(request, "idnum").Trim().Length != 18 ? Code(1002, "身份证号须为18位")
                                : Code(0, "认证成功");
                            break;
                        case "/adreward":
                            reply = Report(request, "adPos", _adRewards, body);
                            break;
                        case "/event":
                            reply = Report(request, "eventid", _events, body);
                            break;
                        case "/record":
                            reply = Report(request, "uid", _records, body);
                            break;
                        default:
                            status = 404;
                            reply = Code(404, "no such path");
                            break;
                    }
                }
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString(Plain));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private JsonObject Login(JsonObject request)
        {
            string name = Text(request, "username");
            if (name == "" || !_users.TryGetValue(name, out JsonObject user))
            {
                int.TryParse(Text(request, "userid"), out int id);
                if (name == "" || id <= 0 || IdTaken(id))
                {
                    do
                    {
                        id = _nextId++;
                        name = "player" + id;
                    }
                    while (_users.ContainsKey(name) || IdTaken(id));
                }
                _nextId = Math.Max(_nextId, id + 1);
                user = new JsonObject { ["userid"] = id, ["username"] = name };
                foreach (string key in new[] { "imei", "channel", "clientversion", "ip" })
                {
                    user[key] = Text(request, key);
                }
                _users[name] = user;
            }
            return new JsonObject { ["player"] = user.DeepClone(), ["ifsmrz"] = RequireRealName };
        }

        private bool IdTaken(int id) => _users.Values.Any(u => (int)u["userid"] == id);

        /// <summary>Answers a report: an error when the required field is missing, else ok, keeping the body.</summary>
        private static JsonObject Report(JsonObject request, string required, List<string> keep, string body)
        {
            if (Text(request, required) == "")
            {
                return Code(1003, required + " is missing");
            }
            keep.Add(body);
            return Code(0, "ok");
        }

        private static string Text(JsonObject request, string key) => request[key]?.ToString() ?? "";

        private static JsonObject Code(int code, string msg) => new JsonObject { ["errorcode"] = code, ["msg"] = msg };
    }
}
