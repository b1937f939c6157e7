// Stand-in for SimpleJSON (the old JSONNode/JSONClass/JSONArray/JSONData node model, plus Keys): node tree,
// lazy nodes for missing keys, a text parser and writer. Written for this project.
// Values are kept as strings (JSONData); ToString writes every value quoted: {"k":"v", "k2":"v2"}, [ "a", "b" ].
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        /// <summary>
        /// Reading by index or key on a node with no children gives a lazy node in this stub, which
        /// equals null; the library's base node returns a plain null for both.
        /// </summary>
        public virtual JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this, aIndex.ToString(CultureInfo.InvariantCulture)); }
            set { }
        }

        public virtual JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { }
        }

        public virtual string Value { get { return ""; } set { } }
        public virtual int Count { get { return 0; } }
        public virtual IEnumerable<string> Keys { get { return new string[0]; } }

        public virtual void Add(string aKey, JSONNode aItem) { }
        public virtual void Add(JSONNode aItem) { Add("", aItem); }
        public virtual JSONNode Remove(string aKey) { return null; }
        public virtual JSONNode Remove(int aIndex) { return null; }
        public virtual JSONNode Remove(JSONNode aNode) { return aNode; }

        public virtual int AsInt
        {
            get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual float AsFloat
        {
            get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
            set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
        }

        public virtual bool AsBool
        {
            // Text that is neither true nor false counts as true here only when it parses to a
            // nonzero integer, so "yes" gives false; the library returns true for any non-empty
            // value.
            get { bool v; return bool.TryParse(Value, out v) ? v : AsInt != 0; }
            set { Value = value ? "true" : "false"; }
        }

        public virtual JSONArray AsArray { get { return this as JSONArray; } }

        /// <summary>
        /// A base node writes as an empty quoted string in this stub; the library's base ToString
        /// returns the text JSONNode.
        /// </summary>
        public override string ToString() { return "\"\""; }

        public static implicit operator JSONNode(string s) { return new JSONData(s); }
        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

        // A missing (lazy) node equals null, as does a real null reference.
        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = ReferenceEquals(a, null) || a is JSONLazyCreator;
            bool bNull = ReferenceEquals(b, null) || b is JSONLazyCreator;
            if (aNull || bNull) return aNull && bNull;
            // A string on the right is compared by value against a data node here, so a node
            // holding "x" equals "x"; the library compares references, so the same test is false
            // there.
            if (b is string) return a is JSONData && a.Value == (string)b;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }

        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        internal static string Escape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length + 2);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        internal static string Quote(string s) { return "\"" + Escape(s) + "\""; }

        // Null for empty or blank text; throws FormatException on malformed text. Scalars become JSONData
        // holding the token's text (12 -> "12", 12.5 -> "12.5", true -> "true", null -> "null").
        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null) throw new ArgumentNullException("aJSON");
            Parser p = new Parser(aJSON);
            p.SkipWhite();
            if (p.AtEnd) return null;
            JSONNode node = p.ReadValue();
            p.SkipWhite();
            if (!p.AtEnd) p.Fail("unexpected text after the value");
            return node;
        }

        private class Parser
        {
            private readonly string m_Text;
            private int m_Pos;

            public Parser(string text) { m_Text = text; }

            public bool AtEnd { get { return m_Pos >= m_Text.Length; } }

            public void Fail(string what)
            {
                throw new FormatException("JSON Parse: " + what + " at " + m_Pos);
            }

            public void SkipWhite()
            {
                while (m_Pos < m_Text.Length)
                {
                    char c = m_Text[m_Pos];
                    if (c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == '\0' || c == '\uFEFF') m_Pos++;
                    else break;
                }
            }

            public JSONNode ReadValue()
            {
                SkipWhite();
                if (AtEnd) Fail("value expected");
                char c = m_Text[m_Pos];
                if (c == '{') return ReadObject();
                if (c == '[') return ReadArray();
                if (c == '"' || c == '\'') return new JSONData(ReadString());
                return new JSONData(ReadBare());
            }

            private JSONClass ReadObject()
            {
                JSONClass obj = new JSONClass();
                m_Pos++;
                SkipWhite();
                if (!AtEnd && m_Text[m_Pos] == '}') { m_Pos++; return obj; }
                while (true)
                {
                    SkipWhite();
                    if (AtEnd) Fail("unterminated object");
                    char c = m_Text[m_Pos];
                    string key = (c == '"' || c == '\'') ? ReadString() : ReadBare();
                    SkipWhite();
                    if (AtEnd || m_Text[m_Pos] != ':') Fail("':' expected");
                    m_Pos++;
                    obj.Add(key, ReadValue());
                    SkipWhite();
                    if (AtEnd) Fail("unterminated object");
                    c = m_Text[m_Pos++];
                    if (c == '}') return obj;
                    if (c != ',') Fail("',' or '}' expected");
                }
            }

            private JSONArray ReadArray()
            {
                JSONArray arr = new JSONArray();
                m_Pos++;
                SkipWhite();
                if (!AtEnd && m_Text[m_Pos] == ']') { m_Pos++; return arr; }
                while (true)
                {
                    arr.Add(ReadValue());
                    SkipWhite();
                    if (AtEnd) Fail("unterminated array");
                    char c = m_Text[m_Pos++];
                    if (c == ']') return arr;
                    if (c != ',') Fail("',' or ']' expected");
                }
            }

            private string ReadString()
            {
                char quote = m_Text[m_Pos++];
                StringBuilder sb = new StringBuilder();
                while (true)
                {
                    if (AtEnd) Fail("unterminated string");
                    char c = m_Text[m_Pos++];
                    if (c == quote) return sb.ToString();
                    if (c != '\\') { sb.Append(c); continue; }
                    if (AtEnd) Fail("unterminated string");
                    c = m_Text[m_Pos++];
                    switch (c)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            if (m_Pos + 4 > m_Text.Length) Fail("bad \\u escape");
                            int code;
                            if (!int.TryParse(m_Text.Substring(m_Pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                                Fail("bad \\u escape");
                            sb.Append((char)code);
                            m_Pos += 4;
                            break;
                        default: sb.Append(c); break;
                    }
                }
            }

            private string ReadBare()
            {
                int start = m_Pos;
                while (m_Pos < m_Text.Length)
                {
                    char c = m_Text[m_Pos];
                    if (c == ',' || c == ':' || c == '}' || c == ']' || c == '{' || c == '[' || c == '"'
                        || c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == '\0') break;
                    m_Pos++;
                }
                if (m_Pos == start) Fail("value expected");
                return m_Text.Substring(start, m_Pos - start);
            }
        }
    }

    public class JSONData : JSONNode
    {
        private string m_Data;

        public JSONData(string aData) { m_Data = aData ?? ""; }

        public override string Value { get { return m_Data; } set { m_Data = value ?? ""; } }
        public override string ToString() { return Quote(m_Data); }
    }

    public class JSONArray : JSONNode, IEnumerable
    {
        private readonly List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_List.Count) return new JSONLazyCreator(this, null);
                return m_List[aIndex];
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_List.Count) m_List.Add(value);
                else m_List[aIndex] = value;
            }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, null); }
            set { m_List.Add(value); }
        }

        public override int Count { get { return m_List.Count; } }

        public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_List.Count) return null;
            JSONNode n = m_List[aIndex];
            m_List.RemoveAt(aIndex);
            return n;
        }

        public override JSONNode Remove(JSONNode aNode) { m_List.Remove(aNode); return aNode; }

        public IEnumerator GetEnumerator() { return m_List.GetEnumerator(); }

        public override string ToString()
        {
            // An empty array writes as [] in this stub; the library writes "[  ]", with two
            // spaces.
            if (m_List.Count == 0) return "[]";
            StringBuilder sb = new StringBuilder("[ ");
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0) sb.Append(", ");
                sb.Append(m_List[i] == null ? "\"\"" : m_List[i].ToString());
            }
            return sb.Append(" ]").ToString();
        }
    }

    public class JSONClass : JSONNode, IEnumerable
    {
        private readonly Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();
        private readonly List<string> m_Order = new List<string>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode n;
                if (aKey != null && m_Dict.TryGetValue(aKey, out n)) return n;
                return new JSONLazyCreator(this, aKey);
            }
            set { Add(aKey, value); }
        }

        public override JSONNode this[int aIndex]
        {
            get
            {
                // An index outside an object gives a lazy node here, which still equals null; the
                // library's object returns a plain null.
                if (aIndex < 0 || aIndex >= m_Order.Count) return new JSONLazyCreator(this, null);
                return m_Dict[m_Order[aIndex]];
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_Order.Count) Add(value);
                else m_Dict[m_Order[aIndex]] = value;
            }
        }

        public override int Count { get { return m_Order.Count; } }
        public override IEnumerable<string> Keys { get { return new List<string>(m_Order); } }

        // An existing key is replaced in place; a null or empty key gets a fresh unique key.
        public override void Add(string aKey, JSONNode aItem)
        {
            if (string.IsNullOrEmpty(aKey)) aKey = Guid.NewGuid().ToString();
            if (!m_Dict.ContainsKey(aKey)) m_Order.Add(aKey);
            m_Dict[aKey] = aItem;
        }

        public override JSONNode Remove(string aKey)
        {
            JSONNode n;
            if (aKey == null || !m_Dict.TryGetValue(aKey, out n)) return null;
            m_Dict.Remove(aKey);
            m_Order.Remove(aKey);
            return n;
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_Order.Count) return null;
            return Remove(m_Order[aIndex]);
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            foreach (string k in m_Order)
            {
                if (ReferenceEquals(m_Dict[k], aNode)) { Remove(k); return aNode; }
            }
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            List<KeyValuePair<string, JSONNode>> l = new List<KeyValuePair<string, JSONNode>>();
            foreach (string k in m_Order) l.Add(new KeyValuePair<string, JSONNode>(k, m_Dict[k]));
            return l.GetEnumerator();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("{");
            for (int i = 0; i < m_Order.Count; i++)
            {
                if (i > 0) sb.Append(", ");
                JSONNode v = m_Dict[m_Order[i]];
                sb.Append(Quote(m_Order[i])).Append(':').Append(v == null ? "\"\"" : v.ToString());
            }
            return sb.Append('}').ToString();
        }
    }

    // What an indexer returns for a missing key or index: == null, Value "", AsInt 0, Count 0. Writing
    // through it (node["a"]["b"] = "x", Add, Value/As* setters, AsArray) creates the entry in
    // the parent, the parent itself being created first when it is lazy too.
    internal class JSONLazyCreator : JSONNode
    {
        private readonly JSONNode m_Parent;
        private readonly string m_Key;
        private JSONNode m_Made;

        public JSONLazyCreator(JSONNode parent, string key)
        {
            m_Parent = parent;
            m_Key = key;
        }

        private T Make<T>(T node) where T : JSONNode
        {
            if (m_Made != null) return m_Made as T;
            m_Made = node;
            if (m_Key == null) m_Parent.Add(node);
            else m_Parent.Add(m_Key, node);
            return node;
        }

        public override JSONNode this[int aIndex]
        {
            get { return m_Made != null ? m_Made[aIndex] : new JSONLazyCreator(this, null); }
            set { (m_Made ?? Make(new JSONArray())).Add(value); }
        }

        public override JSONNode this[string aKey]
        {
            get { return m_Made != null ? m_Made[aKey] : new JSONLazyCreator(this, aKey); }
            set { (m_Made ?? Make(new JSONClass()))[aKey] = value; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            (m_Made ?? Make(new JSONClass())).Add(aKey, aItem);
        }

        public override void Add(JSONNode aItem)
        {
            (m_Made ?? Make(new JSONArray())).Add(aItem);
        }

        public override string Value
        {
            get { return m_Made != null ? m_Made.Value : ""; }
            set { (m_Made ?? Make(new JSONData(""))).Value = value; }
        }

        public override JSONArray AsArray
        {
            get { return m_Made != null ? m_Made as JSONArray : Make(new JSONArray()); }
        }

        public override string ToString() { return "\"\""; }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
    }
}
