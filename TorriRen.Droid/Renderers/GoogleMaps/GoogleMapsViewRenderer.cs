/*
 * Shows a cross-platform map view as a native Google MapView on Android. It draws the element's
 * markers through a ClusterManager, its polygons each with an invisible title marker, and its
 * polylines, and passes taps and camera changes back to the element. OnElementChanged creates the
 * MapView and registers this instance as the map's listeners, then sets _ready once the map is
 * available. InitializeLogic runs once both _ready and _onLayout (set in OnLayout) are true and
 * moves the camera to a starting position. Property changes call the Update methods, which get the
 * map asynchronously through GetGoogleMap and replace the shapes they drew before. Dispose and
 * element replacement detach the listeners and release the cluster manager.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using TorriRen.UI.Views.GoogleMaps;
using Java.Util;
using TorriRen.Core.Models;
using TorriRen.Droid.Helpers;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Seldenor.FormsKit.Android;
using TorriRen.Droid.Renderers.GoogleMaps;
using Android.OS;
using Microsoft.Extensions.Logging;
using MvvmCross;
using Com.Google.Maps.Android.Clustering;
using Android.Graphics;
using MvvmCross.Forms.Views;

[assembly: Xamarin.Forms.ExportRenderer(typeof(GoogleMapsView), typeof(GoogleMapsViewRenderer))]

namespace TorriRen.Droid.Renderers.GoogleMaps
{
    [MvvmCross.PreserveAttribute(AllMembers = true)]
    public class GoogleMapsViewRenderer : ViewRenderer<GoogleMapsView, MapView>,
        GoogleMap.IOnPolygonClickListener,
        GoogleMap.IOnInfoWindowClickListener,
        GoogleMap.IOnMarkerClickListener,
        GoogleMap.IOnCameraIdleListener,
        GoogleMap.IOnCameraMoveListener,
        ClusterManager.IOnClusterItemInfoWindowClickListener,
        ClusterManager.IOnClusterClickListener
    {
        /// <summary>
        /// Resolved from the MvvmCross IoC container in the constructor, so an ILoggerFactory must
        /// be registered before any renderer is created.
        /// </summary>
        private readonly Microsoft.Extensions.Logging.ILogger<GoogleMapsViewRenderer> _log;

        public GoogleMapsViewRenderer(global::Android.Content.Context context) : base(context)
        {
            _log = Mvx.IoCProvider.Resolve<ILoggerFactory>().CreateLogger<GoogleMapsViewRenderer>();
        }

        /// <summary>
        /// Shared by all instances and write-only. It is passed to MapView.OnCreate when
        /// OnElementChanged creates a map view, so it must be set before that for the saved state
        /// to apply.
        /// </summary>
        private static Bundle s_bundle;

        internal static Bundle Bundle
        {
            set => s_bundle = value;
        }

        /// <summary>
        /// Set when the map callback in OnElementChanged has run. Together with _onLayout it gates
        /// InitializeLogic, which resets both flags.
        /// </summary>
        private bool _ready = false;
        /// <summary>
        /// Set on each layout pass. The camera is placed only once the map is also ready, whichever
        /// of the two happens first.
        /// </summary>
        private bool _onLayout = false;

        /// <summary>
        /// Marker icon size used by the last cluster rebuild. UpdateMarkers(false) compares against
        /// it so camera idles rebuild only when the size changes.
        /// </summary>
        private int _markersLastRenderedSize;

        private System.Collections.Generic.IEnumerable<Polygon> _currentPolygons = null;

        private System.Collections.Generic.IEnumerable<Polyline> _currentPolylines = null;

        /// <summary>
        /// Parallel to _currentPolygons: entry i is the title marker of polygon i, and
        /// OnPolygonClick relies on this pairing.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Marker> _currentPolygonMarkers = null;

        /// <summary>
        /// Created lazily by the first UpdateMarkers callback that finds markers on the element;
        /// null until then.
        /// </summary>
        private ClusterManager _clusterManager = null;

        private GoogleClusterRenderer _clusterRenderer = null;

        private bool _isDisposed;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _isDisposed = true;

                // If InitializeLogic already captured the map, it is released at once; otherwise
                // the map is requested from the control and released in the callback.
                if (_initializedNativeMap != null)
                {
                    Uninitialize(_initializedNativeMap);
                    _initializedNativeMap = null;
                }
                else
                {
                    Control?.GetGoogleMap(nativeMap => Uninitialize(nativeMap));
                }

                // Unsubscribing stops the element from calling camera and marker requests into a
                // disposed renderer.
                var element = Element;
                if (element != null)
                {
                    element.OpenMarkerRequested -= Element_OpenMarkerRequested;
                    element.OpenPositionRequested -= Element_OpenPositionRequested;
                }

                _currentPolylines = null;

                _currentPolygons = null;

                _currentPolygonMarkers = null;

                if (_clusterManager != null)
                {
                    // Items are cleared before the manager is disposed so the map no longer shows
                    // clustered markers.
                    _clusterManager.ClearItems();
                    _clusterManager.Dispose();
                    _clusterManager = null;
                    _clusterRenderer = null;
                }
            }

            base.Dispose(disposing);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            _onLayout = true;

            // The map callback may already have run, so layout can be the event that completes the
            // pair and triggers the camera setup.
            if (_ready && _onLayout)
            {
                InitializeLogic();
            }
        }

        public void OnPolygonClick(Polygon polygon)
        {
            // Polygons are matched by Id against the set drawn last. A result of -1 means the
            // tapped shape is not in that set.
            int polygonIndex = _currentPolygons.IndexOf(arg => arg.Id == polygon.Id);
            if (polygonIndex == -1)
            {
                _log.LogWarning("Unexpected polygon tap: {0}", polygon.Id);
                return;
            }

            // The same index gives this polygon's title marker, because both arrays are filled in
            // the same loop and assigned together.
            var polygonMarker = _currentPolygonMarkers.ElementAt(polygonIndex);
            Control.GetGoogleMap(nativeMap =>
            {
                // The camera pans to the title marker and then opens its info window, which shows
                // the polygon title.
                nativeMap.AnimateCamera(CameraUpdateFactory.NewLatLng(polygonMarker.Position));
                polygonMarker.ShowInfoWindow();
            });
        }

        public void OnInfoWindowClick(Marker marker)
        {
            // Needed for clustering
            _clusterManager?.OnInfoWindowClick(marker);
        }

        public void OnClusterItemInfoWindowClick(Java.Lang.Object cluster)
        {
            // Cluster item info window taps are mapped back to the element's marker through the
            // Guid Id stored on the item, and the element raises its tapped event.
            if (cluster is GoogleClusterItem markerItem)
            {
                var markerGuid = markerItem.Id;
                if (Element?.Markers == null)
                {
                    _log.LogError("Trying to tap a marker when there is no marker in the Element");
                    return;
                }
                var tappedMarker = Element.Markers.FirstOrDefault(m => m.Id == markerGuid);
                if (tappedMarker == null)
                {
                    _log.LogWarning("Cannot find a marker of tapped InfoWindow with id {0}. Probably a polygon marker is pressed?", markerGuid);
                    return;
                }
                Element.RaiseInfoWindowTappedEvent(tappedMarker);
            }
        }

        public bool OnMarkerClick(Marker marker)
        {
            // Returning true consumes the click and suppresses the map's default centering and
            // info window. Without a cluster manager it returns false and the default runs.
            return _clusterManager != null && _clusterManager.OnMarkerClick(marker);
        }

        public bool OnClusterClick(ICluster cluster)
        {
            // Zooms in by one level on the cluster. With max zoom 21, a zoom of 14 goes to 15,
            // while 20.5 would give 21.5, which is not below 21, so the camera only pans.
            // Returning true consumes the tap.
            Control.GetGoogleMap(nativeMap =>
            {
                var zoomLevel = nativeMap.CameraPosition.Zoom + 1;
                if (zoomLevel < nativeMap.MaxZoomLevel)
                {
                    nativeMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(cluster.Position, zoomLevel));
                }
                else
                {
                    nativeMap.AnimateCamera(CameraUpdateFactory.NewLatLng(cluster.Position));
                }
            });
            return true;
        }

        public void OnCameraIdle()
        {
            // The cluster manager re-clusters for the new viewport, the current zoom is written
            // back to the element, and markers are rebuilt only if the desired icon size changed.
            _clusterManager?.OnCameraIdle();

            Control.GetGoogleMap(nativeMap =>
            {
                Element?.SetZoomInternally(nativeMap.CameraPosition.Zoom);
            });
            UpdateMarkers(false);
        }

        public void OnCameraMove()
        {
            // Keeps the cluster renderer's zoom level current while the camera is moving, between
            // idle events.
            _clusterRenderer?.RefreshZoomLevel();
        }

        protected override async void OnElementChanged(ElementChangedEventArgs<GoogleMapsView> e)
        {
            // The same element passed again needs no work.
            if (e.OldElement == e.NewElement)
            {
                return;
            }
            if (e.OldElement != null)
            {
                e.OldElement.OpenMarkerRequested -= Element_OpenMarkerRequested;
                e.OldElement.OpenPositionRequested -= Element_OpenPositionRequested;

                if (_clusterManager != null)
                {
                    _clusterManager.ClearItems();
                    _clusterManager.Dispose();
                    _clusterManager = null;
                    _clusterRenderer = null;
                }

                var oldNativeView = Control;
                // Because of this await, the rest of the method, including base.OnElementChanged,
                // runs only after the old map has been handed over and released.
                Uninitialize(await oldNativeView.GetGoogleMapAsync());
                oldNativeView?.Dispose();

            }

            // A new element after an old one gets a new map view, since the old one was disposed.
            if (e.NewElement != null && (Control == null || e.OldElement != null))
            {
                // The element's camera and open-marker requests are routed to this renderer.
                Element.OpenMarkerRequested += Element_OpenMarkerRequested;
                Element.OpenPositionRequested += Element_OpenPositionRequested;

                var mapView = new MapView(Context);
                // MapView needs its lifecycle methods forwarded, so it is created with the shared
                // bundle and resumed right away.
                mapView.OnCreate(s_bundle);
                mapView.OnResume();
                SetNativeControl(mapView);

                Control.GetGoogleMap(nativeMap =>
                {
                    nativeMap.SetOnPolygonClickListener(this);
                    nativeMap.SetOnInfoWindowClickListener(this);
                    nativeMap.SetOnMarkerClickListener(this);
                    nativeMap.SetOnCameraIdleListener(this);
                    nativeMap.SetOnCameraMoveListener(this);

                    // Defaults for a new map. UpdateMapType runs below and may replace the map
                    // type.
                    nativeMap.MapType = GoogleMap.MapTypeNormal;
                    nativeMap.MyLocationEnabled = false;
                    nativeMap.UiSettings.MyLocationButtonEnabled = false;
                    nativeMap.UiSettings.CompassEnabled = false;

                    _ready = true;

                    // Layout may have happened before the map was ready, so both flags are checked
                    // here as well.
                    if (_ready && _onLayout)
                    {
                        InitializeLogic();
                    }
                });
            }

            // These run even when no new view was created. Each one gets the map asynchronously,
            // and most return early when there is no control.
            UpdateMapType();
            UpdateMarkers();
            UpdatePolygons();
            UpdatePolylines();

            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender,
                                                         PropertyChangedEventArgs e)
        {
            if (e.PropertyName == GoogleMapsView.MarkersProperty.PropertyName)
            {
                // A new marker set forces a full rebuild, unlike camera idle, which passes false.
                UpdateMarkers(true);
            }
            else if (e.PropertyName == GoogleMapsView.PolygonsProperty.PropertyName)
            {
                UpdatePolygons();
            }
            else if (e.PropertyName == GoogleMapsView.PolylinesProperty.PropertyName)
            {
                UpdatePolylines();
            }
            else if (e.PropertyName == GoogleMapsView.MapTypeProperty.PropertyName)
            {
                UpdateMapType();
            }

            base.OnElementPropertyChanged(sender, e);
        }

        private void Uninitialize(GoogleMap nativeMap)
        {
            if (nativeMap == null)
            {
                return;
            }

            // All listeners are cleared so the native map keeps no references to this renderer
            // before its wrapper is disposed.
            nativeMap.SetOnPolygonClickListener(null);
            nativeMap.SetOnInfoWindowClickListener(null);
            nativeMap.SetOnMarkerClickListener(null);
            nativeMap.SetOnCameraIdleListener(null);
            nativeMap.SetOnCameraMoveListener(null);
            nativeMap.SetOnMapClickListener(null);
            nativeMap.SetOnMapLongClickListener(null);
            nativeMap.SetOnMyLocationButtonClickListener(null);
            nativeMap.MyLocationEnabled = false;
            nativeMap.Dispose();
        }

        /// <summary>
        /// The map captured by InitializeLogic, which lets Dispose release it without another async
        /// request.
        /// </summary>
        private GoogleMap _initializedNativeMap;

        private void InitializeLogic()
        {
            Control.GetGoogleMap(nativeMap =>
            {
                _initializedNativeMap = nativeMap;

                // Fixed starting camera at zoom 6, with tilt 0 and bearing 0.
                nativeMap.MoveCamera(CameraUpdateFactory.NewCameraPosition(
                    new CameraPosition(new LatLng(47.424167, 9.370833), 6.0f, 0.0f, 0.0f)));

                // Both flags are reset, so the camera is placed again only after a new ready and
                // layout pair.
                _ready = false;
                _onLayout = false;
            });
        }

        private void Element_OpenPositionRequested(object sender, CameraMoveRequest e)
        {
            Control.GetGoogleMap(nativeMap =>
            {
                if (nativeMap == null)
                {
                    return;
                }

                // CameraPosition takes target, zoom, tilt and bearing in that order, so
                // ViewingAngle becomes the tilt.
                var update = CameraUpdateFactory.NewCameraPosition(
                    new CameraPosition(
                        new LatLng(e.Position.Latitude, e.Position.Longitude),
                        e.Zoom,
                        (float)e.ViewingAngle,
                        (float)e.Bearing));

                // Animated requests glide to the new position; the others jump there at once.
                if (e.Animated)
                {
                    nativeMap.AnimateCamera(update);
                }
                else
                {
                    nativeMap.MoveCamera(update);
                }
            });
        }

        private void Element_OpenMarkerRequested(object sender, MapMarker e)
        {
            Control.GetGoogleMap(nativeMap =>
            {
                // The cluster renderer exists only after UpdateMarkers has built the cluster
                // manager, so early requests are logged and dropped.
                if (_clusterRenderer == null)
                {
                    _log.LogError($"{nameof(Element_OpenMarkerRequested)} called when {nameof(_clusterRenderer)} is null");
                    return;
                }
                _log.LogDebug($"{nameof(Element_OpenMarkerRequested)}");
                _clusterRenderer.LastSelectedMarkerId = e.Id;
                // Posted to the control's message queue so the animation runs after the current
                // work. It centers on the marker at the map's maximum zoom.
                Control.Post(() => nativeMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(
                    new LatLng(e.Position.Latitude, e.Position.Longitude), nativeMap.MaxZoomLevel)));
            });
        }

        private void UpdateMapType()
        {
            Control.GetGoogleMap(nativeMap =>
            {
                switch (Element.MapType)
                {
                    // Unlisted map types return without touching the native map.
                    default:
                        return;
                    case MapType.Normal:
                        nativeMap.MapType = GoogleMap.MapTypeNormal;
                        break;
                    case MapType.Satellite:
                        nativeMap.MapType = GoogleMap.MapTypeSatellite;
                        break;
                    case MapType.Hybrid:
                        nativeMap.MapType = GoogleMap.MapTypeHybrid;
                        break;
                }
            });
        }

        private void UpdatePolylines()
        {
            var control = Control;
            if (control == null)
            {
                return;
            }

            // Old lines are removed right away, before the map is fetched, so they disappear even
            // when the element now has no polylines.
            if (_currentPolylines != null)
            {
                foreach (var polyline in _currentPolylines)
                {
                    polyline.Remove();
                }

                _currentPolylines = null;
            }

            var element = Element;
            if (element?.Polylines == null)
            {
                return;
            }

            Control.GetGoogleMap(nativeMap =>
            {
                int polylineCount = element.Polylines.Count();
                var polylines = new Polyline[polylineCount];

                var polylineColor = new Color(0xBB, 0x10, 0x10, 0x80);

                for (int i = 0; i < polylineCount; i++)
                {
                    var polyline = element.Polylines[i];

                    // A Java ArrayList is built because PolylineOptions.AddAll takes a Java
                    // iterable of LatLng points.
                    var points = new ArrayList();

                    foreach (var point in polyline.Points)
                    {
                        points.Add(new LatLng(point.Latitude, point.Longitude));
                    }

                    polylines[i] = nativeMap.AddPolyline(new PolylineOptions()
                        .Clickable(false)
                        .AddAll(points)
                        .InvokeColor(polylineColor)
                        .Geodesic(true)
                        .InvokeWidth(AndroidExtensions.DpToPx(2, Context))
                        );
                }
                // Lines an earlier callback added after the removal above are removed here.
                _currentPolylines?.ForEach(polyline => polyline.Remove());
                _currentPolylines = polylines;
            });
        }

        private void UpdatePolygons()
        {
            var control = Control;
            if (control == null)
            {
                return;
            }

            // Old polygons and their title markers are removed right away, as with polylines.
            if (_currentPolygons != null)
            {
                foreach (var polygon in _currentPolygons)
                {
                    polygon.Remove();
                }

                _currentPolygons = null;

                if (_currentPolygonMarkers != null)
                {
                    foreach (var polygonMarker in _currentPolygonMarkers)
                    {
                        polygonMarker.Remove();
                    }
                }

                _currentPolygonMarkers = null;
            }

            var element = Element;
            if (element?.Polygons == null)
            {
                return;
            }

            Control.GetGoogleMap(nativeMap =>
            {
                int polygonCount = element.Polygons.Count();
                var polygonMarkers = new Marker[polygonCount];
                var polygons = new Polygon[polygonCount];

                var transparentStrokeColor = new Color(0x01, 0x00, 0x00, 0x00);
                var translucentFillColor = new Color(0xBB, 0x10, 0x10, 0x4D);

                for (int i = 0; i < polygonCount; i++)
                {
                    // Tracks the vertex with the largest latitude. The strict comparison keeps the
                    // first one on ties. Points (47.1, 9.0), (47.5, 9.2) and (47.3, 9.4) place the
                    // title marker at (47.5, 9.2).
                    double maxLat = double.MinValue;
                    double maxLng = double.MinValue;

                    var polygon = element.Polygons[i];

                    var points = new ArrayList();

                    foreach (var point in polygon.Points)
                    {
                        points.Add(new LatLng(point.Latitude, point.Longitude));

                        if (point.Latitude > maxLat)
                        {
                            maxLat = point.Latitude;
                            maxLng = point.Longitude;
                        }
                    }

                    // Clickable so that taps reach OnPolygonClick.
                    polygons[i] = nativeMap.AddPolygon(new PolygonOptions()
                        .Clickable(true)
                        .AddAll(points)
                        .InvokeFillColor(translucentFillColor)
                        .InvokeStrokeWidth(AndroidExtensions.DpToPx(2, Context))
                        .InvokeStrokeColor(transparentStrokeColor));

                    // Add a marker for the title inside the polygon. ShowInfoWindow() called from OnPolygonClicked()
                    // causes a crash or invalid results if it's a simple text marker (bearing).
                    // Thus we add a transparent1x1 px icon to minimize its visibility.
                    using (var transparent1x1 = Helpers.BitmapHelper.BitmapWithPixelSize(1, 1, transparentStrokeColor))
                    {
                        // The using block disposes the 1x1 bitmap once the marker options have
                        // been built from it.
                        polygonMarkers[i] = nativeMap.AddMarker(new MarkerOptions()
                            .SetPosition(new LatLng(maxLat, maxLng))
                            .SetTitle(polygon.Title)
                            .SetSnippet(string.Empty)
                            .SetIcon(BitmapDescriptorFactory.FromBitmap(transparent1x1)));
                    }
                }
                // Shapes an earlier callback added after the removal above are removed here. Both
                // arrays are assigned together so polygon tap lookups always see matching indexes.
                _currentPolygons?.ForEach(polygon => polygon.Remove());
                _currentPolygonMarkers?.ForEach(polygonMarker => polygonMarker.Remove());
                _currentPolygons = polygons;
                _currentPolygonMarkers = polygonMarkers;
            });
        }

        /// <summary>
        /// Passing true forces a rebuild; passing false rebuilds only when the icon size for the
        /// current zoom differs from the last one.
        /// </summary>
        private void UpdateMarkers(bool invalidateZoomCache = true)
        {
            var control = Control;

            if (control == null)
            {
                return;
            }

            control.GetGoogleMap(nativeMap =>
            {
                var element = Element;

                // With no element or no markers, the existing clusters are emptied and
                // re-clustered so nothing stays drawn.
                if (element == null || element.Markers == null)
                {
                    _clusterManager?.ClearItems();
                    _clusterManager?.Cluster();
                    return;
                }

                // The element chooses the icon size for the current zoom. That size is cached and
                // used to generate every marker icon.
                int desiredMarkerSize = element.GetDesiredMarkerSize(nativeMap.CameraPosition.Zoom);

                // Ignore when cache is not valid to invalidate, and the icons size did not change.
                if (!invalidateZoomCache && _markersLastRenderedSize == desiredMarkerSize)
                {
                    return;
                }
                _markersLastRenderedSize = desiredMarkerSize;

                if (_clusterManager != null)
                {
                    _clusterManager.ClearItems();
                }
                else
                {
                    // Created on first use with this renderer as the cluster and item info window
                    // listener. The renderer is kept in _clusterRenderer for zoom updates and
                    // open-marker requests.
                    _clusterManager = new ClusterManager(this.Context, nativeMap);
                    _clusterManager.SetAnimation(true);
                    _clusterManager.SetOnClusterItemInfoWindowClickListener(this);
                    _clusterManager.SetOnClusterClickListener(this);
                    _clusterManager.Renderer = _clusterRenderer = new GoogleClusterRenderer(this.Context, nativeMap, _clusterManager);
                }
                foreach (var marker in element.Markers)
                {
                    // Each element marker becomes a cluster item with a freshly generated icon and
                    // the marker's Id, so taps can be mapped back to it.
                    GoogleClusterItem markerItem = new GoogleClusterItem
                    {
                        Position = new LatLng(marker.Position.Latitude, marker.Position.Longitude),
                        Title = marker.Title,
                        Snippet = marker.Snippet,
                        Icon = MapMarkerExtensions.GenerateImageIcon(marker, desiredMarkerSize),
                        Id = marker.Id
                    };

                    _clusterManager.AddItem(markerItem);
                }

                // Items added above are not shown until Cluster() runs.
                _clusterManager.Cluster();
            });
        }
    }

    /// <summary>
    /// Extension methods for <see cref="MapView"/> native control.
    /// </summary>
    [MvvmCross.PreserveAttribute(AllMembers = true)]
    public static class GoogleMapsExtensions
    {
        /// <summary>
        /// Resolves the native <see cref="GoogleMap"/> asynchronously.
        /// </summary>
        /// <returns>The native <see cref="GoogleMap"/>.</returns>
        /// <param name="self">The native <see cref="MapView"/> instance this method is called on.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Task<GoogleMap> GetGoogleMapAsync(this MapView self)
        {
            // The task completes with the map when the MapView's ready callback fires, letting
            // callers await the map.
            var comp = new TaskCompletionSource<GoogleMap>();
            self.GetMapAsync(new OnMapReadyCallback(map => comp.SetResult(map)));
            return comp.Task;
        }

        /// <summary>
        /// Resolves the native <see cref="GoogleMap"/> asynchronously.
        /// </summary>
        /// <param name="self">The native <see cref="MapView"/> instance this method is called on.</param>
        /// <param name="callback">Callback to invoke when complete</param>
        internal static void GetGoogleMap(this MapView self, Action<GoogleMap> callback)
        {
            if (callback == null)
            {
                // The null check runs before any map request is made.
                throw new ArgumentNullException(nameof(callback));
            }

            // Each call registers a new callback, and the MapView invokes it once the map is
            // ready.
            self.GetMapAsync(new OnMapReadyCallback(map => callback.Invoke(map)));
        }
    }

    /// <summary>
    /// OnMapReady Callback from GoogleMap
    /// </summary>
    [MvvmCross.PreserveAttribute(AllMembers = true)]
    public class OnMapReadyCallback : Java.Lang.Object, IOnMapReadyCallback
    {
        private readonly Action<GoogleMap> _handler;

        /// <summary>
        /// Used by the Java interop runtime when wrapping an existing Java instance. _handler stays
        /// null, so OnMapReady does nothing.
        /// </summary>
        public OnMapReadyCallback(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public OnMapReadyCallback(Action<GoogleMap> handler)
        {
            _handler = handler;
        }

        void IOnMapReadyCallback.OnMapReady(GoogleMap googleMap)
        {
            _handler?.Invoke(googleMap);
        }
    }

    [MvvmCross.PreserveAttribute(AllMembers = true)]
    public class GoogleClusterItem : Java.Lang.Object, IClusterItem
    {
        /// <summary>
        /// Java interop constructor, needed because the item is a Java object handed to the
        /// clustering library.
        /// </summary>
        public GoogleClusterItem(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public GoogleClusterItem()
        {
        }

        /// <summary>
        /// Links the item to the element's marker for info window taps.
        /// </summary>
        public Guid Id { get; set; }

        public LatLng Position { get; set; }

        public string Snippet { get; set; }

        public string Title { get; set; }

        public Android.Graphics.Bitmap Icon { get; set; }

        /// <summary>
        /// The item owns its icon bitmap and disposes it along with itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Icon?.Dispose();
                Icon = null;
            }
            base.Dispose(disposing);
        }
    }
}
