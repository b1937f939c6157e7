// Stand-in for UnityEngine (engine of the game): the immediate-mode GUI (GUI), drawn by OnGUI once a
// frame, written for this project. Nothing is rendered: each call records the control it draws, a
// button returns true in the frame the host presses it, a text field returns the text the host typed
// into it. GUIHost is the host's side (not Unity API):
//
//   IList<GUIHost.Control> Shown        the controls drawn by the last frame's OnGUI calls, in order
//                                       (Kind: Button, Label, TextField, TextArea, ScrollView;
//                                       Text; Name: a field's name, the text of the Label drawn just
//                                       before it; Depth: scroll views it is inside)
//   bool Click(string text)             the button with that text is pressed in the next frame;
//                                       false when the last frame showed no such button
//   bool Type(string field, string text)  the field so named returns that text in the next frame;
//                                       false when the last frame showed no such field
//   string Describe()                   Shown as text, one control a line ("" when none)
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class GUI
    {
        public static bool Button(Rect position, string text)
        {
            GUIHost.Add("Button", text, null);
            if (GUIHost.s_Click == null || GUIHost.s_Click != text) return false;
            GUIHost.s_Click = null;
            return true;
        }

        public static void Label(Rect position, string text)
        {
            GUIHost.Add("Label", text, null);
            GUIHost.s_LastLabel = text;
        }

        public static string TextField(Rect position, string text) { return GUIHost.Field("TextField", text); }
        public static string TextArea(Rect position, string text) { return GUIHost.Field("TextArea", text); }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            GUIHost.Add("ScrollView", null, null);
            GUIHost.s_Depth++;
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            if (GUIHost.s_Depth > 0) GUIHost.s_Depth--;
        }
    }

    public static class GUIHost
    {
        public sealed class Control
        {
            public string Kind, Text, Name;
            public int Depth;
        }

        static List<Control> s_Shown = new List<Control>();
        static List<Control> s_Drawing = new List<Control>();
        internal static string s_Click, s_TypeField, s_TypeText, s_LastLabel;
        internal static int s_Depth;

        public static IList<Control> Shown { get { return s_Shown.AsReadOnly(); } }

        public static bool Click(string text)
        {
            if (!s_Shown.Exists(c => c.Kind == "Button" && c.Text == text)) return false;
            s_Click = text;
            return true;
        }

        public static bool Type(string field, string text)
        {
            if (!s_Shown.Exists(c => c.Name == field)) return false;
            s_TypeField = field;
            s_TypeText = text;
            return true;
        }

        public static string Describe()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Control c in s_Shown)
            {
                sb.Append(' ', c.Depth * 2).Append("GUI ").Append(c.Kind);
                if (c.Name != null) sb.Append(' ').Append(c.Name);
                if (c.Text != null) sb.Append(" \"").Append(c.Text).Append('"');
                sb.Append('\n');
            }
            return sb.ToString();
        }

        internal static void Add(string kind, string text, string name)
        {
            s_Drawing.Add(new Control { Kind = kind, Text = text, Name = name, Depth = s_Depth });
        }

        internal static string Field(string kind, string text)
        {
            string name = s_LastLabel;
            s_LastLabel = null;
            if (name != null && name == s_TypeField)
            {
                text = s_TypeText;
                s_TypeField = s_TypeText = null;
            }
            Add(kind, text, name);
            return text;
        }

        // PlayerLoop.Frame: every active, started MonoBehaviour's OnGUI, once; a press or typing
        // that no control took is dropped.
        internal static void RunOnGUI()
        {
            s_Drawing = new List<Control>();
            s_Depth = 0;
            s_LastLabel = null;
            Engine.RunMessage("OnGUI");
            s_Shown = s_Drawing;
            s_Click = s_TypeField = s_TypeText = null;
        }

        internal static void Reset()
        {
            s_Shown = new List<Control>();
            s_Drawing = new List<Control>();
            s_Click = s_TypeField = s_TypeText = s_LastLabel = null;
            s_Depth = 0;
        }
    }
}
