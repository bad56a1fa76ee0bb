// Stand-in for the Unity engine's textures: Texture and Texture2D with pixels and image decoding.
using System;
using StbImageSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; }
        public virtual int height { get; }
    }

    public class Texture2D : Texture
    {
        int _w, _h;
        Color[] _pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        public override int width => _w;
        public override int height => _h;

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
        public void Apply() { }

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
