// Stand-in for UnityEngine.Networking.NetworkReader (UNet): reads back, in order, what a NetworkWriter wrote
// (see NetworkWriter for the binary form), and messages through their Deserialize.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        readonly byte[] buffer;
        int position;

        public NetworkReader(byte[] buffer)
        {
            this.buffer = buffer ?? new byte[0];
        }

        byte ReadByte()
        {
            if (position >= buffer.Length) throw new IndexOutOfRangeException("NetworkReader: read past the end of the data (" + buffer.Length + " bytes)");
            return buffer[position++];
        }

        public int ReadInt32()
        {
            uint v = ReadByte();
            v |= (uint)ReadByte() << 8;
            v |= (uint)ReadByte() << 16;
            v |= (uint)ReadByte() << 24;
            return (int)v;
        }

        float ReadSingle() { return BitConverter.Int32BitsToSingle(ReadInt32()); }

        public uint ReadPackedUInt32()
        {
            uint first = ReadByte();
            if (first <= 240) return first;
            if (first <= 248) return 240 + 256 * (first - 241) + ReadByte();
            if (first == 249) return 2288 + 256 * (uint)ReadByte() + ReadByte();
            if (first == 250) return (uint)ReadByte() << 16 | (uint)ReadByte() << 8 | ReadByte();
            if (first == 251) return (uint)ReadByte() << 24 | (uint)ReadByte() << 16 | (uint)ReadByte() << 8 | ReadByte();
            throw new FormatException("NetworkReader: bad packed value marker " + first);
        }

        public string ReadString()
        {
            uint length = ReadPackedUInt32();
            // UNet's ReadString reads a two-byte length and returns an empty string for zero. This
            // stub reads a packed count one above the byte count (6 means 5 bytes) and returns
            // null for zero.
            if (length == 0) return null;
            int count = (int)(length - 1);
            if (count > buffer.Length - position) throw new IndexOutOfRangeException("NetworkReader: string of " + count + " bytes runs past the end of the data");
            string value = Encoding.UTF8.GetString(buffer, position, count);
            position += count;
            return value;
        }

        public Color ReadColor()
        {
            float r = ReadSingle();
            float g = ReadSingle();
            float b = ReadSingle();
            float a = ReadSingle();
            return new Color(r, g, b, a);
        }

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var message = new TMsg();
            message.Deserialize(this);
            return message;
        }
    }
}
