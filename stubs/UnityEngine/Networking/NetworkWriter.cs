// Stand-in for UnityEngine.Networking.NetworkWriter (UNet): writes values into a growing byte buffer, in the
// binary form that NetworkReader reads back. Fixed-size values are little-endian; WritePackedUInt32 takes one to
// five bytes (the smaller the value, the fewer bytes); a string is its packed length plus one (0 for null),
// then its UTF-8 bytes.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        readonly List<byte> buffer = new List<byte>();

        public NetworkWriter() { }

        public byte[] ToArray() { return buffer.ToArray(); }

        void WriteByte(byte value) { buffer.Add(value); }

        public void Write(int value)
        {
            uint v = (uint)value;
            WriteByte((byte)v);
            WriteByte((byte)(v >> 8));
            WriteByte((byte)(v >> 16));
            WriteByte((byte)(v >> 24));
        }

        void Write(float value) { Write(BitConverter.SingleToInt32Bits(value)); }

        // 0..240: one byte; up to 2287: 241..248 then one byte; up to 67823: 249 then two bytes;
        // up to 2^24-1: 250 then three bytes; anything larger: 251 then four bytes (big-endian after the marker).
        public void WritePackedUInt32(uint value)
        {
            if (value <= 240)
            {
                WriteByte((byte)value);
            }
            else if (value <= 2287)
            {
                WriteByte((byte)((value - 240) / 256 + 241));
                WriteByte((byte)((value - 240) % 256));
            }
            else if (value <= 67823)
            {
                WriteByte(249);
                WriteByte((byte)((value - 2288) / 256));
                WriteByte((byte)((value - 2288) % 256));
            }
            else if (value <= 16777215)
            {
                WriteByte(250);
                WriteByte((byte)(value >> 16));
                WriteByte((byte)(value >> 8));
                WriteByte((byte)value);
            }
            else
            {
                WriteByte(251);
                WriteByte((byte)(value >> 24));
                WriteByte((byte)(value >> 16));
                WriteByte((byte)(value >> 8));
                WriteByte((byte)value);
            }
        }

        public void Write(string value)
        {
            if (value == null)
            {
                WritePackedUInt32(0);
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            WritePackedUInt32((uint)bytes.Length + 1);
            buffer.AddRange(bytes);
        }

        public void Write(Color value)
        {
            Write(value.r);
            Write(value.g);
            Write(value.b);
            Write(value.a);
        }
    }
}
