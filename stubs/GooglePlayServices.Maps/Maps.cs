// Stand-in for Xamarin.GooglePlayServices.Maps (not served here): MapView and a GoogleMap that holds its contents and calls its listeners when the phone taps.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Widget;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public interface IOnMapsSdkInitializedCallback
    {
        void OnMapsSdkInitialized(MapsInitializer.Renderer renderer);
    }

    public sealed class MapsInitializer
    {
        public enum Renderer
        {
            Latest,
            Legacy
        }

        /// <summary>Reports the Latest renderer to the callback at once.</summary>
        public static void Initialize(Context context, Renderer preferredRenderer, IOnMapsSdkInitializedCallback callback)
        {
            callback?.OnMapsSdkInitialized(Renderer.Latest);
        }
    }

    public class MapView : FrameLayout
    {
        public MapView(Context context) : base(context)
        {
            Map = new GoogleMap(this);
        }

        /// <summary>The map this view shows (for the phone; the app gets it through GetMapAsync).</summary>
        public GoogleMap Map { get; }

        public void OnCreate(Bundle savedInstanceState)
        {
        }

        public void OnResume()
        {
        }

        /// <summary>Hands the map to the callback on the next turn of the main thread (or at once without one).</summary>
        public void GetMapAsync(IOnMapReadyCallback callback) => Post(() => callback.OnMapReady(Map));
    }

    public class UiSettings : Java.Lang.Object
    {
        public bool CompassEnabled { get; set; } = true;
        public bool MyLocationButtonEnabled { get; set; } = true;
    }

    public class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(Func<CameraPosition, CameraPosition> apply)
        {
            Apply = apply;
        }

        internal Func<CameraPosition, CameraPosition> Apply { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLng(LatLng latLng) =>
            new CameraUpdate(c => new CameraPosition(latLng, c.Zoom, 0f, 0f));

        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) =>
            new CameraUpdate(c => new CameraPosition(latLng, zoom, 0f, 0f));

        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) =>
            new CameraUpdate(c => cameraPosition);
    }

    public class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;
        public const int MapTypeSatellite = 2;
        public const int MapTypeHybrid = 4;

        public interface IOnPolygonClickListener { void OnPolygonClick(Polygon polygon); }
        public interface IOnInfoWindowClickListener { void OnInfoWindowClick(Marker marker); }
        public interface IOnMarkerClickListener { bool OnMarkerClick(Marker marker); }
        public interface IOnCameraIdleListener { void OnCameraIdle(); }
        public interface IOnCameraMoveListener { void OnCameraMove(); }
        public interface IOnMapClickListener { }
        public interface IOnMapLongClickListener { }
        public interface IOnMyLocationButtonClickListener { }

        private readonly MapView _view;
        private readonly List<Marker> _markers = new List<Marker>();
        private readonly List<Polygon> _polygons = new List<Polygon>();
        private readonly List<Polyline> _polylines = new List<Polyline>();
        private int _nextId;
        private IOnPolygonClickListener _polygonClick;
        private IOnInfoWindowClickListener _infoWindowClick;
        private IOnMarkerClickListener _markerClick;
        private IOnCameraIdleListener _cameraIdle;
        private IOnCameraMoveListener _cameraMove;

        internal GoogleMap(MapView view)
        {
            _view = view;
        }

        public int MapType { get; set; } = MapTypeNormal;
        public bool MyLocationEnabled { get; set; }
        public UiSettings UiSettings { get; } = new UiSettings();
        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2f, 0f, 0f);
        public float MaxZoomLevel => 21f;

        public IReadOnlyList<Marker> Markers => _markers;
        public IReadOnlyList<Polygon> Polygons => _polygons;
        public IReadOnlyList<Polyline> Polylines => _polylines;

        public void SetOnPolygonClickListener(IOnPolygonClickListener listener) => _polygonClick = listener;
        public void SetOnInfoWindowClickListener(IOnInfoWindowClickListener listener) => _infoWindowClick = listener;
        public void SetOnMarkerClickListener(IOnMarkerClickListener listener) => _markerClick = listener;
        public void SetOnCameraIdleListener(IOnCameraIdleListener listener) => _cameraIdle = listener;
        public void SetOnCameraMoveListener(IOnCameraMoveListener listener) => _cameraMove = listener;
        public void SetOnMapClickListener(IOnMapClickListener listener) { }
        public void SetOnMapLongClickListener(IOnMapLongClickListener listener) { }
        public void SetOnMyLocationButtonClickListener(IOnMyLocationButtonClickListener listener) { }

        public Marker AddMarker(MarkerOptions options) => Add(_markers, new Marker(this, options));
        public Polygon AddPolygon(PolygonOptions options) => Add(_polygons, new Polygon(this, "pg" + _nextId++, options));
        public Polyline AddPolyline(PolylineOptions options) => Add(_polylines, new Polyline(this, options));

        internal void Remove(Marker marker) => _markers.Remove(marker);
        internal void Remove(Polygon polygon) => _polygons.Remove(polygon);
        internal void Remove(Polyline polyline) => _polylines.Remove(polyline);

        /// <summary>Moves at once: the move listener hears it now, the idle listener on the next turn of the main thread.</summary>
        public void MoveCamera(CameraUpdate update)
        {
            var position = update.Apply(CameraPosition);
            CameraPosition = new CameraPosition(position.Target, Math.Clamp(position.Zoom, 2f, MaxZoomLevel), 0f, 0f);
            _cameraMove?.OnCameraMove();
            _view.Post(() => _cameraIdle?.OnCameraIdle());
        }

        /// <summary>Without a screen there is nothing to animate: ends where the animation would.</summary>
        public void AnimateCamera(CameraUpdate update) => MoveCamera(update);

        /// <summary>The phone taps a marker: the listener first; unless it consumes the tap, the map centres on the marker and opens its info window.</summary>
        public void TapMarker(Marker marker)
        {
            if (_markerClick != null && _markerClick.OnMarkerClick(marker))
            {
                return;
            }

            marker.ShowInfoWindow();
            AnimateCamera(CameraUpdateFactory.NewLatLng(marker.Position));
        }

        /// <summary>The phone taps a marker's open info window.</summary>
        public void TapInfoWindow(Marker marker) => _infoWindowClick?.OnInfoWindowClick(marker);

        /// <summary>The phone taps a polygon; only clickable ones report it.</summary>
        public void TapPolygon(Polygon polygon)
        {
            if (polygon.Clickable)
            {
                _polygonClick?.OnPolygonClick(polygon);
            }
        }

        private static T Add<T>(List<T> list, T item)
        {
            list.Add(item);
            return item;
        }
    }
}
