// Stand-in of the game's server and CDN for running the game on this machine; not the real server.
// This file: the CDN part. It encodes cdn/data/<id>.json into the Base64 BSON the client reads,
// lists them in game.txt, serves cdn/notice.txt, and packs cdn/bundles/<AREA>/ into ZIP "bundles".
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public class Cdn
    {
        class Entry { public DateTime Time; public long Length; public JObject Json; public byte[] Bson; }

        readonly string m_Dir;
        readonly Dictionary<string, Entry> m_Cache = new Dictionary<string, Entry>();

        public Cdn(string dir) { m_Dir = dir; }

        public string Dir { get { return m_Dir; } }
        string DataDir { get { return Path.Combine(m_Dir, "data"); } }
        string BundleDir { get { return Path.Combine(m_Dir, "bundles"); } }

        public static JToken ParseJson(string text)
        {
            var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
            return JToken.ReadFrom(reader);
        }

        Entry Load(string id)
        {
            string file = Path.Combine(DataDir, id + ".json");
            if (id.IndexOfAny(new[] { '/', '\\' }) >= 0 || !File.Exists(file)) return null;
            var info = new FileInfo(file);
            lock (m_Cache)
            {
                Entry e;
                if (m_Cache.TryGetValue(id, out e) && e.Time == info.LastWriteTimeUtc && e.Length == info.Length) return e;
                var json = ParseJson(File.ReadAllText(file, Encoding.UTF8)) as JObject ?? new JObject();
                e = new Entry { Time = info.LastWriteTimeUtc, Length = info.Length, Json = json, Bson = ToBson(json) };
                m_Cache[id] = e;
                return e;
            }
        }

        // The readable table <id> (e.g. "MySource_area"); an empty object when it is missing.
        public JObject Table(string id)
        {
            var e = Load(id);
            return e == null ? new JObject() : e.Json;
        }

        public static byte[] ToBson(JObject doc)
        {
            var ms = new MemoryStream();
            using (var w = new BsonDataWriter(ms)) { Write(w, doc); }
            return ms.ToArray();
        }

        static void Write(BsonDataWriter w, JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object:
                    w.WriteStartObject();
                    foreach (var p in ((JObject)t).Properties()) { w.WritePropertyName(p.Name); Write(w, p.Value); }
                    w.WriteEndObject();
                    break;
                case JTokenType.Array:
                    w.WriteStartArray();
                    foreach (var c in (JArray)t) Write(w, c);
                    w.WriteEndArray();
                    break;
                case JTokenType.Integer:
                    long v = t.Value<long>();
                    if (v >= int.MinValue && v <= int.MaxValue) w.WriteValue((int)v); else w.WriteValue(v);
                    break;
                case JTokenType.Float: w.WriteValue(t.Value<double>()); break;
                case JTokenType.Boolean: w.WriteValue(t.Value<bool>()); break;
                case JTokenType.Null: w.WriteNull(); break;
                default: w.WriteValue(t.ToString()); break;
            }
        }

        public static string Sha1Hex(byte[] data)
        {
            using (var sha = SHA1.Create())
                return string.Concat(sha.ComputeHash(data).Select(b => b.ToString("x2")));
        }

        // Base64 BSON { "<id>": {id: "<id>.txt", hash: sha1(bson), source: "/<id>.txt"} } over cdn/data.
        public string GameIndex()
        {
            var index = new JObject();
            if (Directory.Exists(DataDir))
                foreach (var file in Directory.GetFiles(DataDir, "*.json").OrderBy(f => f, StringComparer.Ordinal))
                {
                    string id = Path.GetFileNameWithoutExtension(file);
                    var e = Load(id);
                    index[id] = new JObject { { "id", id + ".txt" }, { "hash", Sha1Hex(e.Bson) }, { "source", "/" + id + ".txt" } };
                }
            return Convert.ToBase64String(ToBson(index));
        }

        // Answers a GET path of the CDN, or null (404).
        public byte[] Get(string path, out string type)
        {
            type = "text/plain; charset=utf-8";
            var parts = path.Trim('/').Split('/');
            if (parts.Length == 2 && parts[0].StartsWith("staticfiles", StringComparison.Ordinal))
            {
                if (parts[1] == "game.txt") return Encoding.ASCII.GetBytes(GameIndex());
                if (!parts[1].EndsWith(".txt", StringComparison.Ordinal)) return null;
                var e = Load(parts[1].Substring(0, parts[1].Length - 4));
                return e == null ? null : Encoding.ASCII.GetBytes(Convert.ToBase64String(e.Bson));
            }
            if (parts.Length == 2 && parts[0] == "setting" && parts[1] == "notice.txt")
            {
                string file = Path.Combine(m_Dir, "notice.txt");
                return File.Exists(file) ? File.ReadAllBytes(file) : null;
            }
            if (parts.Length == 3 && parts[0] == "AssetBundles")
            {
                type = "application/zip";
                if (parts[2] == parts[1]) return Manifest();
                if (!parts[2].EndsWith(".unity3d", StringComparison.Ordinal)) return null;
                string dir = AreaFolder(parts[2].Substring(0, parts[2].Length - 8));
                return dir == null ? null : Zip(Files(dir).Select(f => new KeyValuePair<string, byte[]>(f.Key, File.ReadAllBytes(f.Value))));
            }
            return null;
        }

        string AreaFolder(string name)
        {
            if (!Directory.Exists(BundleDir)) return null;
            return Directory.GetDirectories(BundleDir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), name, StringComparison.OrdinalIgnoreCase));
        }

        // Relative path (with '/') -> full path, in ordinal order.
        static List<KeyValuePair<string, string>> Files(string dir)
        {
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Select(f => new KeyValuePair<string, string>(f.Substring(dir.Length + 1).Replace('\\', '/'), f))
                .OrderBy(f => f.Key, StringComparer.Ordinal).ToList();
        }

        public string BundleHash(string dir)
        {
            var ms = new MemoryStream();
            foreach (var f in Files(dir))
            {
                var name = Encoding.UTF8.GetBytes(f.Key + "\n");
                ms.Write(name, 0, name.Length);
                var data = File.ReadAllBytes(f.Value);
                ms.Write(data, 0, data.Length);
                ms.WriteByte(0);
            }
            return Sha1Hex(ms.ToArray());
        }

        byte[] Manifest()
        {
            var manifest = new JObject();
            if (Directory.Exists(BundleDir))
                foreach (var dir in Directory.GetDirectories(BundleDir).OrderBy(d => d, StringComparer.Ordinal))
                    manifest[Path.GetFileName(dir).ToLowerInvariant() + ".unity3d"] = new JObject { { "hash", BundleHash(dir) }, { "deps", new JArray() } };
            var entry = new KeyValuePair<string, byte[]>("AssetBundleManifest.json", Encoding.UTF8.GetBytes(manifest.ToString(Formatting.Indented)));
            return Zip(new[] { entry });
        }

        static byte[] Zip(IEnumerable<KeyValuePair<string, byte[]>> entries)
        {
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach (var e in entries)
                    using (var s = zip.CreateEntry(e.Key).Open()) s.Write(e.Value, 0, e.Value.Length);
            return ms.ToArray();
        }
    }
}
