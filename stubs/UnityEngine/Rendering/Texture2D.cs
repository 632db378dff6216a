// Stand-in for UnityEngine.Texture2D (Unity engine): the pixels as plain state, stored and returned as set
// (Apply uploads nothing), and a real PNG encoder. The pixels sit in an immutable list, so a copy made by
// Object.Instantiate (a field copy) never shares changes.
using System;
using System.Collections.Immutable;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        int m_Width;
        int m_Height;
        ImmutableList<Color> pixels;

        // A blank placeholder: one transparent pixel.
        Texture2D() : this(1, 1) { }

        // Starts transparent black.
        public Texture2D(int width, int height)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture has out of range width / height");
            m_Width = width;
            m_Height = height;
            pixels = ImmutableList.CreateRange(new Color[width * height]);
        }

        public override int width { get { return m_Width; } }

        public override int height { get { return m_Height; } }

        // Coordinates outside the texture repeat or clamp, after the wrap mode.
        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0) return new Color(0f, 0f, 0f, 0f);
            return pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (m_Width == 0 || m_Height == 0) return;
            pixels = pixels.SetItem(Index(x, y), color);
        }

        // Row by row from the bottom left.
        public Color[] GetPixels()
        {
            var all = new Color[pixels.Count];
            pixels.CopyTo(all);
            return all;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
                throw new ArgumentException("Texture rectangle is out of bounds");
            var block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                for (int col = 0; col < blockWidth; col++)
                    block[row * blockWidth + col] = pixels[(y + row) * m_Width + x + col];
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != m_Width * m_Height)
                throw new ArgumentException("Array size must match the texture's width * height");
            pixels = ImmutableList.CreateRange(colors);
        }

        /// <summary>
        /// Empty in this stub. Unity's Apply uploads the changed pixels to the GPU and by default
        /// also recalculates the mipmaps; this stub has neither a GPU copy nor mipmaps.
        /// </summary>
        public void Apply() { }

        // An RGBA PNG of the pixels, top row first.
        public byte[] EncodeToPNG()
        {
            var raw = new byte[m_Height * (1 + m_Width * 4)];
            int at = 0;
            for (int row = m_Height - 1; row >= 0; row--)
            {
                raw[at++] = 0;
                for (int col = 0; col < m_Width; col++)
                {
                    var c = pixels[row * m_Width + col];
                    raw[at++] = ToByte(c.r);
                    raw[at++] = ToByte(c.g);
                    raw[at++] = ToByte(c.b);
                    raw[at++] = ToByte(c.a);
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)m_Width);
            WriteBigEndian(header, 4, (uint)m_Height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Mathf.Clamp(x, 0, m_Width - 1);
                y = Mathf.Clamp(y, 0, m_Height - 1);
            }
            else
            {
                x = ((x % m_Width) + m_Width) % m_Width;
                y = ((y % m_Height) + m_Height) % m_Height;
            }
            return y * m_Width + x;
        }

        static byte ToByte(float f) { return (byte)Mathf.Clamp((int)Math.Round(f * 255f), 0, 255); }

        static void WriteBigEndian(byte[] buffer, int at, uint value)
        {
            buffer[at] = (byte)(value >> 24);
            buffer[at + 1] = (byte)(value >> 16);
            buffer[at + 2] = (byte)(value >> 8);
            buffer[at + 3] = (byte)value;
        }

        static void WriteChunk(Stream png, string type, byte[] data)
        {
            var head = new byte[8];
            WriteBigEndian(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            png.Write(head, 0, 8);
            png.Write(data, 0, data.Length);
            uint crc = Crc(0xFFFFFFFFu, head, 4, 4);
            crc = Crc(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
            var tail = new byte[4];
            WriteBigEndian(tail, 0, crc);
            png.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte[] data, int start, int count)
        {
            for (int i = start; i < start + count; i++)
            {
                crc ^= data[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }
    }
}
