using Android.Graphics;
using TorriRen.UI.Views.GoogleMaps;

namespace TorriRen.Droid.Helpers
{
    [MvvmCross.Preserve(AllMembers = true)]
    public static class MapMarkerExtensions
    {
        /// <summary>
        /// The marker's icon scaled to size x size px with its status icon, at half that size,
        /// over the bottom-right corner. A marker without a readable icon gets a transparent
        /// size x size icon, so the map always has a bitmap to show. The caller owns the result.
        /// </summary>
        public static Bitmap GenerateImageIcon(this MapMarker marker, int size)
        {
            var icon = Bitmap.CreateBitmap(size, size, Bitmap.Config.Argb8888);
            var canvas = new Canvas(icon);

            DrawScaled(canvas, marker.Icon, size, 0);
            // Drawn second, so the status icon lies over the marker icon.
            DrawScaled(canvas, marker.SubIcon, size / 2, size - size / 2);

            return icon;
        }

        private static void DrawScaled(Canvas canvas, byte[] image, int size, int offset)
        {
            if (image == null)
            {
                return;
            }

            using (var decoded = BitmapFactory.DecodeByteArray(image, 0, image.Length))
            {
                if (decoded == null)
                {
                    return;
                }

                using (var scaled = Bitmap.CreateScaledBitmap(decoded, size, size, true))
                {
                    canvas.DrawBitmap(scaled, offset, offset, null);
                }
            }
        }
    }
}
