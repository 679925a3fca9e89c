// Stand-in for Unity's engine: Texture, Texture2D (sizes from image headers, kept bytes, RGBA pixels, PNG encoding), TextureFormat, Sprite, Font.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5, ETC2_RGBA8 = 47 }

    public class Texture : Object
    {
        protected int m_Width, m_Height;
        public virtual int width { get { return m_Width; } }
        public virtual int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;      // allocated on first pixel access
        byte[] m_Encoded;        // the image bytes last loaded, while the pixels are untouched since
        Color32 m_Fill;

        public Texture2D() : this(1, 1) { }   // blank placeholder (Resources.Load)
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = Math.Max(1, width); m_Height = Math.Max(1, height); format = textureFormat;
        }

        public TextureFormat format { get; private set; }

        static Texture2D s_WhiteTexture;
        public static Texture2D whiteTexture   // one shared texture, as the engine's built-in one
        {
            get
            {
                if (s_WhiteTexture == null) { s_WhiteTexture = new Texture2D(4, 4); s_WhiteTexture.m_Fill = new Color32(255, 255, 255, 255); s_WhiteTexture.name = "UnityWhite"; }
                return s_WhiteTexture;
            }
        }

        // Reads the size from a PNG or JPEG header and keeps the bytes (no pixel decoding).
        public bool LoadImage(byte[] data)
        {
            int w, h;
            // Data that is neither PNG nor JPEG returns false and leaves the texture as it was,
            // where Unity swaps in a small error image.
            if (!ImageSize(data, out w, out h)) return false;
            // The format stays as set and the pixels read back as transparent black until set,
            // where Unity decodes the image and changes the format.
            m_Width = w; m_Height = h; m_Pixels = null; m_Fill = default(Color32); m_Encoded = data;
            return true;
        }

        /// <summary>
        /// The mip level is ignored; the full-size pixels come back for any level.
        /// </summary>
        public Color32[] GetPixels32(int miplevel) { return (Color32[])Pixels.Clone(); }
        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != m_Width * m_Height) throw new ArgumentException("Texture2D.SetPixels32: array size does not match texture size");
            m_Pixels = (Color32[])colors.Clone(); m_Encoded = null;
        }
        /// <summary>
        /// Does nothing here: set pixels are read and encoded at once, with no upload as in Unity.
        /// </summary>
        public void Apply() { }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            m_Width = Math.Max(1, width); m_Height = Math.Max(1, height); this.format = format; m_Pixels = null; m_Encoded = null;
            return true;
        }

        /// <summary>
        /// A texture loaded from a PNG gives back its loaded bytes unchanged; Unity encodes its
        /// decoded pixels.
        /// </summary>
        public byte[] EncodeToPNG() { return IsPng(m_Encoded) ? (byte[])m_Encoded.Clone() : Png(); }
        // The kept JPEG bytes if loaded from a JPEG; otherwise the pixels as PNG (no JPEG encoder here; LoadImage reads both).
        public byte[] EncodeToJPG(int quality) { return m_Encoded != null && !IsPng(m_Encoded) ? (byte[])m_Encoded.Clone() : Png(); }

        Color32[] Pixels
        {
            get
            {
                if (m_Pixels == null) { m_Pixels = new Color32[m_Width * m_Height]; for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = m_Fill; }
                return m_Pixels;
            }
        }

        static bool IsPng(byte[] d) { return d != null && d.Length > 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G'; }
        static int BE16(byte[] d, int i) { return (d[i] << 8) | d[i + 1]; }
        static int BE32(byte[] d, int i) { return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]; }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (IsPng(d)) { w = BE32(d, 16); h = BE32(d, 20); return w > 0 && h > 0; }
            if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte m = d[i + 1];
                if (m == 0xFF) { i++; continue; }
                if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                { h = BE16(d, i + 5); w = BE16(d, i + 7); return w > 0 && h > 0; }
                i += 2 + BE16(d, i + 2);
            }
            return false;
        }

        // RGBA8 PNG of the pixels, rows top-down (Unity keeps row 0 at the bottom).
        byte[] Png()
        {
            Color32[] px = Pixels;
            byte[] raw = new byte[m_Height * (1 + m_Width * 4)];
            int k = 0;
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw[k++] = 0;
                for (int x = 0; x < m_Width; x++) { Color32 c = px[y * m_Width + x]; raw[k++] = c.r; raw[k++] = c.g; raw[k++] = c.b; raw[k++] = c.a; }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
            MemoryStream o = new MemoryStream();
            o.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] ihdr = new byte[13];
            Put32(ihdr, 0, m_Width); Put32(ihdr, 4, m_Height); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(o, "IHDR", ihdr); Chunk(o, "IDAT", z.ToArray()); Chunk(o, "IEND", new byte[0]);
            return o.ToArray();
        }
        static void Put32(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
        static void Chunk(Stream o, string type, byte[] data)
        {
            byte[] head = new byte[8];
            Put32(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            o.Write(head, 0, 8); o.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int j = 0; j < 8; j++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            byte[] c = new byte[4]; Put32(c, 0, (int)~crc); o.Write(c, 0, 4);
        }
    }

    public class Sprite : Object
    {
        public Sprite() { }   // blank placeholder (Resources.Load)
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot is dropped, while Unity keeps it on the sprite.
            return new Sprite { texture = texture, textureRect = rect, name = "" };
        }
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }
    }

    public class Font : Object { }
}
