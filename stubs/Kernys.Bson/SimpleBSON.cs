// Stand-in for Kernys.Bson (SimpleBSON reader): decodes real BSON documents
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
    }
}
