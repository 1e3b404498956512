// Part of the engine stand-in: stands in for the engine's textures (Texture, Texture2D with real pixel data,
// RenderTexture, Cubemap and their enums). EncodeToJPG/LoadImage use the stand-in's own plain format
// ("TEX0", width, height, RGB bytes), not an image codec.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum FilterMode { Bilinear = 1 }

    public class Texture : Object
    {
        internal int mWidth, mHeight;
        public int width => mWidth;
        public int height => mHeight;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    /// <summary>Pixels row by row from the bottom row up, as the engine's GetPixels order.</summary>
    public sealed class Texture2D : Texture
    {
        Color[] mPixels;
        static Texture2D sWhite, sBlack;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) => allocate(width, height, Color.white);

        void allocate(int w, int h, Color fill)
        {
            mWidth = w;
            mHeight = h;
            mPixels = new Color[w * h];
            Array.Fill(mPixels, fill);
        }

        public static Texture2D whiteTexture => sWhite ??= new Texture2D(4, 4) { name = "UnityWhite" };
        public static Texture2D blackTexture
        {
            get
            {
                if (sBlack == null) { sBlack = new Texture2D(4, 4) { name = "UnityBlack" }; Array.Fill(sBlack.mPixels, new Color(0f, 0f, 0f, 0f)); }
                return sBlack;
            }
        }

        public void Apply() { }

        internal Color GetPixel(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp) { x = Mathf.Clamp(x, 0, mWidth - 1); y = Mathf.Clamp(y, 0, mHeight - 1); }
            else { x = ((x % mWidth) + mWidth) % mWidth; y = ((y % mHeight) + mHeight) % mHeight; }
            return mPixels[y * mWidth + x];
        }

        public void SetPixel(int x, int y, Color c)
        {
            if (x >= 0 && y >= 0 && x < mWidth && y < mHeight) mPixels[y * mWidth + x] = c;
        }

        /// <summary>Bilinear sample at normalized coordinates (texel centres at (i + 0.5) / size).</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * mWidth - 0.5f, y = v * mHeight - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(bottom, top, fy);
        }

        public Color32[] GetPixels32() => Array.ConvertAll(mPixels, c => (Color32)c);

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != mPixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, mPixels, mPixels.Length);
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != mPixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < mPixels.Length; i++) mPixels[i] = colors[i];
        }

        /// <summary>New size; the content is undefined in the engine, blank here.</summary>
        public bool Resize(int width, int height)
        {
            allocate(width, height, Color.white);
            return true;
        }

        /// <summary>Copies from the active render target; nothing is ever rendered, so the rect reads as cleared (transparent black).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, new Color(0f, 0f, 0f, 0f));
        }

        /// <summary>The stand-in's plain image bytes: "TEX0", width, height, then RGB bytes (no alpha, as JPG).</summary>
        public byte[] EncodeToJPG(int quality)
        {
            using var ms = new MemoryStream();
            using var w = new BinaryWriter(ms);
            w.Write(new[] { (byte)'T', (byte)'E', (byte)'X', (byte)'0' });
            w.Write(mWidth);
            w.Write(mHeight);
            foreach (Color32 c in GetPixels32()) { w.Write(c.r); w.Write(c.g); w.Write(c.b); }
            w.Flush();
            return ms.ToArray();
        }

        /// <summary>Loads bytes made by EncodeToJPG, resizing the texture; false for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 12 || data[0] != 'T' || data[1] != 'E' || data[2] != 'X' || data[3] != '0') return false;
            int w = BitConverter.ToInt32(data, 4), h = BitConverter.ToInt32(data, 8);
            if (w <= 0 || h <= 0 || data.Length < 12 + (long)w * h * 3) return false;
            allocate(w, h, Color.white);
            for (int i = 0; i < w * h; i++) mPixels[i] = new Color32(data[12 + i * 3], data[13 + i * 3], data[14 + i * 3], 255);
            return true;
        }

        internal override Object cloneInternal()
        {
            var copy = (Texture2D)base.cloneInternal();
            copy.mPixels = (Color[])mPixels.Clone();
            return copy;
        }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { mWidth = width; mHeight = height; }
        public static RenderTexture active { get; set; }
        public bool generateMips { get; set; } = true;
    }

    public sealed class Cubemap : Texture
    {
        internal Cubemap() { }
    }
}
