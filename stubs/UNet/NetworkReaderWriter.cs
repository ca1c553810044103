// Stand-in for UNET's NetworkReader and NetworkWriter (UnityEngine.Networking, outside library): a working little-endian binary reader and writer over a byte array, with packed unsigned ints and length-prefixed UTF-8 strings.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        byte[] m_buf = new byte[64];
        int m_pos;

        public byte[] ToArray()
        {
            byte[] r = new byte[m_pos];
            Buffer.BlockCopy(m_buf, 0, r, 0, m_pos);
            return r;
        }

        public byte[] AsArray() { return m_buf; }

        public void Write(byte value)
        {
            if (m_pos == m_buf.Length) Array.Resize(ref m_buf, m_buf.Length * 2);
            m_buf[m_pos++] = value;
        }

        public void Write(bool value) { Write((byte)(value ? 1 : 0)); }
        public void Write(ushort value) { Write((byte)value); Write((byte)(value >> 8)); }
        public void Write(int value) { Write((uint)value); }
        public void Write(uint value) { for (int i = 0; i < 4; i++) Write((byte)(value >> (8 * i))); }
        public void Write(float value) { Write((uint)BitConverter.SingleToInt32Bits(value)); }

        public void Write(string value)
        {
            if (value == null) { Write((ushort)0); return; }
            byte[] b = Encoding.UTF8.GetBytes(value);
            Write((ushort)b.Length);
            Write(b, b.Length);
        }

        public void Write(byte[] buffer, int count)
        {
            for (int i = 0; i < count; i++) Write(buffer[i]);
        }

        public void WriteBytesAndSize(byte[] buffer, int count)
        {
            if (buffer == null || count == 0) { Write((ushort)0); return; }
            Write((ushort)count);
            Write(buffer, count);
        }

        public void WritePackedUInt32(uint value)
        {
            // Values go out seven bits per byte with a high continuation bit, so 300 becomes 0xAC
            // 0x02. UNET's packed format is different: values up to 240 take one byte and the
            // first byte's range gives the length, so these bytes don't match real UNET data.
            while (value >= 0x80) { Write((byte)(value | 0x80)); value >>= 7; }
            Write((byte)value);
        }
    }

    public class NetworkReader
    {
        readonly byte[] m_buf;
        int m_pos;

        public NetworkReader(byte[] buffer) { m_buf = buffer; }

        public byte ReadByte()
        {
            if (m_pos >= m_buf.Length) throw new IndexOutOfRangeException("NetworkReader:ReadByte out of range");
            return m_buf[m_pos++];
        }

        public bool ReadBoolean() { return ReadByte() == 1; }
        public ushort ReadUInt16() { return (ushort)(ReadByte() | (ReadByte() << 8)); }
        public uint ReadUInt32() { uint v = 0; for (int i = 0; i < 4; i++) v |= (uint)ReadByte() << (8 * i); return v; }
        public int ReadInt32() { return (int)ReadUInt32(); }
        public float ReadSingle() { return BitConverter.Int32BitsToSingle((int)ReadUInt32()); }

        public string ReadString()
        {
            int n = ReadUInt16();
            if (n == 0) return "";
            string s = Encoding.UTF8.GetString(m_buf, m_pos, n);
            m_pos += n;
            return s;
        }

        public byte[] ReadBytesAndSize()
        {
            int n = ReadUInt16();
            byte[] r = new byte[n];
            for (int i = 0; i < n; i++) r[i] = ReadByte();
            return r;
        }

        public uint ReadPackedUInt32()
        {
            uint v = 0;
            for (int shift = 0; shift < 35; shift += 7) {
                byte b = ReadByte();
                v |= (uint)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return v;
            }
            throw new IndexOutOfRangeException("ReadPackedUInt32() failure");
        }
    }
}
