// Stand-in for AndroidX (Xamarin.AndroidX.Core, .SwipeRefreshLayout; not served here): CompoundButtonCompat and SwipeRefreshLayout.
using Android.Content;
using Android.Content.Res;
using Android.Widget;

namespace AndroidX.Core.Content
{
    // Only the namespace is imported by the project.
    internal static class NamespaceMarker { }
}

namespace AndroidX.Core.Widget
{
    public static class CompoundButtonCompat
    {
        public static void SetButtonTintList(CompoundButton button, ColorStateList tint)
        {
            button.ButtonTintList = tint;
        }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    /// <summary>The pull-to-refresh wrapper; Refreshing is whether its spinner shows.</summary>
    public class SwipeRefreshLayout : FrameLayout
    {
        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public bool Refreshing { get; set; }
    }
}
