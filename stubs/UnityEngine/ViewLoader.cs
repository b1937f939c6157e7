// Stand-in for UnityEngine (engine of the game): reader of view files, the plain-text prefabs of
// this project, written for this project.
//
// Syntax, one object per line:
//     Name: Component, Component(member=value, member=value)
// - Indentation (spaces; a tab counts as 4) gives the hierarchy; the first line is the root, which
//   is named after the file (as a Unity prefab is), whatever name the line gives.
//   Blank lines and lines starting with '#' are ignored. A line without ':' is an object with no
//   components beyond its Transform.
// - A component is named by its class name (any loaded assembly, Game.dll first; full names work
//   too). Members are public or private fields or properties, set in the order written.
// - "Transform(...)" sets the object's own Transform (localPosition, localScale, localEulerAngles...);
//   "GameObject(active=false, layer=5, tag=MainCamera)" sets the object itself (layer also takes
//   a layer name).
// - Values: string (quote it with "..." when it holds ',', '(' or ')'; \" and \\ escape), int,
//   float, bool, enum member name, Vector2/Vector3/Vector4 "x,y[,z[,w]]", Quaternion as Euler
//   "x,y,z", Color "r,g,b[,a]" (0..1) or "#RRGGBB[AA]", Rect "x,y,w,h"; arrays and List<T> of
//   these are ';'-separated. A member of a GameObject or Component type takes "@Path/In/View"
//   (a path from the root, "@" alone is the root; a Component member gets that object's
//   component of the member's type). Other UnityEngine.Object members (Font, Texture, Sprite,
//   Material...) take a name and get a blank placeholder so named.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class ViewLoader
    {
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static GameObject Load(string text, string name, string origin)
        {
            GameObject root = null;
            List<KeyValuePair<int, GameObject>> stack = new List<KeyValuePair<int, GameObject>>();
            List<Action> deferred = new List<Action>();
            Engine.CreatingTemplates++;
            try
            {
                string[] lines = text.Replace("\r", "").Split('\n');
                for (int n = 0; n < lines.Length; n++)
                {
                    string line = lines[n].Replace("\t", "    ");
                    string body = line.Trim();
                    if (body.Length == 0 || body[0] == '#') continue;
                    string where = origin + ":" + (n + 1);
                    int indent = line.Length - line.TrimStart(' ').Length;
                    while (stack.Count > 0 && stack[stack.Count - 1].Key >= indent) stack.RemoveAt(stack.Count - 1);
                    if (stack.Count == 0 && root != null) { Warn(where, "second root object ignored"); continue; }
                    int colon = body.IndexOf(':');
                    GameObject go = new GameObject((colon < 0 ? body : body.Substring(0, colon)).Trim());
                    if (stack.Count > 0)
                    {
                        Transform p = stack[stack.Count - 1].Value.transform;
                        go.transform.m_Parent = p;
                        p.m_Children.Add(go.transform);
                    }
                    else root = go;
                    stack.Add(new KeyValuePair<int, GameObject>(indent, go));
                    if (colon >= 0) foreach (string item in SplitTop(body.Substring(colon + 1), false)) AddComponent(go, item, where, deferred);
                }
                foreach (Action a in deferred) a();
            }
            finally { Engine.CreatingTemplates--; }
            if (root != null) root.name = name;
            return root;
        }

        static void AddComponent(GameObject go, string item, string where, List<Action> deferred)
        {
            item = item.Trim();
            if (item.Length == 0) return;
            int paren = item.IndexOf('(');
            string typeName = (paren < 0 ? item : item.Substring(0, paren)).Trim();
            string args = paren < 0 ? "" : item.Substring(paren + 1, Math.Max(0, item.LastIndexOf(')') - paren - 1));
            object target;
            if (typeName == "GameObject") target = go;
            else if (typeName == "Transform") target = go.transform;
            else
            {
                Type t = FindType(typeName);
                if (t == null) { Warn(where, "unknown component " + typeName); return; }
                target = go.AddComponent(t);
            }
            foreach (string arg in SplitTop(args, true))
            {
                int eq = arg.IndexOf('=');
                if (eq < 0) { Warn(where, "expected member=value: " + arg); continue; }
                SetMember(target, arg.Substring(0, eq).Trim(), arg.Substring(eq + 1).Trim(), where, go, deferred);
            }
        }

        // Splits at top-level commas (outside quotes and parentheses). For argument lists a piece
        // that does not start with "name=" continues the previous one (so "size=1,2" stays whole).
        static List<string> SplitTop(string s, bool args)
        {
            List<string> parts = new List<string>();
            StringBuilder cur = new StringBuilder();
            int depth = 0;
            bool quote = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (quote && c == '\\' && i + 1 < s.Length) { cur.Append(c).Append(s[++i]); continue; }
                if (c == '"') quote = !quote;
                else if (!quote && c == '(') depth++;
                else if (!quote && c == ')') depth--;
                else if (!quote && depth == 0 && c == ',') { parts.Add(cur.ToString()); cur.Length = 0; continue; }
                cur.Append(c);
            }
            if (cur.ToString().Trim().Length > 0 || parts.Count > 0) parts.Add(cur.ToString());
            if (!args) return parts;
            List<string> merged = new List<string>();
            foreach (string p in parts)
            {
                string t = p.Trim();
                int eq = t.IndexOf('=');
                bool starts = eq > 0 && IsIdent(t.Substring(0, eq).Trim()) && !t.StartsWith("\"");
                if (!starts && merged.Count > 0) merged[merged.Count - 1] += "," + p;
                else if (t.Length > 0) merged.Add(t);
            }
            return merged;
        }

        static bool IsIdent(string s)
        {
            if (s.Length == 0 || !(char.IsLetter(s[0]) || s[0] == '_')) return false;
            foreach (char c in s) if (!char.IsLetterOrDigit(c) && c != '_') return false;
            return true;
        }

        internal static Type FindType(string name)
        {
            Type t;
            if (s_Types.TryGetValue(name, out t)) return t;
            List<Assembly> asms = new List<Assembly> { typeof(Component).Assembly };
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) if (!asms.Contains(a)) asms.Add(a);
            foreach (Assembly a in asms)
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type c in types)
                    if (c != null && (c.Name == name || c.FullName == name) && typeof(Component).IsAssignableFrom(c) && !c.IsAbstract) { t = c; break; }
                if (t != null) break;
            }
            return s_Types[name] = t;
        }

        static void SetMember(object target, string member, string raw, string where, GameObject go, List<Action> deferred)
        {
            if (target is GameObject && member == "active") { go.m_ActiveSelf = ToBool(Unquote(raw)); return; }
            if (target is GameObject && member == "layer" && !IsInt(raw)) { go.layer = LayerMask.NameToLayer(Unquote(raw)); return; }
            MemberInfo m = FindMember(target.GetType(), member, false) ?? FindMember(target.GetType(), member, true);
            if (m == null) { Warn(where, target.GetType().Name + " has no member " + member); return; }
            Type type = m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType;
            string v = raw.Trim();
            if (v.StartsWith("@") && (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)))
            {
                deferred.Add(() =>
                {
                    GameObject root = go.transform.root.gameObject;
                    Transform t = v.Length <= 1 ? root.transform : root.transform.Find(v.Substring(1).Trim('/'));
                    if (t == null) { Warn(where, "no object " + v); return; }
                    Assign(target, m, type == typeof(GameObject) ? (object)t.gameObject : t.gameObject.GetComponent(type));
                });
                return;
            }
            try { Assign(target, m, Convert(v, type)); }
            catch (Exception e) { Warn(where, "cannot set " + member + " = " + raw + ": " + e.Message); }
        }

        static MemberInfo FindMember(Type type, string name, bool ignoreCase)
        {
            StringComparison cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (PropertyInfo p in t.GetProperties(flags))
                    if (string.Equals(p.Name, name, cmp) && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
                foreach (FieldInfo f in t.GetFields(flags))
                    if (string.Equals(f.Name, name, cmp)) return f;
            }
            return null;
        }

        static void Assign(object target, MemberInfo m, object value)
        {
            if (m is FieldInfo) ((FieldInfo)m).SetValue(target, value);
            else ((PropertyInfo)m).SetValue(target, value, null);
        }

        static string Unquote(string s)
        {
            s = s.Trim();
            if (s.Length < 2 || s[0] != '"' || s[s.Length - 1] != '"') return s;
            StringBuilder b = new StringBuilder();
            for (int i = 1; i < s.Length - 1; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length - 1) { i++; b.Append(s[i] == 'n' ? '\n' : s[i]); }
                else b.Append(s[i]);
            }
            return b.ToString();
        }

        static bool IsInt(string s) { int i; return int.TryParse(s.Trim(), out i); }
        static bool ToBool(string s) { return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase); }
        static float F(string s) { return float.Parse(s.Trim(), CultureInfo.InvariantCulture); }
        static float[] Floats(string s)
        {
            string[] p = s.Split(',');
            float[] f = new float[p.Length];
            for (int i = 0; i < p.Length; i++) f[i] = F(p[i]);
            return f;
        }
        static float At(float[] f, int i, float dflt) { return i < f.Length ? f[i] : dflt; }

        internal static object Convert(string raw, Type type)
        {
            string s = Unquote(raw);
            if (type == typeof(string) || type == typeof(object)) return s;
            if (type == typeof(bool)) return ToBool(s);
            if (type.IsEnum) return Enum.Parse(type, s.Replace('|', ','), true);
            if (type == typeof(Vector2)) { float[] f = Floats(s); return new Vector2(At(f, 0, 0), At(f, 1, 0)); }
            if (type == typeof(Vector3)) { float[] f = Floats(s); return new Vector3(At(f, 0, 0), At(f, 1, 0), At(f, 2, 0)); }
            if (type == typeof(Vector4)) { float[] f = Floats(s); return new Vector4(At(f, 0, 0), At(f, 1, 0), At(f, 2, 0), At(f, 3, 0)); }
            if (type == typeof(Quaternion)) { float[] f = Floats(s); return Quaternion.Euler(At(f, 0, 0), At(f, 1, 0), At(f, 2, 0)); }
            if (type == typeof(Rect)) { float[] f = Floats(s); return new Rect(At(f, 0, 0), At(f, 1, 0), At(f, 2, 0), At(f, 3, 0)); }
            if (type == typeof(Color))
            {
                if (s.StartsWith("#"))
                {
                    string h = s.Substring(1);
                    Func<int, float> c = i => i * 2 + 2 <= h.Length ? System.Convert.ToInt32(h.Substring(i * 2, 2), 16) / 255f : 1f;
                    return new Color(c(0), c(1), c(2), c(3));
                }
                float[] f = Floats(s);
                return new Color(At(f, 0, 0), At(f, 1, 0), At(f, 2, 0), At(f, 3, 1));
            }
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                string[] parts = s.Length == 0 ? new string[0] : s.Split(';');
                Array a = Array.CreateInstance(et, parts.Length);
                for (int i = 0; i < parts.Length; i++) a.SetValue(Convert(parts[i].Trim(), et), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)Activator.CreateInstance(type);
                if (s.Length > 0) foreach (string p in s.Split(';')) l.Add(Convert(p.Trim(), type.GetGenericArguments()[0]));
                return l;
            }
            if (typeof(Object).IsAssignableFrom(type)) return s.Length == 0 ? null : Assets.Placeholder(type, s);
            return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }

        static void Warn(string where, string what) { Console.Error.WriteLine("[View] " + where + ": " + what); }
    }
}
