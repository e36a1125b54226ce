// Stand-in for Mono.Android (not served here): Color, Bitmap (plain ARGB pixels), BitmapFactory (PNG size from the header) and Canvas.
using System;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int _argb;

        public Color(int r, int g, int b, int a)
        {
            _argb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public static implicit operator int(Color color) => color._argb;
    }

    public class Paint : Java.Lang.Object
    {
    }

    public class Bitmap : Java.Lang.Object
    {
        public enum Config
        {
            Argb8888
        }

        private readonly int[] _pixels;

        private Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
            _pixels = new int[width * height];
        }

        public int Width { get; }
        public int Height { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height);

        /// <summary>Nearest-neighbour scaling.</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            // The filter flag is ignored, whereas the platform filters the result when it is true.
            var bitmap = new Bitmap(dstWidth, dstHeight);
            for (int y = 0; y < dstHeight; y++)
            {
                for (int x = 0; x < dstWidth; x++)
                {
                    bitmap._pixels[y * dstWidth + x] = src.GetPixel(x * src.Width / dstWidth, y * src.Height / dstHeight);
                }
            }

            return bitmap;
        }

        public void EraseColor(int color) => Array.Fill(_pixels, color);

        /// <summary>
        /// Coordinates are not checked here, so an x past Width reads from the next row instead of
        /// throwing as the platform's GetPixel does. SetPixel behaves the same way.
        /// </summary>
        public int GetPixel(int x, int y) => _pixels[y * Width + x];

        public void SetPixel(int x, int y, int color) => _pixels[y * Width + x] = color;
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Reads a PNG's size from its IHDR chunk; the pixels are left transparent (no decoding).
        /// Returns null for data that is not a PNG, as the platform does for undecodable data.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data == null || length < 24 || !data.AsSpan(offset, 8).SequenceEqual(signature))
            {
                return null;
            }

            int width = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(offset + 16, 4));
            int height = System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(offset + 20, 4));
            return width > 0 && height > 0 ? Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888) : null;
        }
    }

    public class Canvas : Java.Lang.Object
    {
        private readonly Bitmap _bitmap;

        public Canvas(Bitmap bitmap)
        {
            _bitmap = bitmap;
        }

        /// <summary>Draws the bitmap over the canvas (source over), clipped to the canvas.</summary>
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            // The paint is ignored, so its alpha and filters have no effect, unlike on the
            // platform.
            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    int dx = x + (int)left, dy = y + (int)top;
                    if (dx >= 0 && dy >= 0 && dx < _bitmap.Width && dy < _bitmap.Height)
                    {
                        _bitmap.SetPixel(dx, dy, Over(bitmap.GetPixel(x, y), _bitmap.GetPixel(dx, dy)));
                    }
                }
            }
        }

        private static int Over(int src, int dst)
        {
            double sa = (uint)src >> 24, da = (uint)dst >> 24;
            double a = sa + da * (255 - sa) / 255;
            if (a == 0)
            {
                return 0;
            }

            int Channel(int shift) => (int)Math.Round((((src >> shift) & 0xFF) * sa + ((dst >> shift) & 0xFF) * da * (255 - sa) / 255) / a);
            return ((int)Math.Round(a) << 24) | (Channel(16) << 16) | (Channel(8) << 8) | Channel(0);
        }
    }
}
