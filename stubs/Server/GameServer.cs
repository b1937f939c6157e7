// Stand-in of the game's server and CDN for running the game on this machine; not the real server.
// This file: the HTTP listener on 127.0.0.1, the client's transport (form field szData, Base64 or
// session key + Rijndael-256 CBC zero padding, the request hash), sessions, and the program's start.
// Start: mono Server.exe <port> [cdnDir] [stateFile]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public class ServerError : Exception
    {
        public readonly int Code;
        public ServerError(int code) : base("error " + code) { Code = code; }
    }

    public partial class GameServer
    {
        class Session { public string UserId; public string Key; }

        public const int KeyLength = 32;
        const string Iv = "00000000000000000000000000000000";

        // Path (as ModelManager.MakeUrl builds it) -> Cmds name.
        static readonly Dictionary<string, string> s_Paths = new Dictionary<string, string>
        {
            { "account/session", "ACCOUNT_SESSION" }, { "account/new_user", "ACCOUNT_NEW" }, { "user/", "USER_INFO" },
            { "item/", "ITEM_INFO" }, { "item/upgrade", "ITEM_UPGRADE" }, { "item/upgrade_free", "ITEM_UPGRADE_FREE" },
            { "stage/", "STAGE_INFO" }, { "stage/clear", "STAGE_CLEAR" }, { "stage/area", "AREA_INFO" },
            { "stage/buy", "AREA_BUY" }, { "user/daily", "DAILY" }, { "stage/start2", "INGAME_ITEM" },
            { "account/merge", "FACEBOOK" }, { "stage/score", "FRIEND_SCORE" }, { "shop/info", "SHOP_INFO" },
            { "shop/cancel", "SHOP_CANCLE" }, { "shop/buy/tester", "SHOP_TESTER" }, { "shop/buy/android", "SHOP_ANDROID" },
            { "shop/buy/ios", "SHOP_IOS" }, { "shop/buy/facebook", "SHOP_FACEBOOK" }, { "shop/buy/item", "SHOP_ITEM" },
            { "user/reward_code", "REWARD_CODE" }, { "user/power_ball", "POWERBALL_SPIN" }, { "user/watch_ads_10007", "WATCH_ADS" },
            { "user/street_cleaning", "STREET_CLEANING" }, { "user/facebook_apprequest", "FACEBOOK_SOCIAL" },
            { "user/daily_income", "DAILY_INCOME" }, { "user/quest", "QUEST" }, { "user/quest_trigger", "QUEST_TRIGGER" },
            { "user/quest_update", "QUEST_UPDATE" }, { "user/quest_reward", "QUEST_REWARD" }, { "user/puppy", "PUPPY" },
            { "user/post", "POST_MAIL" },
        };

        readonly object m_Lock = new object();
        readonly Dictionary<string, Session> m_Sessions = new Dictionary<string, Session>();
        readonly Random m_Random = new Random();
        HttpListener m_Listener;
        Thread m_Thread;
        ServerState m_State;
        ServerData m_Data;
        string m_StateFile;
        Cdn m_Cdn;

        public int Port { get; private set; }
        public string CdnDir { get { return m_Cdn.Dir; } }

        // port 0 picks a free loopback port; cdnDir null finds the repo's cdn/; stateFile null keeps
        // the state in memory only.
        public static GameServer Start(int port, string cdnDir, string stateFile)
        {
            var server = new GameServer();
            server.m_Cdn = new Cdn(Path.GetFullPath(cdnDir ?? FindCdn()));
            server.m_StateFile = stateFile == null ? null : Path.GetFullPath(stateFile);
            server.m_State = ServerState.Load(server.m_StateFile);
            server.m_Data = ServerData.Load();
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            server.Port = port;
            server.m_Listener = new HttpListener();
            server.m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.m_Listener.Start();
            server.m_Thread = new Thread(server.Loop) { IsBackground = true, Name = "GameServer" };
            server.m_Thread.Start();
            return server;
        }

        public void Stop()
        {
            try { m_Listener.Stop(); m_Listener.Close(); } catch (Exception) { }
        }

        // The player with that user id, guid or Facebook id (the live object), or null.
        public PlayerRecord GetPlayer(string idOrGuid)
        {
            lock (m_Lock)
            {
                PlayerRecord p;
                if (m_State.Players.TryGetValue(idOrGuid, out p)) return p;
                return m_State.ByGuid(idOrGuid) ?? m_State.ByFb(idOrGuid);
            }
        }

        static string FindCdn()
        {
            foreach (var start in new[] { AppDomain.CurrentDomain.BaseDirectory, Directory.GetCurrentDirectory() })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (Directory.Exists(Path.Combine(dir.FullName, "cdn"))) return Path.Combine(dir.FullName, "cdn");
            return Path.Combine(Directory.GetCurrentDirectory(), "cdn");
        }

        void Save() { m_State.Save(m_StateFile); }

        void Loop()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = m_Listener.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            int status = 200;
            string type = "text/plain; charset=utf-8";
            byte[] body;
            try
            {
                string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
                string cmd;
                if (ctx.Request.HttpMethod == "POST" && s_Paths.TryGetValue(path.TrimStart('/'), out cmd))
                {
                    string text = Command(cmd, ReadForm(ctx.Request), out status);
                    body = Encoding.UTF8.GetBytes(text);
                }
                else
                {
                    body = ctx.Request.HttpMethod == "GET" || ctx.Request.HttpMethod == "HEAD" ? m_Cdn.Get(path, out type) : null;
                    if (body == null) { status = 404; body = Encoding.UTF8.GetBytes("404 Not Found"); }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("server: " + e);
                status = 500;
                body = Encoding.UTF8.GetBytes("500 Internal Server Error");
            }
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        // The form field szData of a urlencoded or multipart body.
        static string ReadForm(HttpListenerRequest request)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            string ctype = request.ContentType ?? "";
            if (ctype.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                int b = ctype.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
                if (b < 0) return null;
                string boundary = "--" + ctype.Substring(b + 9).Trim('"');
                foreach (var part in body.Split(new[] { boundary }, StringSplitOptions.None))
                {
                    int head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    if (head < 0 || part.IndexOf("name=\"szData\"", 0, head, StringComparison.Ordinal) < 0) continue;
                    return part.Substring(head + 4).TrimEnd('\r', '\n', '-');
                }
                return null;
            }
            foreach (var pair in body.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && WebUtility.UrlDecode(pair.Substring(0, eq)) == "szData")
                    return WebUtility.UrlDecode(pair.Substring(eq + 1)).Replace(' ', '+');
            }
            return null;
        }

        // One command: decode, check, run, encode. Returns the response body.
        string Command(string cmd, string szData, out int status)
        {
            status = 200;
            if (szData == null) { status = 400; return "400 Bad Request"; }
            if (cmd == "ACCOUNT_SESSION")
            {
                JObject req;
                try { req = (JObject)Cdn.ParseJson(Encoding.UTF8.GetString(Convert.FromBase64String(szData))); }
                catch (Exception) { status = 400; return "400 Bad Request"; }
                JObject reply;
                lock (m_Lock) reply = Run(cmd, null, req);
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(reply.ToString(Formatting.None)));
            }
            Session session = null;
            if (szData.Length >= KeyLength)
                lock (m_Lock) m_Sessions.TryGetValue(szData.Substring(0, KeyLength), out session);
            if (session == null) { status = 401; return "401 Unauthorized"; }
            JObject request;
            try { request = (JObject)Cdn.ParseJson(Decrypt(szData.Substring(KeyLength), session.Key)); }
            catch (Exception) { status = 400; return "400 Bad Request"; }
            JObject answer;
            lock (m_Lock) answer = Run(cmd, session, request);
            return Encrypt(answer.ToString(Formatting.None), session.Key);
        }

        JObject Run(string cmd, Session session, JObject req)
        {
            try
            {
                if (!HashMatches(req)) throw new ServerError(1003);
                PlayerRecord p = null;
                if (session != null && !m_State.Players.TryGetValue(session.UserId, out p)) throw new ServerError(401);
                JObject output = Dispatch(cmd, session, p, req);
                Save();
                return new JObject { { "result", 0 }, { "output", output } };
            }
            catch (ServerError e)
            {
                return new JObject { { "result", e.Code }, { "output", new JObject() } };
            }
        }

        // hash = sha1 hex of the other values joined by "|", in the order sent (Request.JsonAsk).
        static bool HashMatches(JObject req)
        {
            var hash = req["hash"];
            if (hash == null) return false;
            var values = req.Properties().Where(pr => pr.Name != "hash").Select(pr => ValueText(pr.Value));
            return Cdn.Sha1Hex(Encoding.UTF8.GetBytes(string.Join("|", values))) == hash.ToString();
        }

        static string ValueText(JToken t)
        {
            return t.Type == JTokenType.String ? (string)t : t.ToString(Formatting.None);
        }

        static RijndaelManaged Cipher()
        {
            return new RijndaelManaged { Padding = PaddingMode.Zeros, Mode = CipherMode.CBC, KeySize = 256, BlockSize = 256 };
        }

        public static string Encrypt(string text, string key)
        {
            using (var rj = Cipher())
            using (var enc = rj.CreateEncryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(Iv)))
            {
                var data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(enc.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string Decrypt(string base64, string key)
        {
            using (var rj = Cipher())
            using (var dec = rj.CreateDecryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(Iv)))
            {
                var data = Convert.FromBase64String(base64);
                return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 0, data.Length)).Replace("\0", string.Empty);
            }
        }

        string NewSession(PlayerRecord p)
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            string key = Guid.NewGuid().ToString("N");
            var enc = new char[32];
            for (int i = 0; i < enc.Length; i++) enc[i] = chars[m_Random.Next(chars.Length)];
            m_Sessions[key] = new Session { UserId = p.Id, Key = new string(enc) };
            return key;
        }

        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: mono Server.exe <port> [cdnDir] [stateFile]");
                return 2;
            }
            var server = Start(port, args.Length > 1 ? args[1] : null, args.Length > 2 ? args[2] : "server-state.json");
            Console.WriteLine("server stand-in on http://127.0.0.1:" + server.Port + "/ cdn " + server.CdnDir);
            var done = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            done.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
