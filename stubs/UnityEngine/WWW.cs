// Stand-in for UnityEngine (engine of the game): WWW (real HTTP on a background thread) and WWWForm,
// written for this project.
//
// Redirect: when the environment variable GAME_SERVER is set (e.g. "127.0.0.1:5080"; read at each
// request), a request for the host game-server.example or any *.game-server.example goes to
// http://<GAME_SERVER> with the same path and query.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        internal static readonly List<WWW> s_InFlight = new List<WWW>();
        readonly ManualResetEvent m_Finished = new ManualResetEvent(false);
        volatile bool m_Done;
        string m_Url, m_Error;
        byte[] m_Bytes = new byte[0];
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
        AssetBundle m_Bundle;

        static WWW()
        {
            ServicePointManager.DefaultConnectionLimit = Math.Max(ServicePointManager.DefaultConnectionLimit, 16);
            ServicePointManager.Expect100Continue = false;
        }

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            lock (s_InFlight) s_InFlight.Add(this);
            string target = Redirect(url);
            ThreadPool.QueueUserWorkItem(_ => Run(target, postData, headers));
        }

        /// <summary>
        /// Unity downloads an asset bundle once and keeps it in a local cache keyed by version or
        /// hash, checking the CRC when one is given; this stub ignores version, hash and crc,
        /// caches nothing and starts a plain new request on each call.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc) { return new WWW(url); }

        // UTF-8 percent-encoding, space as '+'.
        public static string EscapeURL(string s)
        {
            StringBuilder b = new StringBuilder();
            foreach (byte c in Encoding.UTF8.GetBytes(s ?? ""))
            {
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~') b.Append((char)c);
                else if (c == ' ') b.Append('+');
                else b.Append('%').Append(c.ToString("X2"));
            }
            return b.ToString();
        }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace('+', ' ')); }

        public string url { get { return m_Url; } }
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Unity reports a fraction between 0 and 1 while the transfer runs; here both progress
        /// values jump from 0 straight to 1 when the request finishes.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public float uploadProgress { get { return m_Done ? 1f : 0f; } }
        /// <summary>
        /// Unity counts bytes as they arrive; this stub reports 0 until the whole body has been
        /// read.
        /// </summary>
        public int bytesDownloaded { get { return m_Done ? m_Bytes.Length : 0; } }
        // null on success; "404 Not Found" for an HTTP error status; the transport's message otherwise.
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
        public Dictionary<string, string> responseHeaders { get { return m_ResponseHeaders; } }
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }
        public AssetBundle assetBundle
        {
            get
            {
                if (!m_Done || m_Error != null) return null;
                if (m_Bundle == null)
                {
                    try { m_Bundle = AssetBundle.FromZip(m_Bytes, Path.GetFileName(new Uri(m_Url).AbsolutePath)); }
                    catch (Exception e) { Debug.LogError("WWW.assetBundle: " + m_Url + " is not an archive: " + e.Message); }
                }
                return m_Bundle;
            }
        }

        /// <summary>
        /// Unity's Dispose aborts a running request and frees its data; this one does nothing, and
        /// the request still runs to its end.
        /// </summary>
        public void Dispose() { }

        internal static string Redirect(string url)
        {
            string server = Environment.GetEnvironmentVariable("GAME_SERVER");
            Uri u;
            if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out u)) return url;
            string host = u.Host.ToLowerInvariant();
            if (host != "game-server.example" && !host.EndsWith(".game-server.example")) return url;
            return "http://" + server.Trim().TrimEnd('/') + u.PathAndQuery;
        }

        void Run(string target, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(target);
                if (target != m_Url) req.Proxy = null;
                req.Timeout = req.ReadWriteTimeout = PlayerLoop.HttpTimeoutMs;
                req.Method = postData != null ? "POST" : "GET";
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = h.Value;
                        else if (string.Equals(h.Key, "User-Agent", StringComparison.OrdinalIgnoreCase)) req.UserAgent = h.Value;
                        else if (string.Equals(h.Key, "Accept", StringComparison.OrdinalIgnoreCase)) req.Accept = h.Value;
                        else req.Headers[h.Key] = h.Value;
                    }
                if (postData != null)
                {
                    req.ContentLength = postData.Length;
                    using (Stream s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
                }
                HttpWebResponse resp;
                try { resp = (HttpWebResponse)req.GetResponse(); }
                catch (WebException we)
                {
                    resp = we.Response as HttpWebResponse;
                    if (resp == null) throw;
                }
                using (resp)
                {
                    foreach (string k in resp.Headers.AllKeys) m_ResponseHeaders[k.ToUpperInvariant()] = resp.Headers[k];
                    MemoryStream ms = new MemoryStream();
                    using (Stream s = resp.GetResponseStream()) s.CopyTo(ms);
                    m_Bytes = ms.ToArray();
                    int code = (int)resp.StatusCode;
                    if (code >= 400)
                        m_Error = code + " " + (string.IsNullOrEmpty(resp.StatusDescription) ? resp.StatusCode.ToString() : resp.StatusDescription);
                }
            }
            catch (Exception e)
            {
                m_Error = e is WebException ? e.Message : e.GetType().Name + ": " + e.Message;
            }
            finally
            {
                m_Done = true;
                m_Finished.Set();
                lock (s_InFlight) s_InFlight.Remove(this);
            }
        }

        // Blocks until every request started so far has finished (or the time is up).
        internal static void WaitAll(int timeoutMs)
        {
            WWW[] pending;
            lock (s_InFlight) pending = s_InFlight.ToArray();
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            foreach (WWW w in pending)
            {
                int left = (int)Math.Max(0, (end - DateTime.UtcNow).TotalMilliseconds);
                w.m_Finished.WaitOne(left);
            }
        }
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        // application/x-www-form-urlencoded, UTF-8.
        public byte[] data
        {
            get
            {
                StringBuilder b = new StringBuilder();
                foreach (KeyValuePair<string, string> f in m_Fields)
                {
                    if (b.Length > 0) b.Append('&');
                    b.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
                }
                return Encoding.UTF8.GetBytes(b.ToString());
            }
        }
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}
