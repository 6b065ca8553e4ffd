// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and ImageConversion: pixels live in
// memory (nothing renders, so render targets and the screen read back as opaque black) and image
// bytes are real: PNG written with BigGustave, PNG and JPEG read with StbImageSharp.
using System;
using System.IO;
using BigGustave;
using StbImageSharp;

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
        /// <summary>
        /// mipChain is ignored and no mip levels exist.
        /// </summary>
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

        /// <summary>
        /// Unity copies source from RenderTexture.active or the screen; this stub ignores source.x,
        /// source.y and the active target, and paints the covered destination pixels opaque black.
        /// </summary>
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

        /// <summary>
        /// depth is ignored.
        /// </summary>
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
            ImageResult image;
            try { image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            int row = image.Width * 4;
            var p = new byte[row * image.Height];
            for (int y = 0; y < image.Height; y++)
                Array.Copy(image.Data, (image.Height - 1 - y) * row, p, y * row, row);
            tex.m_Width = image.Width;
            tex.m_Height = image.Height;
            tex.m_Alpha = image.SourceComp == ColorComponents.RedGreenBlueAlpha || image.SourceComp == ColorComponents.GreyAlpha;
            tex.m_Pixels = p;
            return true;
        }
    }
}
