// Stand-in for Xamarin.Google.Maps.Utils clustering (not served here): ClusterManager groups nearby items and its renderer puts them on the map as markers.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Com.Google.Maps.Android.Clustering.View;

namespace Com.Google.Maps.Android.Clustering
{
    public interface IClusterItem
    {
        LatLng Position { get; }
        string Title { get; }
        string Snippet { get; }
    }

    public interface ICluster
    {
        LatLng Position { get; }
        int Size { get; }
        ICollection<Java.Lang.Object> Items { get; }
    }

    internal class StaticCluster : ICluster
    {
        public StaticCluster(LatLng position)
        {
            Position = position;
        }

        public LatLng Position { get; }
        public int Size => Items.Count;
        public ICollection<Java.Lang.Object> Items { get; } = new List<Java.Lang.Object>();
    }

    public class ClusterManager : Java.Lang.Object
    {
        public interface IOnClusterItemInfoWindowClickListener { void OnClusterItemInfoWindowClick(Java.Lang.Object item); }
        public interface IOnClusterClickListener { bool OnClusterClick(ICluster cluster); }

        /// <summary>Items closer than this many dp on screen (at the current zoom) form one cluster.</summary>
        private const double ClusterSpanDp = 100;

        private readonly GoogleMap _map;
        private readonly List<Java.Lang.Object> _items = new List<Java.Lang.Object>();
        private IClusterRenderer _renderer;
        private float? _clusteredZoom;

        public ClusterManager(Context context, GoogleMap map)
        {
            _map = map;
            _renderer = new DefaultClusterRenderer(context, map, this);
        }

        internal IOnClusterItemInfoWindowClickListener ItemInfoWindowClickListener { get; private set; }
        internal IOnClusterClickListener ClusterClickListener { get; private set; }

        public IClusterRenderer Renderer
        {
            get => _renderer;
            // Only the old renderer's markers are removed here. The new renderer draws nothing
            // until Cluster runs again, whereas the library's setter also hooks up the new
            // renderer and reclusters at once.
            set
            {
                _renderer.OnRemove();
                _renderer = value;
            }
        }

        /// <summary>Markers appear without animation here.</summary>
        public void SetAnimation(bool animate)
        {
        }

        public void SetOnClusterItemInfoWindowClickListener(IOnClusterItemInfoWindowClickListener listener) => ItemInfoWindowClickListener = listener;

        public void SetOnClusterClickListener(IOnClusterClickListener listener) => ClusterClickListener = listener;

        public bool AddItem(Java.Lang.Object item)
        {
            _items.Add(item);
            return true;
        }

        public void ClearItems() => _items.Clear();

        /// <summary>Groups the items at the map's current zoom and hands the clusters to the renderer.</summary>
        public void Cluster()
        {
            // Clustering runs synchronously on the caller's thread, and the renderer is updated
            // before Cluster returns. The library instead clusters in a background task.
            float zoom = _map.CameraPosition.Zoom;
            double world = 256 * Math.Pow(2, zoom);
            (double X, double Y) Point(Java.Lang.Object item)
            {
                var position = ((IClusterItem)item).Position;
                double sin = Math.Sin(position.Latitude * Math.PI / 180);
                return ((position.Longitude + 180) / 360 * world, (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * world);
            }

            var clusters = new List<ICluster>();
            var left = _items.ToList();
            while (left.Count > 0)
            {
                var seed = Point(left[0]);
                var near = left.Where(i => i == left[0] || Math.Abs(Point(i).X - seed.X) <= ClusterSpanDp / 2 && Math.Abs(Point(i).Y - seed.Y) <= ClusterSpanDp / 2).ToList();
                var cluster = new StaticCluster(((IClusterItem)left[0]).Position);
                foreach (var item in near)
                {
                    cluster.Items.Add(item);
                    left.Remove(item);
                }

                clusters.Add(cluster);
            }

            _clusteredZoom = zoom;
            _renderer.OnClustersChanged(clusters);
        }

        /// <summary>Reclusters when the zoom has changed since the last clustering.</summary>
        public void OnCameraIdle()
        {
            if (_clusteredZoom != _map.CameraPosition.Zoom)
            {
                Cluster();
            }
        }

        /// <summary>A tap on a cluster marker goes to the cluster listener; item markers are left to the map (false).</summary>
        public bool OnMarkerClick(Marker marker)
        {
            var cluster = _renderer.GetCluster(marker);
            return cluster != null && ClusterClickListener != null && ClusterClickListener.OnClusterClick(cluster);
        }

        /// <summary>Maps the marker back to its item and tells the item info-window listener.</summary>
        public void OnInfoWindowClick(Marker marker)
        {
            var item = _renderer.GetClusterItem(marker);
            if (item != null)
            {
                ItemInfoWindowClickListener?.OnClusterItemInfoWindowClick(item);
            }
        }
    }
}

namespace Com.Google.Maps.Android.Clustering.View
{
    public interface IClusterRenderer
    {
        void OnClustersChanged(IList<ICluster> clusters);
        void OnRemove();
        Java.Lang.Object GetClusterItem(Marker marker);
        ICluster GetCluster(Marker marker);
    }

