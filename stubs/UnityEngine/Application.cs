// Stand-in for UnityEngine (engine of the game): Application (scene loading, paths, platform),
// Debug, Android bridge as no-ops, written for this project.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public sealed class Application
    {
        internal static string s_PendingLevel;
        internal static bool s_PendingAdditive;
        internal static string s_LoadedLevel = "";

        // The scene switch happens at the end of the current frame (PlayerLoop.Frame).
        public static void LoadLevel(string name) { s_PendingLevel = name; s_PendingAdditive = false; }
        public static void LoadLevelAdditive(string name) { s_PendingLevel = name; s_PendingAdditive = true; }
        public static AsyncOperation LoadLevelAsync(string name) { LoadLevel(name); return new AsyncOperation(); }
        public static string loadedLevelName { get { return s_LoadedLevel; } }
        public static bool isLoadingLevel { get { return s_PendingLevel != null; } }

        internal static void RunPendingLoad()
        {
            for (int guard = 0; s_PendingLevel != null && guard < 10; guard++)
            {
                string name = s_PendingLevel;
                bool additive = s_PendingAdditive;
                s_PendingLevel = null;
                if (!additive)
                {
                    foreach (GameObject root in Engine.RootObjects())
                        if (!root.m_KeepOnLoad) Engine.DestroyNow(root);
                    s_LoadedLevel = name;
                    Time.s_LevelStart = Time.s_Time;
                }
                if (PlayerLoop.SceneBuilder != null) PlayerLoop.SceneBuilder(name);
                else Debug.LogWarning("LoadLevel(" + name + "): the host has no SceneBuilder.");
            }
        }

        public static RuntimePlatform platform
        {
            // Gives only WindowsPlayer or LinuxPlayer, chosen by the path separator; Unity reports
            // the real platform, including editors and mobile devices.
            get { return Path.DirectorySeparatorChar == '\\' ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer; }
        }
        /// <summary>
        /// Fixed to false here; Unity gives true when running in the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        public static string version { get { return PlayerLoop.Version; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get { return PlayerLoop.SystemLanguage; } }
        /// <summary>
        /// Always the local network in this stub; Unity reports the device's actual connection,
        /// NotReachable included.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        // Folders under the working folder by default (created on demand, with dataPath's
        // Resources/ subfolder, which the game writes its local files into).
        public static string dataPath { get { return Folder(PlayerLoop.DataPath, true); } }
        public static string persistentDataPath { get { return Folder(PlayerLoop.PersistentDataPath, false); } }
        public static string temporaryCachePath { get { return Folder(Path.Combine(PlayerLoop.PersistentDataPath, "Cache"), false); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        static string Folder(string path, bool withResources)
        {
            string full = Path.GetFullPath(path).Replace('\\', '/');
            Directory.CreateDirectory(withResources ? Path.Combine(full, "Resources") : full);
            return full;
        }

        /// <summary>
        /// Only prints the address and records it in PlayerLoop.OpenedUrls; Unity hands the address
        /// to the system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("[OpenURL] " + url);
            PlayerLoop.OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            Console.WriteLine("[Quit]");
            // Only sets a flag for the host; Unity closes the player.
            PlayerLoop.QuitRequested = true;
        }
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public sealed class Debug
    {
        /// <summary>
        /// Always true here; Unity gives false in release builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        static void Write(string prefix, object message)
        {
            if (PlayerLoop.LogEnabled) Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }
        public static void Log(object message) { Write("[Log] ", message); }
        public static void Log(object message, Object context) { Write("[Log] ", message); }
        public static void LogFormat(string format, params object[] args) { Write("[Log] ", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("[Warning] ", message); }
        public static void LogWarning(object message, Object context) { Write("[Warning] ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("[Warning] ", string.Format(format, args)); }
        public static void LogError(object message) { Write("[Error] ", message); }
        public static void LogError(object message, Object context) { Write("[Error] ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("[Error] ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Engine.LogException(exception); }
    }

    public class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
        public static int DetachCurrentThread() { return 0; }
    }

    // The Android bridge off Android: every call does nothing and returns the default value.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public void CallStatic(string methodName, params object[] args) { }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public FieldType Get<FieldType>(string fieldName) { return default(FieldType); }
        public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }
        public void Set<FieldType>(string fieldName, FieldType val) { }
        public void SetStatic<FieldType>(string fieldName, FieldType val) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
