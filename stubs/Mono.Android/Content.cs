// Stand-in for Mono.Android (not served here): Context, its Resources with the display metrics, and ColorStateList.
using Android.Content.Res;
using Android.Util;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public virtual Resources Resources => Resources.System;
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>A 360 x 640 dp phone at density 2.</summary>
        public static Resources System { get; } = new Resources();

        /// <summary>
        /// Fixed at 720 x 1280 pixels and density 2, unlike Android, which reports the real
        /// display.
        /// </summary>
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { Density = 2f, WidthPixels = 720, HeightPixels = 1280 };
    }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors)
        {
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }
}

namespace Android
{
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int StateChecked = 16842912;
        }
    }
}
