// Stand-in for Photon's client library types (ExitGames.Client.Photon, outside library): Hashtable, big-endian Protocol codecs, StreamBuffer and custom-type registration.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Imitates Photon's serialization helpers in memory: a Hashtable whose indexer gives null for
    /// a missing key, big-endian Protocol codecs for short, int and float, a growable StreamBuffer,
    /// and a static custom-type registry that Transport uses to hand back a value as a receiver
    /// would see it.
    /// </summary>
    public delegate short SerializeStreamMethod(StreamBuffer outStream, object customobject);
    public delegate object DeserializeStreamMethod(StreamBuffer inStream, short length);
    public delegate byte[] SerializeMethod(object customObject);
    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int x) : base(x) { }

        public new object this[object key]
        {
            get { object v; TryGetValue(key, out v); return v; }
            set { base[key] = value; }
        }

        public object Clone() { Hashtable h = new Hashtable(); foreach (KeyValuePair<object, object> kv in this) h[kv.Key] = kv.Value; return h; }
    }

    public static class Protocol
    {
        public static void Serialize(short value, byte[] target, ref int targetOffset)
        {
            target[targetOffset++] = (byte)(value >> 8);
            target[targetOffset++] = (byte)value;
        }

        public static void Serialize(int value, byte[] target, ref int targetOffset)
        {
            target[targetOffset++] = (byte)(value >> 24);
            target[targetOffset++] = (byte)(value >> 16);
            target[targetOffset++] = (byte)(value >> 8);
            target[targetOffset++] = (byte)value;
        }

        public static void Serialize(float value, byte[] target, ref int targetOffset)
        {
            Serialize(BitConverter.SingleToInt32Bits(value), target, ref targetOffset);
        }

        public static void Deserialize(out short value, byte[] source, ref int offset)
        {
            value = (short)((source[offset] << 8) | source[offset + 1]);
            offset += 2;
        }

        public static void Deserialize(out int value, byte[] source, ref int offset)
        {
            value = (source[offset] << 24) | (source[offset + 1] << 16) | (source[offset + 2] << 8) | source[offset + 3];
            offset += 4;
        }

        public static void Deserialize(out float value, byte[] source, ref int offset)
        {
            int i;
            Deserialize(out i, source, ref offset);
            value = BitConverter.Int32BitsToSingle(i);
        }
    }

    // A growable byte buffer with a read/write position, as Photon passes to custom-type codecs.
    public class StreamBuffer
    {
        byte[] buf;
        int len, pos;

        public StreamBuffer(int size = 0) { buf = new byte[Math.Max(size, 16)]; }
        public StreamBuffer(byte[] buf) { this.buf = buf; len = buf.Length; }

        public int Length { get { return len; } }
        public int Position { get { return pos; } set { pos = value; if (len < pos) { EnsureCapacity(pos); len = pos; } } }
        public int GetLength() { return len; }
        public byte[] GetBuffer() { return buf; }

        public byte[] ToArray()
        {
            byte[] r = new byte[len];
            Buffer.BlockCopy(buf, 0, r, 0, len);
            return r;
        }

        public int Read(byte[] buffer, int dstOffset, int count)
        {
            int n = Math.Max(0, Math.Min(count, len - pos));
            Buffer.BlockCopy(buf, pos, buffer, dstOffset, n);
            pos += n;
            return n;
        }

        public byte ReadByte()
        {
            if (pos >= len) throw new System.IO.EndOfStreamException();
            return buf[pos++];
        }

        public void Write(byte[] buffer, int srcOffset, int count)
        {
            EnsureCapacity(pos + count);
            Buffer.BlockCopy(buffer, srcOffset, buf, pos, count);
            pos += count;
            if (pos > len) len = pos;
        }

        public void WriteByte(byte value)
        {
            EnsureCapacity(pos + 1);
            buf[pos++] = value;
            if (pos > len) len = pos;
        }

        void EnsureCapacity(int size)
        {
            if (size <= buf.Length) return;
            byte[] b = new byte[Math.Max(size, buf.Length * 2)];
            Buffer.BlockCopy(buf, 0, b, 0, len);
            buf = b;
        }
    }

    public class PhotonPeer
    {
        class CustomType
        {
            public byte code;
            public SerializeStreamMethod serializeStream;
            public DeserializeStreamMethod deserializeStream;
            public SerializeMethod serialize;
            public DeserializeMethod deserialize;
        }

        static readonly Dictionary<Type, CustomType> d_types = new Dictionary<Type, CustomType>();

        public static bool RegisterType(Type customType, byte code, SerializeStreamMethod serializeMethod, DeserializeStreamMethod constructor)
        {
            if (d_types.ContainsKey(customType)) return false;
            d_types[customType] = new CustomType { code = code, serializeStream = serializeMethod, deserializeStream = constructor };
            return true;
        }

        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            if (d_types.ContainsKey(customType)) return false;
            d_types[customType] = new CustomType { code = code, serialize = serializeMethod, deserialize = constructor };
            return true;
        }

        // What a receiver gets for a value sent through the network: registered custom types go
        // through their codec (write then read), arrays and tables are copied item by item.
        internal static object Transport(object o)
        {
            if (o == null) return null;
            CustomType ct;
            if (d_types.TryGetValue(o.GetType(), out ct)) {
                if (ct.serialize != null) return ct.deserialize(ct.serialize(o));
                StreamBuffer sb = new StreamBuffer();
                short len = ct.serializeStream(sb, o);
                sb.Position = 0;
                return ct.deserializeStream(sb, len);
            }
            if (o is byte[]) return ((byte[])o).Clone();
            if (o is object[]) return Array.ConvertAll((object[])o, Transport);
            if (o is Hashtable) {
                Hashtable h = new Hashtable();
                foreach (KeyValuePair<object, object> kv in (Hashtable)o) h[kv.Key] = Transport(kv.Value);
                return h;
            }
            return o;
        }
    }
}
