// Stand-in for UnityEngine (engine of the game): AssetBundle read from a ZIP archive (the CDN
// stand-in's bundle format), AssetBundleManifest from JSON, Hash128, Caching, written for this project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    // Entries match by file name without extension, case-insensitively; .prefab entries are views
    // (ViewLoader), the other extensions follow the Resources rules (Assets.Make).
    public class AssetBundle : Object
    {
        readonly List<string> m_Names = new List<string>();
        readonly Dictionary<string, byte[]> m_Data = new Dictionary<string, byte[]>();
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        /// <summary>
        /// A bundle is read here as a ZIP archive of loose files, one asset per entry, rather than
        /// in Unity's own bundle format, so LoadFromMemory and LoadFromFile accept only such
        /// archives.
        /// </summary>
        internal static AssetBundle FromZip(byte[] data, string name)
        {
            AssetBundle b = new AssetBundle { m_Name = name ?? "" };
            using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    if (e.FullName.EndsWith("/")) continue;
                    MemoryStream ms = new MemoryStream();
                    using (Stream s = e.Open()) s.CopyTo(ms);
                    string key = Path.GetFileNameWithoutExtension(e.Name).ToLowerInvariant();
                    if (b.m_Data.ContainsKey(key)) continue;
                    b.m_Names.Add(e.FullName);
                    b.m_Data[key] = ms.ToArray();
                }
            return b;
        }

        public static AssetBundle LoadFromMemory(byte[] binary) { return FromZip(binary, ""); }
        public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? FromZip(File.ReadAllBytes(path), Path.GetFileName(path)) : null; }

        string EntryFor(string name)
        {
            string key = Path.GetFileNameWithoutExtension(name ?? "").ToLowerInvariant();
            foreach (string n in m_Names) if (Path.GetFileNameWithoutExtension(n).ToLowerInvariant() == key) return n;
            return null;
        }

        public bool Contains(string name) { return EntryFor(name) != null; }
        public string[] GetAllAssetNames() { return m_Names.ConvertAll(n => n.ToLowerInvariant()).ToArray(); }
        public Object mainAsset { get { return null; } }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name, Type type)
        {
            if (m_Destroyed) return null;
            string entry = EntryFor(name);
            if (entry == null) return null;
            if (type == null) type = typeof(Object);
            string stem = Path.GetFileNameWithoutExtension(entry);
            string cacheKey = stem.ToLowerInvariant() + "|" + type.FullName;
            Object o;
            if (m_Loaded.TryGetValue(cacheKey, out o) && IsAlive(o)) return o;
            byte[] bytes = m_Data[stem.ToLowerInvariant()];
            if (type == typeof(AssetBundleManifest)) o = AssetBundleManifest.FromJson(Encoding.UTF8.GetString(bytes));
            else o = Assets.Make(stem, Path.GetExtension(entry), () => bytes, type, m_Name + "/" + entry);
            if (o != null && !type.IsInstanceOfType(o)) o = null;
            if (o != null) m_Loaded[cacheKey] = o;
            return o;
        }

        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
        public T[] LoadAllAssets<T>() where T : Object { return Array.ConvertAll(LoadAllAssets(typeof(T)), o => (T)o); }
        public Object[] LoadAllAssets(Type type)
        {
            List<Object> list = new List<Object>();
            foreach (string n in m_Names)
            {
                Object o = LoadAsset(n, type);
                if (o != null) list.Add(o);
            }
            return list.ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in m_Loaded.Values) if (IsAlive(o)) Engine.DestroyNow(o);
            m_Loaded.Clear();
            m_Destroyed = true;
        }
    }

    // From the manifest bundle's AssetBundleManifest.json: {"<bundle>": {"hash": "<hex>", "deps": ["..."]}}.
    public sealed class AssetBundleManifest : Object
    {
        readonly Dictionary<string, Hash128> m_Hash = new Dictionary<string, Hash128>();
        readonly Dictionary<string, string[]> m_Deps = new Dictionary<string, string[]>();
        readonly List<string> m_Bundles = new List<string>();

        /// <summary>
        /// The manifest is built here from a JSON entry, whereas in Unity it is a serialized asset
        /// stored in the manifest bundle.
        /// </summary>
        internal static AssetBundleManifest FromJson(string json)
        {
            AssetBundleManifest m = new AssetBundleManifest { m_Name = "AssetBundleManifest" };
            Dictionary<string, object> root = MiniJson.Parse(json) as Dictionary<string, object>;
            if (root == null) return m;
            foreach (KeyValuePair<string, object> kv in root)
            {
                Dictionary<string, object> info = kv.Value as Dictionary<string, object> ?? new Dictionary<string, object>();
                object h, d;
                m.m_Bundles.Add(kv.Key);
                m.m_Hash[kv.Key] = info.TryGetValue("hash", out h) && h is string ? Hash128.Parse((string)h) : new Hash128();
                List<string> deps = new List<string>();
                if (info.TryGetValue("deps", out d) && d is List<object>) foreach (object x in (List<object>)d) deps.Add(x as string);
                m.m_Deps[kv.Key] = deps.ToArray();
            }
            return m;
        }

        public string[] GetAllAssetBundles() { return m_Bundles.ToArray(); }
        /// <summary>
        /// This always gives an empty array here, while Unity lists the bundles that have a
        /// variant.
        /// </summary>
        public string[] GetAllAssetBundlesWithVariant() { return new string[0]; }
        public Hash128 GetAssetBundleHash(string assetBundleName) { Hash128 h; m_Hash.TryGetValue(assetBundleName, out h); return h; }
        /// <summary>
        /// This gives every dependency, including dependencies of dependencies, unlike Unity, which
        /// lists only the direct ones.
        /// </summary>
        public string[] GetDirectDependencies(string assetBundleName) { return GetAllDependencies(assetBundleName); }
        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> all = new List<string>();
            Queue<string> todo = new Queue<string>();
            todo.Enqueue(assetBundleName);
            while (todo.Count > 0)
            {
                string[] deps;
                if (!m_Deps.TryGetValue(todo.Dequeue(), out deps)) continue;
                foreach (string d in deps) if (d != assetBundleName && !all.Contains(d)) { all.Add(d); todo.Enqueue(d); }
            }
            return all.ToArray();
        }
    }

    public struct Hash128 : IComparable
    {
        readonly uint m_U0, m_U1, m_U2, m_U3;
        public Hash128(uint u0, uint u1, uint u2, uint u3) { m_U0 = u0; m_U1 = u1; m_U2 = u2; m_U3 = u3; }
        public bool isValid { get { return (m_U0 | m_U1 | m_U2 | m_U3) != 0; } }

        // 32 hex digits, most significant first (shorter strings are zero-padded on the left).
        public static Hash128 Parse(string hashString)
        {
            string h = (hashString ?? "").Trim();
            if (h.Length > 32) h = h.Substring(0, 32);
            h = h.PadLeft(32, '0');
            uint[] u = new uint[4];
            for (int i = 0; i < 4; i++) uint.TryParse(h.Substring(i * 8, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out u[i]);
            return new Hash128(u[0], u[1], u[2], u[3]);
        }
        public override string ToString() { return m_U0.ToString("x8") + m_U1.ToString("x8") + m_U2.ToString("x8") + m_U3.ToString("x8"); }
        public override bool Equals(object obj) { return obj is Hash128 && this == (Hash128)obj; }
        public override int GetHashCode() { return (int)(m_U0 ^ m_U1 ^ m_U2 ^ m_U3); }
        public int CompareTo(object obj) { return string.CompareOrdinal(ToString(), obj is Hash128 ? obj.ToString() : ""); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.m_U0 == b.m_U0 && a.m_U1 == b.m_U1 && a.m_U2 == b.m_U2 && a.m_U3 == b.m_U3; }
        public static bool operator !=(Hash128 a, Hash128 b) { return !(a == b); }
    }

    // No download cache: every bundle is fetched again.
    public sealed class Caching
    {
        public static bool ready { get { return true; } }
        public static bool enabled { get; set; } = true;
        /// <summary>
        /// Both overloads always report no cached version here, whereas Unity looks the version up
        /// in its download cache.
        /// </summary>
        public static bool IsVersionCached(string url, Hash128 hash) { return false; }
        public static bool IsVersionCached(string url, int version) { return false; }
        /// <summary>
        /// This clears nothing and always returns true here, while Unity deletes the cached
        /// bundles.
        /// </summary>
        public static bool CleanCache() { return true; }
    }

    // Enough JSON for the manifest: objects, arrays, strings, numbers, true/false/null.
    internal static class MiniJson
    {
        internal static object Parse(string s) { int i = 0; return Value(s, ref i); }

        static void Ws(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        static object Value(string s, ref int i)
        {
            Ws(s, ref i);
            if (i >= s.Length) return null;
            char c = s[i];
            if (c == '{')
            {
                Dictionary<string, object> o = new Dictionary<string, object>();
                i++;
                for (Ws(s, ref i); i < s.Length && s[i] != '}'; Ws(s, ref i))
                {
                    if (s[i] == ',') { i++; continue; }
                    string k = (string)Value(s, ref i);
                    Ws(s, ref i);
                    i++; // ':'
                    o[k] = Value(s, ref i);
                }
                i++;
                return o;
            }
            if (c == '[')
            {
                List<object> a = new List<object>();
                i++;
                for (Ws(s, ref i); i < s.Length && s[i] != ']'; Ws(s, ref i))
                {
                    if (s[i] == ',') { i++; continue; }
                    a.Add(Value(s, ref i));
                }
                i++;
                return a;
            }
            if (c == '"')
            {
                StringBuilder b = new StringBuilder();
                for (i++; i < s.Length && s[i] != '"'; i++)
                {
                    if (s[i] != '\\') { b.Append(s[i]); continue; }
                    char e = s[++i];
                    if (e == 'u') { b.Append((char)System.Convert.ToInt32(s.Substring(i + 1, 4), 16)); i += 4; }
                    else b.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e == 'r' ? '\r' : e == 'b' ? '\b' : e == 'f' ? '\f' : e);
                }
                i++;
                return b.ToString();
            }
            int start = i;
            while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0) i++;
            string word = s.Substring(start, i - start);
            if (word == "true") return true;
            if (word == "false") return false;
            if (word == "null") return null;
            double d;
            return double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (object)d : word;
        }
    }
}
