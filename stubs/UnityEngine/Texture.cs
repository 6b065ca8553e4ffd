// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and ImageConversion: pixels live in
// memory (nothing renders, so render targets and the screen read back as opaque black) and PNG
// bytes are real, written and read with BigGustave.
using System;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32, RGB24 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        internal bool m_Alpha;
        internal byte[] m_Pixels; // RGBA, bottom row first, allocated on first use

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_Alpha = format != TextureFormat.RGB24;
        }

        internal byte[] pixels
        {
            get { return m_Pixels ?? (m_Pixels = new byte[m_Width * m_Height * 4]); }
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            byte[] p = pixels;
            for (int y = Math.Max(destY, 0); y < Math.Min(destY + (int)source.height, m_Height); y++)
                for (int x = Math.Max(destX, 0); x < Math.Min(destX + (int)source.width, m_Width); x++)
                {
                    int i = (y * m_Width + x) * 4;
                    p[i] = p[i + 1] = p[i + 2] = 0;
                    p[i + 3] = 255;
                }
        }

        // Uploads to the graphics card in the engine; the pixels here are already final.
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            PngBuilder builder = PngBuilder.Create(tex.width, tex.height, tex.m_Alpha);
            byte[] p = tex.pixels;
            for (int y = 0; y < tex.height; y++)
                for (int x = 0; x < tex.width; x++)
                {
                    int i = (y * tex.width + x) * 4;
                    builder.SetPixel(new Pixel(p[i], p[i + 1], p[i + 2], tex.m_Alpha ? p[i + 3] : (byte)255, false), x, tex.height - 1 - y);
                }
            return builder.Save();
        }

        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            Png png;
            try { png = Png.Open(data); }
            catch (Exception) { return false; }
            var p = new byte[png.Width * png.Height * 4];
            for (int y = 0; y < png.Height; y++)
                for (int x = 0; x < png.Width; x++)
                {
                    Pixel c = png.GetPixel(x, png.Height - 1 - y);
                    int i = (y * png.Width + x) * 4;
                    p[i] = c.R; p[i + 1] = c.G; p[i + 2] = c.B; p[i + 3] = c.A;
                }
            tex.m_Width = png.Width;
            tex.m_Height = png.Height;
            tex.m_Alpha = png.HasAlphaChannel;
            tex.m_Pixels = p;
            return true;
        }
    }
}
