// Stand-in for UnityEngine (engine of the game): Resources.Load over a folder of plain files
// (PlayerLoop.ResourcesRoot), and the asset-from-file rules shared with AssetBundle, written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        // <path>.<ext> under the resources root; null when no file has that path.
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type want = systemTypeInstance ?? typeof(Object);
            string dir = Path.Combine(PlayerLoop.ResourcesRoot, Path.GetDirectoryName(path) ?? "");
            string stem = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            List<string> files = new List<string>();
            foreach (string f in Directory.GetFiles(dir))
                if (string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase)) files.Add(f);
            files.Sort((a, b) => (Path.GetFileNameWithoutExtension(b) == stem).CompareTo(Path.GetFileNameWithoutExtension(a) == stem));
            foreach (string file in files)
            {
                string key = file.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase) ? file : file + "|" + want.FullName;
                Object cached;
                if (s_Cache.TryGetValue(key, out cached) && Object.IsAlive(cached) && want.IsInstanceOfType(cached)) return cached;
                string f2 = file;
                Object asset = Assets.Make(stem, Path.GetExtension(file), () => File.ReadAllBytes(f2), want, file);
                if (asset == null) continue;
                s_Cache[key] = asset;
                return asset;
            }
            return null;
        }

        /// <summary>
        /// UnloadAsset does nothing, and the asset stays in the cache, unlike Unity, which frees
        /// it. UnloadUnusedAssets likewise frees nothing and returns a new AsyncOperation.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
        internal static void ClearCache() { s_Cache.Clear(); }
    }

    // Asset from a file name and its bytes: .prefab -> view (template GameObject, see ViewLoader),
    // text extensions -> TextAsset, fonts -> Font, .sprite -> Sprite, .mat -> Material, audio ->
    // AudioClip, anything else -> Texture2D. A requested type wins over the extension (except for
    // views): Font/Texture/Texture2D/Sprite/Material/AudioClip/TextAsset placeholders carry the name only.
    internal static class Assets
    {
        static readonly string[] TextExt = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };
        static readonly string[] FontExt = { ".ttf", ".otf", ".font", ".fontsettings" };
        static readonly string[] AudioExt = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };

        internal static Object Make(string name, string ext, Func<byte[]> bytes, Type want, string origin)
        {
            ext = (ext ?? "").ToLowerInvariant();
            if (want == null) want = typeof(Object);
            if (ext == ".prefab")
            {
                if (!want.IsAssignableFrom(typeof(GameObject))) return null;
                return ViewLoader.Load(Encoding.UTF8.GetString(bytes()), name, origin);
            }
            if (want == typeof(Object))
            {
                if (Array.IndexOf(TextExt, ext) >= 0) want = typeof(TextAsset);
                else if (Array.IndexOf(FontExt, ext) >= 0) want = typeof(Font);
                else if (ext == ".sprite") want = typeof(Sprite);
                else if (ext == ".mat") want = typeof(Material);
                else if (Array.IndexOf(AudioExt, ext) >= 0) want = typeof(AudioClip);
                else want = typeof(Texture2D);
            }
            if (want == typeof(TextAsset)) return new TextAsset(name, bytes());
            if (want == typeof(Texture2D) || want == typeof(Texture))
            {
                Texture2D t = new Texture2D(name);
                t.LoadImage(bytes());
                return t;
            }
            return Placeholder(want, name);
        }

        internal static Object Placeholder(Type type, string name)
        {
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(name);
            if (type == typeof(Sprite)) return new Sprite(name);
            if (type == typeof(Font)) return new Font(name);
            if (type == typeof(TextAsset)) return new TextAsset(name, new byte[0]);
            if (type == typeof(Material)) return new Material(Shader.Find("Standard")) { name = name };
            if (type == typeof(Shader)) return Shader.Find(name);
            if (type == typeof(AudioClip)) return AudioClip.Create(name, 0, 1, 44100, false);
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
            Object o = (Object)Activator.CreateInstance(type);
            o.name = name;
            return o;
        }
    }
}
