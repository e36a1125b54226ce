// Stand-in for Mono.Android (not served here): Context, its Resources with the display metrics, and ColorStateList.
using System.Linq;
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
        /// <summary>A 360 x 640 dp phone at density 2; the phone may change the metrics.</summary>
        public static Resources System { get; } = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { Density = 2f, WidthPixels = 720, HeightPixels = 1280 };
    }

    public class ColorStateList : Java.Lang.Object
    {
        private readonly int[][] _states;
        private readonly int[] _colors;

        public ColorStateList(int[][] states, int[] colors)
        {
            _states = states;
            _colors = colors;
        }

        /// <summary>The colour of the first spec the state set matches (a negative id means "not in the set").</summary>
        public int GetColorForState(int[] stateSet, int defaultColor)
        {
            for (int i = 0; i < _states.Length; i++)
            {
                if (_states[i].All(s => s < 0 ? !stateSet.Contains(-s) : stateSet.Contains(s)))
                {
                    return _colors[i];
                }
            }

            return defaultColor;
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
