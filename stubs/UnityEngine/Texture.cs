// Stand-in for the Unity engine's textures: Texture and Texture2D with pixels and image decoding.
using System;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        int _w, _h;
        Color[] _pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.format = format;
            Resize(width, height);
        }

        public override int width { get => _w; set { } }
        public override int height { get => _h; set { } }

        public bool Resize(int width, int height)
        {
            _w = Math.Max(0, width); _h = Math.Max(0, height);
            _pixels = new Color[_w * _h];
            for (int i = 0; i < _pixels.Length; i++) _pixels[i] = new Color(1f, 1f, 1f, 1f);
            return true;
        }

        // rows from the bottom, as the engine keeps them
        public Color[] GetPixels() => (Color[])_pixels.Clone();
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, _pixels, _pixels.Length);
        }
        public Color GetPixel(int x, int y)
        {
            if (_w == 0 || _h == 0) return Color.clear;
            x = Math.Max(0, Math.Min(_w - 1, x)); y = Math.Max(0, Math.Min(_h - 1, y));
            return _pixels[y * _w + x];
        }
        public void SetPixel(int x, int y, Color c)
        {
            if (x < 0 || y < 0 || x >= _w || y >= _h) return;
            _pixels[y * _w + x] = c;
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        // Decodes PNG/JPG bytes into this texture (size changes to the image's); false if they are no image.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            ImageResult img;
            try { img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null || img.Width <= 0 || img.Height <= 0) return false;
            _w = img.Width; _h = img.Height;
            _pixels = new Color[_w * _h];
            var d = img.Data;
            for (int y = 0; y < _h; y++)
            {
                int src = (_h - 1 - y) * _w * 4;
                for (int x = 0; x < _w; x++, src += 4)
                    _pixels[y * _w + x] = new Color(d[src] / 255f, d[src + 1] / 255f, d[src + 2] / 255f, d[src + 3] / 255f);
            }
            return true;
        }

        // What the engine shows for data that is no image: a small red square.
        internal void MakeErrorImage()
        {
            _w = 8; _h = 8;
            _pixels = new Color[64];
            for (int i = 0; i < 64; i++) _pixels[i] = Color.red;
        }
    }
}
