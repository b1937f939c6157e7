// Stand-in for Kernys.Bson (SimpleBSON reader/writer): decodes and encodes real BSON documents
// (double 0x01, string 0x02, document 0x03, array 0x04, binary 0x05, bool 0x08, UTC datetime 0x09,
// null 0x0A, int32 0x10, int64 0x12). Written for this project.
using System;
using System.IO;
using System.Text;

namespace Kernys.Bson
{
    public static class SimpleBSON
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static BSONObject Load(byte[] buf)
        {
            using (BinaryReader r = new BinaryReader(new MemoryStream(buf), Encoding.UTF8))
            {
                return (BSONObject)ReadDocument(r, false);
            }
        }

        public static byte[] Dump(BSONObject obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter w = new BinaryWriter(ms, Encoding.UTF8);
                WriteDocument(w, obj);
                w.Flush();
                return ms.ToArray();
            }
        }

        private static BSONValue ReadDocument(BinaryReader r, bool asArray)
        {
            long start = r.BaseStream.Position;
            int length = r.ReadInt32();
            BSONObject obj = asArray ? null : new BSONObject();
            BSONArray arr = asArray ? new BSONArray() : null;
            while (true)
            {
                byte type = r.ReadByte();
                if (type == 0x00) break;
                string key = ReadCString(r);
                BSONValue v = ReadElement(r, type);
                if (asArray) arr.Add(v);
                else obj.Add(key, v);
            }
            if (r.BaseStream.Position - start != length)
                throw new FormatException("BSON: document length " + length + " does not match its content");
            return asArray ? (BSONValue)arr : obj;
        }

        private static BSONValue ReadElement(BinaryReader r, byte type)
        {
            switch (type)
            {
                case 0x01: return new BSONValue(r.ReadDouble());
                case 0x02:
                    {
                        int len = r.ReadInt32();
                        if (len < 1) throw new FormatException("BSON: bad string length " + len);
                        byte[] b = r.ReadBytes(len);
                        if (b.Length != len) throw new EndOfStreamException();
                        return new BSONValue(Encoding.UTF8.GetString(b, 0, len - 1));
                    }
                case 0x03: return ReadDocument(r, false);
                case 0x04: return ReadDocument(r, true);
                case 0x05:
                    {
                        int len = r.ReadInt32();
                        r.ReadByte(); // subtype
                        byte[] b = r.ReadBytes(len);
                        if (b.Length != len) throw new EndOfStreamException();
                        return new BSONValue(b);
                    }
                case 0x08: return new BSONValue(r.ReadByte() != 0);
                case 0x09: return new BSONValue(Epoch.AddMilliseconds(r.ReadInt64()));
                case 0x0A: return new BSONValue();
                case 0x10: return new BSONValue(r.ReadInt32());
                case 0x12: return new BSONValue(r.ReadInt64());
            }
            throw new FormatException("BSON: unsupported element type 0x" + type.ToString("x2"));
        }

        private static string ReadCString(BinaryReader r)
        {
            MemoryStream ms = new MemoryStream();
            byte b;
            while ((b = r.ReadByte()) != 0) ms.WriteByte(b);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        private static void WriteCString(BinaryWriter w, string s)
        {
            w.Write(Encoding.UTF8.GetBytes(s));
            w.Write((byte)0);
        }

        private static void WriteDocument(BinaryWriter w, BSONValue doc)
        {
            Stream s = w.BaseStream;
            long start = s.Position;
            w.Write(0);
            BSONArray arr = doc as BSONArray;
            if (arr != null)
            {
                for (int i = 0; i < arr.Count; i++) WriteElement(w, i.ToString(), arr[i]);
            }
            else
            {
                foreach (var kv in (BSONObject)doc) WriteElement(w, kv.Key, kv.Value);
            }
            w.Write((byte)0);
            long end = s.Position;
            s.Position = start;
            w.Write((int)(end - start));
            s.Position = end;
        }

        private static void WriteElement(BinaryWriter w, string key, BSONValue v)
        {
            switch (v.valueType)
            {
                case BSONValue.ValueType.Double:
                    w.Write((byte)0x01); WriteCString(w, key); w.Write(v.doubleValue); break;
                case BSONValue.ValueType.String:
                    {
                        byte[] b = Encoding.UTF8.GetBytes(v.stringValue);
                        w.Write((byte)0x02); WriteCString(w, key);
                        w.Write(b.Length + 1); w.Write(b); w.Write((byte)0);
                        break;
                    }
                case BSONValue.ValueType.Object:
                    w.Write((byte)0x03); WriteCString(w, key); WriteDocument(w, v); break;
                case BSONValue.ValueType.Array:
                    w.Write((byte)0x04); WriteCString(w, key); WriteDocument(w, v); break;
                case BSONValue.ValueType.Binary:
                    {
                        byte[] b = v.binaryValue;
                        w.Write((byte)0x05); WriteCString(w, key);
                        w.Write(b.Length); w.Write((byte)0); w.Write(b);
                        break;
                    }
                case BSONValue.ValueType.Boolean:
                    w.Write((byte)0x08); WriteCString(w, key); w.Write((byte)(v.boolValue ? 1 : 0)); break;
                case BSONValue.ValueType.UTCDateTime:
                    {
                        DateTime t = v.dateTimeValue;
                        if (t.Kind == DateTimeKind.Local) t = t.ToUniversalTime();
                        w.Write((byte)0x09); WriteCString(w, key);
                        w.Write((long)Math.Round((t - Epoch).TotalMilliseconds));
                        break;
                    }
                case BSONValue.ValueType.Int32:
                    w.Write((byte)0x10); WriteCString(w, key); w.Write(v.int32Value); break;
                case BSONValue.ValueType.Int64:
                    w.Write((byte)0x12); WriteCString(w, key); w.Write(v.int64Value); break;
                default:
                    w.Write((byte)0x0A); WriteCString(w, key); break;
            }
        }
    }
}
