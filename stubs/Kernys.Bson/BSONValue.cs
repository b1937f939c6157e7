// Stand-in for Kernys.Bson (SimpleBSON node model): BSONValue, the typed scalar value and base of
// BSONObject/BSONArray. Written for this project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Kernys.Bson
{
    public class BSONValue
    {
        public enum ValueType
        {
            Double,
            String,
            Array,
            Binary,
            Boolean,
            UTCDateTime,
            None,
            Int32,
            Int64,
            Object
        }

        private ValueType m_ValueType;
        private double m_Double;
        private string m_String;
        private byte[] m_Binary;
        private bool m_Bool;
        private DateTime m_DateTime;
        private int m_Int32;
        private long m_Int64;

        protected BSONValue(ValueType valueType) { m_ValueType = valueType; }
        public BSONValue() { m_ValueType = ValueType.None; }
        public BSONValue(double v) { m_ValueType = ValueType.Double; m_Double = v; }
        public BSONValue(string v) { m_ValueType = v == null ? ValueType.None : ValueType.String; m_String = v; }
        public BSONValue(byte[] v) { m_ValueType = v == null ? ValueType.None : ValueType.Binary; m_Binary = v; }
        public BSONValue(bool v) { m_ValueType = ValueType.Boolean; m_Bool = v; }
        public BSONValue(DateTime v) { m_ValueType = ValueType.UTCDateTime; m_DateTime = v; }
        public BSONValue(int v) { m_ValueType = ValueType.Int32; m_Int32 = v; }
        public BSONValue(long v) { m_ValueType = ValueType.Int64; m_Int64 = v; }

        public ValueType valueType { get { return m_ValueType; } }

        private InvalidCastException Mismatch(string wanted)
        {
            return new InvalidCastException("BSON value of type " + m_ValueType + " read as " + wanted);
        }

        public int int32Value
        {
            get
            {
                switch (m_ValueType)
                {
                    case ValueType.Int32: return m_Int32;
                    case ValueType.Int64: return (int)m_Int64;
                    case ValueType.Double: return (int)m_Double;
                }
                throw Mismatch("int32");
            }
        }

        // Strings as they are; numbers as invariant text (12, 12.5); binary as UTF-8 text.
        public string stringValue
        {
            get
            {
                switch (m_ValueType)
                {
                    case ValueType.String: return m_String;
                    case ValueType.Int32: return m_Int32.ToString(CultureInfo.InvariantCulture);
                    case ValueType.Int64: return m_Int64.ToString(CultureInfo.InvariantCulture);
                    case ValueType.Double: return m_Double.ToString("R", CultureInfo.InvariantCulture);
                    case ValueType.Boolean: return m_Bool ? "true" : "false";
                    case ValueType.Binary: return Encoding.UTF8.GetString(m_Binary);
                }
                throw Mismatch("string");
            }
        }

        public virtual BSONValue this[string key]
        {
            get { throw new InvalidOperationException("BSON value of type " + m_ValueType + " has no keys"); }
            set { throw new InvalidOperationException("BSON value of type " + m_ValueType + " has no keys"); }
        }

        public virtual BSONValue this[int index]
        {
            get { throw new InvalidOperationException("BSON value of type " + m_ValueType + " has no elements"); }
            set { throw new InvalidOperationException("BSON value of type " + m_ValueType + " has no elements"); }
        }

        public virtual bool ContainsKey(string key) { return false; }

        public override string ToString()
        {
            return m_ValueType == ValueType.None ? "null" : m_ValueType == ValueType.UTCDateTime
                ? m_DateTime.ToString("o", CultureInfo.InvariantCulture) : stringValue;
        }

        public static implicit operator BSONValue(double v) { return new BSONValue(v); }
        public static implicit operator BSONValue(int v) { return new BSONValue(v); }
        public static implicit operator BSONValue(long v) { return new BSONValue(v); }
        public static implicit operator BSONValue(byte[] v) { return new BSONValue(v); }
        public static implicit operator BSONValue(DateTime v) { return new BSONValue(v); }
        public static implicit operator BSONValue(string v) { return new BSONValue(v); }
        public static implicit operator BSONValue(bool v) { return new BSONValue(v); }

        public static implicit operator int(BSONValue v) { return v.int32Value; }
        public static implicit operator string(BSONValue v) { return v == null ? null : v.stringValue; }
    }

    public class BSONObject : BSONValue, IEnumerable<KeyValuePair<string, BSONValue>>
    {
        private readonly Dictionary<string, BSONValue> m_Map = new Dictionary<string, BSONValue>();
        private readonly List<string> m_Order = new List<string>();

        public BSONObject() : base(ValueType.Object) { }

        public ICollection<string> Keys { get { return new List<string>(m_Order); } }

        public ICollection<BSONValue> Values
        {
            get
            {
                List<BSONValue> l = new List<BSONValue>();
                foreach (string k in m_Order) l.Add(m_Map[k]);
                return l;
            }
        }

        public int Count { get { return m_Order.Count; } }

        // A missing key throws KeyNotFoundException (callers test ContainsKey first).
        public override BSONValue this[string key]
        {
            get { return m_Map[key]; }
            set { Add(key, value); }
        }

        public override bool ContainsKey(string key) { return m_Map.ContainsKey(key); }

        public void Add(string key, BSONValue value)
        {
            if (!m_Map.ContainsKey(key)) m_Order.Add(key);
            m_Map[key] = value ?? new BSONValue();
        }

        public bool Remove(string key)
        {
            if (!m_Map.Remove(key)) return false;
            m_Order.Remove(key);
            return true;
        }

        public void Clear()
        {
            m_Map.Clear();
            m_Order.Clear();
        }

        public IEnumerator<KeyValuePair<string, BSONValue>> GetEnumerator()
        {
            List<KeyValuePair<string, BSONValue>> l = new List<KeyValuePair<string, BSONValue>>();
            foreach (string k in m_Order) l.Add(new KeyValuePair<string, BSONValue>(k, m_Map[k]));
            return l.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class BSONArray : BSONValue, IEnumerable<BSONValue>
    {
        private readonly List<BSONValue> m_List = new List<BSONValue>();

        public BSONArray() : base(ValueType.Array) { }

        public int Count { get { return m_List.Count; } }

        public override BSONValue this[int index]
        {
            get { return m_List[index]; }
            set { m_List[index] = value ?? new BSONValue(); }
        }

        public void Add(BSONValue value) { m_List.Add(value ?? new BSONValue()); }
        public void RemoveAt(int index) { m_List.RemoveAt(index); }
        public void Clear() { m_List.Clear(); }

        public IEnumerator<BSONValue> GetEnumerator() { return m_List.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
