// Stand-in for Unity's UnityEngine.ImageConversion: EncodeToPNG writes a real PNG stream of the
// texture's pixels (zlib-compressed rows, top row first).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static partial class ImageConversion
    {
        /// <summary>
        /// Unlike Unity, which refuses a texture whose pixels are not readable from script, this
        /// stub has no readability check and encodes any texture.
        /// </summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            var hasAlpha = tex.format != TextureFormat.RGB24;
            return Png.Encode(tex.width, tex.height, tex.Pixels, hasAlpha);
        }
    }

    /// <summary>A small PNG writer: 8 bits per channel, RGB or RGBA, no filtering.</summary>
    internal static class Png
    {
        private static readonly uint[] crcTable = MakeCrcTable();

        /// <summary>pixels run row by row from the bottom, as Unity stores them.</summary>
        internal static byte[] Encode(int width, int height, Color32[] pixels, bool hasAlpha)
        {
            var channels = hasAlpha ? 4 : 3;
            var raw = new byte[height * (1 + width * channels)];
            var i = 0;
            for (var row = height - 1; row >= 0; row--)
            {
                raw[i++] = 0; // filter type: none
                for (var x = 0; x < width; x++)
                {
                    var p = pixels[row * width + x];
                    raw[i++] = p.r;
                    raw[i++] = p.g;
                    raw[i++] = p.b;
                    if (hasAlpha) raw[i++] = p.a;
                }
            }

            byte[] compressed;
            using (var buffer = new MemoryStream())
            {
                using (var z = new ZLibStream(buffer, CompressionLevel.Optimal, true))
                {
                    z.Write(raw, 0, raw.Length);
                }
                compressed = buffer.ToArray();
            }

            using var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8; // bit depth
            header[9] = (byte)(hasAlpha ? 6 : 2); // colour type: RGBA or RGB
            header[10] = 0; // compression
            header[11] = 0; // filter method
            header[12] = 0; // no interlace
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed);
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            var length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            s.Write(length, 0, 4);
            var typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(typeBytes, 0, 4);
            s.Write(data, 0, data.Length);
            var crc = 0xFFFFFFFFu;
            crc = UpdateCrc(crc, typeBytes);
            crc = UpdateCrc(crc, data);
            var crcBytes = new byte[4];
            WriteBigEndian(crcBytes, 0, crc ^ 0xFFFFFFFFu);
            s.Write(crcBytes, 0, 4);
        }

        private static void WriteBigEndian(byte[] b, int offset, uint v)
        {
            b[offset] = (byte)(v >> 24);
            b[offset + 1] = (byte)(v >> 16);
            b[offset + 2] = (byte)(v >> 8);
            b[offset + 3] = (byte)v;
        }

        private static uint UpdateCrc(uint crc, byte[] data)
        {
            foreach (var b in data) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        private static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                var c = n;
                for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }
    }
}
