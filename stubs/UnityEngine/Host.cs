// Stand-in for UnityEngine (engine of the game): the host's side of the player, written for this
// project (not Unity API). The host (player/, tests) drives the engine through PlayerLoop:
//
//   float  Step                        game time per frame (default 1/30 s)
//   void   Frame()                     one frame, in this order: advance Time (frameCount, deltaTime =
//                                      Step * timeScale); Input edges from the host's mouse/keys; wait
//                                      for WWW requests in flight (WaitForRequests); Start for new
//                                      components; 2D trigger messages (physics, as in Unity, before
//                                      Update); Update; Invoke timers due; coroutines due;
//                                      LateUpdate; OnGUI (GUI.cs); end-of-frame and
//                                      due delayed Destroys; a pending LoadLevel.
//   void   RunFor(float seconds)       Frame() until that much game time (Step units) has passed
//   void   LoadLevelNow(string name)   LoadLevel at once (no frame): destroy non-kept roots, SceneBuilder(name)
//   Action<string> SceneBuilder        called by LoadLevel after the old scene is destroyed; creates
//                                      the named scene's root objects
//   void   Reset()                     destroy everything (kept objects too), clear caches, Time, Input,
//                                      pending requests of the scene, flags (tests in one process)
//   void   SetMouse(Vector3 screenPos, bool held)   pointer state used from the next Frame on
//                                      (down/up edges are computed per frame: hold for one frame at least)
//   void   PressKey(KeyCode key)       the key is down during the next Frame only
//   Vector3 WorldToScreen(Vector3 world)            through Camera.main (the fixed screen otherwise)
//   Vector3 ScreenOf(GameObject go)    screen point of an object's world position
//   void   Broadcast(string message, object arg = null)   call a message (e.g. OnApplicationPause) on
//                                      every MonoBehaviour of every active object
//   IEnumerable<GameObject> AllRootObjects()        live scene root objects, in creation order
//   int ScreenWidth/ScreenHeight (1280x720), string ResourcesRoot (default: <repo>/Resources, the
//   first ancestor folder of the program or working folder holding Resources/ and src/),
//   string DataPath / PersistentDataPath (Application.dataPath / persistentDataPath; default
//   PlayerData/Data and PlayerData/Persistent under the working folder), SystemLanguage (English),
//   string Version, bool LogEnabled (Debug.Log output), bool QuitRequested (Application.Quit),
//   List<string> OpenedUrls (Application.OpenURL), List<Exception> Exceptions (caught from game code:
//   each is also printed to stderr as "Exception: ..." and the loop goes on), bool WaitForRequests
//   (default true: a frame waits for the HTTP requests in flight, so a request takes one frame of
//   game time whatever the wall-clock latency), int HttpTimeoutMs (30000).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public static float Step = 1f / 30f;
        public static int ScreenWidth = 1280, ScreenHeight = 720;
        public static Action<string> SceneBuilder;
        public static string ResourcesRoot = FindResourcesRoot();
        public static string DataPath = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "PlayerData"), "Data");
        public static string PersistentDataPath = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "PlayerData"), "Persistent");
        public static SystemLanguage SystemLanguage = SystemLanguage.English;
        public static string Version = "1.0";
        public static bool LogEnabled = true;
        public static bool QuitRequested;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool WaitForRequests = true;
        public static int HttpTimeoutMs = 30000;

        public static void Frame()
        {
            Time.Advance(Step);
            Input.BeginFrame();
            if (WaitForRequests) WWW.WaitAll(HttpTimeoutMs);
            Engine.RunStarts();
            Physics2D.RunTriggers();
            Engine.RunMessage("Update");
            Engine.RunInvokes();
            Engine.RunCoroutines();
            Engine.RunMessage("LateUpdate");
            GUIHost.RunOnGUI();
            Engine.RunDestroys();
            RunLoad();
        }

        public static void RunFor(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Step - 1e-4);
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void LoadLevelNow(string name)
        {
            Application.LoadLevel(name);
            RunLoad();
        }

        static void RunLoad()
        {
            try { Application.RunPendingLoad(); }
            catch (Exception e) { Engine.LogException(e); }
        }

        public static void Reset()
        {
            Engine.Clear();
            Resources.ClearCache();
            Time.Reset();
            Input.Reset();
            Physics2D.Reset();
            GUIHost.Reset();
            Application.s_PendingLevel = null;
            Application.s_LoadedLevel = "";
            QuitRequested = false;
            OpenedUrls.Clear();
            Exceptions.Clear();
        }

        public static void SetMouse(Vector3 screenPos, bool held)
        {
            Input.s_PendingMouse = screenPos;
            Input.s_PendingHeld = held;
        }

        public static void PressKey(KeyCode key) { Input.s_PendingKeys.Add(key); }

        public static Vector3 WorldToScreen(Vector3 world)
        {
            Camera cam = Camera.main;
            if (cam != null) return cam.WorldToScreenPoint(world);
            return new Vector3(world.x + ScreenWidth / 2f, world.y + ScreenHeight / 2f, world.z);
        }

        public static Vector3 ScreenOf(GameObject go) { return WorldToScreen(go.transform.position); }

        public static void Broadcast(string message, object arg = null)
        {
            foreach (MonoBehaviour mb in Engine.Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Engine.CallMessage(mb, message, arg);
        }

        public static IEnumerable<GameObject> AllRootObjects() { return Engine.RootObjects(); }

        static string FindResourcesRoot()
        {
            foreach (string start in new[] { AppDomain.CurrentDomain.BaseDirectory, Directory.GetCurrentDirectory() })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && Directory.Exists(Path.Combine(d.FullName, "src")))
                        return Path.Combine(d.FullName, "Resources");
            return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        }
    }
}
