/*
 * Replaces the standard Android list view renderer so that changes to IsRefreshing are applied to
 * the SwipeRefreshLayout around the list through a posted action, instead of by the base renderer.
 * OnElementChanged takes the native list's parent as that layout. OnElementPropertyChanged sends
 * IsRefreshing to UpdateIsRefreshing and passes every other property to the base. Dispose drops
 * the layout reference.
 */
using Android.Content;
using AndroidX.SwipeRefreshLayout;
using AndroidX.SwipeRefreshLayout.Widget;
using TorriRen.Droid.Renderers;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.ListView), typeof(ExtendedListViewRenderer))]

namespace TorriRen.Droid.Renderers
{
    /// <summary>
    /// https://forums.xamarin.com/discussion/52949/pull-to-refresh-forcing-refresh-to-stay-open
    /// </summary>
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class ExtendedListViewRenderer : ListViewRenderer
    {
        /// <summary>
        /// Native refresh layout around the list. It is set in OnElementChanged and cleared on
        /// dispose; while it is null, refresh state changes are ignored.
        /// </summary>
        SwipeRefreshLayout _refreshLayout;

        public ExtendedListViewRenderer(Context context) : base(context)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _refreshLayout = null;
            }

            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);

            // The explicit cast expects the base renderer to have placed the list control inside a
            // SwipeRefreshLayout; any other parent type throws InvalidCastException here.
            _refreshLayout = (SwipeRefreshLayout)Control.Parent;
        }

        protected override void OnElementPropertyChanged(object sender,
                                                         System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Xamarin.Forms.ListView.IsRefreshingProperty.PropertyName)
            {
                // IsRefreshing is not forwarded to the base, so the posted update below is the
                // only thing that sets the spinner for this property.
                UpdateIsRefreshing();
            }
            else
            {
                base.OnElementPropertyChanged(sender, e);
            }
        }

        protected void UpdateIsRefreshing()
        {
            if (_refreshLayout == null)
            {
                return;
            }
            // The value is read now, before posting, so the posted action applies the state as it
            // was at the time of the change.
            bool currentIsRefreshing = Element.IsRefreshing;

            _refreshLayout.Post(() =>
            {
                // Checked again because Dispose can clear the field between posting and running.
                if (_refreshLayout != null)
                {
                    _refreshLayout.Refreshing = currentIsRefreshing;
                }
            });
        }
    }
}
