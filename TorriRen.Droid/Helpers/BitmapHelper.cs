using Android.Graphics;

namespace TorriRen.Droid.Helpers
{
    [MvvmCross.Preserve(AllMembers = true)]
    public static class BitmapHelper
    {
        /// <summary>
        /// A new bitmap of the given pixel size filled with one colour; the caller owns and
        /// disposes it.
        /// </summary>
        public static Bitmap BitmapWithPixelSize(int width, int height, Color color)
        {
            var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            bitmap.EraseColor(color);
            return bitmap;
        }
    }
}