    /// <summary>Clusters of at least four items become one marker showing the count; the rest become one marker per item.</summary>
    public class DefaultClusterRenderer : Java.Lang.Object, IClusterRenderer
    {
        private readonly GoogleMap _map;
        private readonly Dictionary<Marker, Java.Lang.Object> _itemMarkers = new Dictionary<Marker, Java.Lang.Object>();
        private readonly Dictionary<Marker, ICluster> _clusterMarkers = new Dictionary<Marker, ICluster>();

        public DefaultClusterRenderer(Context context, GoogleMap map, ClusterManager clusterManager)
        {
            _map = map;
        }

        public void OnClustersChanged(IList<ICluster> clusters)
        {
            // Every marker is removed and created anew on each change, so Marker objects from an
            // earlier render are gone afterwards. The library keeps the markers of unchanged
            // clusters and animates the rest.
            OnRemove();
            foreach (var cluster in clusters)
            {
                if (ShouldRenderAsCluster(cluster))
                {
                    var options = new MarkerOptions().SetPosition(cluster.Position);
                    OnBeforeClusterRendered(cluster, options);
                    _clusterMarkers[_map.AddMarker(options)] = cluster;
                    continue;
                }

                foreach (var item in cluster.Items)
                {
                    var options = new MarkerOptions().SetPosition(((IClusterItem)item).Position);
                    OnBeforeClusterItemRendered(item, options);
                    var marker = _map.AddMarker(options);
                    _itemMarkers[marker] = item;
                    OnClusterItemRendered(item, marker);
                }
            }
        }

        public void OnRemove()
        {
            foreach (var marker in _itemMarkers.Keys.Concat(_clusterMarkers.Keys))
            {
                marker.Remove();
            }

            _itemMarkers.Clear();
            _clusterMarkers.Clear();
        }

        public Java.Lang.Object GetClusterItem(Marker marker) => _itemMarkers.TryGetValue(marker, out var item) ? item : null;

        public ICluster GetCluster(Marker marker) => _clusterMarkers.TryGetValue(marker, out var cluster) ? cluster : null;

        protected virtual bool ShouldRenderAsCluster(ICluster cluster) => cluster.Size >= 4;

        protected virtual void OnBeforeClusterRendered(ICluster cluster, MarkerOptions markerOptions)
        {
            // The icon is a fixed 40x40 showing the exact count, so a cluster of 25 shows 25. The
            // library draws its own bubble and rounds counts of 10 or more down to buckets, so 25
            // shows as 20+.
            markerOptions.SetIcon(new BitmapDescriptor(40, 40, cluster.Size.ToString()));
        }

        protected virtual void OnBeforeClusterItemRendered(Java.Lang.Object item, MarkerOptions markerOptions)
        {
            var clusterItem = (IClusterItem)item;
            markerOptions.SetTitle(clusterItem.Title).SetSnippet(clusterItem.Snippet);
        }

        protected virtual void OnClusterItemRendered(Java.Lang.Object clusterItem, Marker marker)
        {
        }
    }
}
