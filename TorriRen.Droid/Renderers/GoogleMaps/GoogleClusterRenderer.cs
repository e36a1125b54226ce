using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Com.Google.Maps.Android.Clustering;
using Com.Google.Maps.Android.Clustering.View;

namespace TorriRen.Droid.Renderers.GoogleMaps
{
    /// <summary>
    /// Shows each item with its own icon, title and snippet, and keeps the last selected marker's
    /// info window open whenever that item is shown on its own.
    /// </summary>
    [MvvmCross.PreserveAttribute(AllMembers = true)]
    public class GoogleClusterRenderer : DefaultClusterRenderer
    {
        private readonly GoogleMap _map;

        /// <summary>
        /// The markers last rendered for each item id; a marker removed by a later reclustering
        /// opens no info window.
        /// </summary>
        private readonly Dictionary<Guid, Marker> _itemMarkers = new Dictionary<Guid, Marker>();

        private Guid _lastSelectedMarkerId;

        private float _zoomLevel;

        public GoogleClusterRenderer(Context context, GoogleMap map, ClusterManager clusterManager)
            : base(context, map, clusterManager)
        {
            _map = map;
            RefreshZoomLevel();
        }

        /// <summary>
        /// Setting it opens that item's info window now if the item is shown on its own, and
        /// again each time it is rendered on its own.
        /// </summary>
        public Guid LastSelectedMarkerId
        {
            get => _lastSelectedMarkerId;
            set
            {
                _lastSelectedMarkerId = value;
                if (_itemMarkers.TryGetValue(value, out var marker))
                {
                    marker.ShowInfoWindow();
                }
            }
        }

        /// <summary>
        /// Caches the map's zoom; called while the camera moves, so the next clustering uses the
        /// zoom the camera is heading to.
        /// </summary>
        public void RefreshZoomLevel()
        {
            _zoomLevel = _map.CameraPosition.Zoom;
        }

        /// <summary>
        /// At the map's maximum zoom clusters split, so every item, including a selected one, can
        /// show its info window.
        /// </summary>
        protected override bool ShouldRenderAsCluster(ICluster cluster)
        {
            return _zoomLevel < _map.MaxZoomLevel && base.ShouldRenderAsCluster(cluster);
        }

        protected override void OnBeforeClusterItemRendered(Java.Lang.Object item, MarkerOptions markerOptions)
        {
            base.OnBeforeClusterItemRendered(item, markerOptions);

            if (item is GoogleClusterItem clusterItem)
            {
                markerOptions.SetTitle(clusterItem.Title);
                markerOptions.SetSnippet(clusterItem.Snippet);
                if (clusterItem.Icon != null)
                {
                    markerOptions.SetIcon(BitmapDescriptorFactory.FromBitmap(clusterItem.Icon));
                }
            }
        }

        protected override void OnClusterItemRendered(Java.Lang.Object item, Marker marker)
        {
            base.OnClusterItemRendered(item, marker);

            if (item is GoogleClusterItem clusterItem)
            {
                _itemMarkers[clusterItem.Id] = marker;
                if (clusterItem.Id == _lastSelectedMarkerId)
                {
                    marker.ShowInfoWindow();
                }
            }
        }
    }
}
