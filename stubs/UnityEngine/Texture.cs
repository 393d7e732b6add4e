// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture: sizes and settings, no pixels drawn.
// Texture2D keeps the image bytes it loads; its size comes from the PNG's IHDR header.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int w = 1, h = 1;

        public int width => w;
        public int height => h;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public class RenderTexture : Texture
    {
    }

    public class Texture2D : Texture
    {
        byte[] image;

        internal Texture2D() { }
        public Texture2D(int width, int height) { w = width; h = height; }
        /// <summary>
        /// Format and mipmap are ignored here.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        /// <summary>
        /// Does nothing here; Unity uploads the pixel changes to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps) { }

        /// <summary>
        /// Only a PNG header is read here, so JPEG data fails. Unity decodes both PNG and JPEG into
        /// pixels.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            // PNG: 8-byte signature, then the IHDR chunk whose data starts with big-endian width and height.
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[12] != (byte)'I' || data[15] != (byte)'R')
            {
                w = h = 8;   // Unity shows a failed load as an 8x8 image
                image = null;
                return false;
            }
            w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            image = data;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            // Returns the loaded bytes unchanged; Unity encodes the texture's current pixels.
            if (image != null) return image;
            // A blank (transparent) RGBA image of this size.
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + w * 4];
                for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            BE(ihdr, 0, w); BE(ihdr, 4, h);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BE(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            BE(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            byte[] c = new byte[4];
            BE(c, 0, (int)~crc);
            s.Write(c, 0, 4);
        }
    }
}
