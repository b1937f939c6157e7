// Stand-in for UnityEngine (engine of the game): Time, Input, KeyCode and Screen; their values are
// advanced and set by the host through PlayerLoop (Host.cs), written for this project.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Time
    {
        internal static double s_Time, s_Unscaled;
        internal static float s_Delta, s_UnscaledDelta, s_TimeScale = 1f;
        internal static int s_Frame;
        internal static double s_LevelStart;

        public static float deltaTime { get { return s_Delta; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
        public static float smoothDeltaTime { get { return s_Delta; } }
        public static float time { get { return (float)s_Time; } }
        public static float unscaledTime { get { return (float)s_Unscaled; } }
        public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelStart); } }
        public static int frameCount { get { return s_Frame; } }
        /// <summary>
        /// The setter ignores its value, so fixedDeltaTime always reads the host's PlayerLoop.Step.
        /// Unity stores the new timestep.
        /// </summary>
        public static float fixedDeltaTime { get { return PlayerLoop.Step; } set { } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }

        internal static void Advance(float step)
        {
            s_Frame++;
            s_UnscaledDelta = step;
            s_Delta = step * s_TimeScale;
            s_Time += s_Delta;
            s_Unscaled += step;
        }

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_LevelStart = 0;
            s_Delta = s_UnscaledDelta = 0f;
            s_TimeScale = 1f;
            s_Frame = 0;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public sealed class Input
    {
        internal static Vector3 s_PendingMouse, s_Mouse;
        internal static bool s_PendingHeld, s_Held, s_WasHeld;
        internal static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return s_Mouse; } }
        /// <summary>
        /// Only button 0 is tracked, so other buttons always read false in this stub. Unity reports
        /// the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_Held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Held && !s_WasHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !s_Held && s_WasHeld; }
        /// <summary>
        /// GetKeyDown, GetKeyUp and GetKey all report the keys the host queued for this frame. In
        /// Unity, GetKeyUp is true on the release frame and GetKey on every frame the key is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_KeysDown.Contains(key); }
        public static bool GetKey(KeyCode key) { return s_KeysDown.Contains(key); }
        public static bool anyKeyDown { get { return s_KeysDown.Count > 0 || GetMouseButtonDown(0); } }
        public static bool anyKey { get { return s_KeysDown.Count > 0 || s_Held; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { return new Touch(); }
        public static bool multiTouchEnabled { get; set; }

        // The host's mouse/key state becomes this frame's state; edges are computed against the last frame.
        internal static void BeginFrame()
        {
            s_WasHeld = s_Held;
            s_Held = s_PendingHeld;
            s_Mouse = s_PendingMouse;
            s_KeysDown.Clear();
            s_KeysDown.UnionWith(s_PendingKeys);
            s_PendingKeys.Clear();
        }

        internal static void Reset()
        {
            s_PendingMouse = s_Mouse = Vector3.zero;
            s_PendingHeld = s_Held = s_WasHeld = false;
            s_PendingKeys.Clear();
            s_KeysDown.Clear();
        }
    }

    public sealed class Screen
    {
        public static int width { get { return PlayerLoop.ScreenWidth; } }
        public static int height { get { return PlayerLoop.ScreenHeight; } }
        public static float dpi { get { return 96f; } }
        public static int sleepTimeout { get; set; }
    }
}
