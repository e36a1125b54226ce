// Stand-in for Xamarin.GooglePlayServices.Maps (not served here): the map model objects, kept plainly on the GoogleMap stand-in.
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        /// <summary>
        /// Nothing is clamped or wrapped here. The library's LatLng clamps latitude to -90..90 and
        /// wraps longitude into -180..180, but in this stub a longitude of 190 stays 190.
        /// </summary>
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        /// <summary>
        /// The library's LatLng prints as lat/lng: (lat,lng) instead of this plain pair.
        /// </summary>
        public override string ToString() => $"{Latitude:0.######},{Longitude:0.######}";
    }

    public class CameraPosition : Java.Lang.Object
    {
        /// <summary>
        /// Tilt and bearing are dropped, unlike the library's CameraPosition, which keeps both.
        /// </summary>
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
        {
            Target = target;
            Zoom = zoom;
        }

        public LatLng Target { get; }
        public float Zoom { get; }
    }

    /// <summary>What a marker shows as its icon: the bitmap's size, and for drawn icons their text (e.g. a cluster's count).</summary>
    public class BitmapDescriptor : Java.Lang.Object
    {
        public BitmapDescriptor(int width, int height, string text = null)
        {
            Width = width;
            Height = height;
            Text = text;
        }

        public int Width { get; }
        public int Height { get; }
        public string Text { get; }

        public override string ToString() => Text ?? $"{Width}x{Height}";
    }

    public static class BitmapDescriptorFactory
    {
        /// <summary>Copies what the map needs from the bitmap, so the bitmap may be disposed afterwards.</summary>
        public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor(image.Width, image.Height);
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public string Snippet { get; private set; }
        public BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
    }

    public class Marker : Java.Lang.Object
    {
        private readonly GoogleMap _map;

        internal Marker(GoogleMap map, MarkerOptions options)
        {
            _map = map;
            Position = options.Position;
            Title = options.Title;
            Snippet = options.Snippet;
            Icon = options.Icon;
        }

        /// <summary>
        /// These are fixed when the marker is created. The library's Marker lets its position,
        /// title, snippet and icon be changed later.
        /// </summary>
        public LatLng Position { get; }
        public string Title { get; }
        public string Snippet { get; }
        public BitmapDescriptor Icon { get; }
        public bool IsInfoWindowShown { get; internal set; }

        /// <summary>Shows this marker's info window (one at a time on a map); a marker without text or off the map has none.</summary>
        public void ShowInfoWindow()
        {
            if (!_map.Markers.Contains(this) || (string.IsNullOrEmpty(Title) && string.IsNullOrEmpty(Snippet)))
            {
                return;
            }

            foreach (var marker in _map.Markers)
            {
                marker.IsInfoWindowShown = marker == this;
            }
        }

        public void Remove()
        {
            IsInfoWindowShown = false;
            _map.Remove(this);
        }
    }

    /// <summary>The points are kept; colours and widths are not drawn here.</summary>
    public class PolygonOptions : Java.Lang.Object
    {
        internal List<LatLng> Points { get; } = new List<LatLng>();
        internal bool IsClickable { get; private set; }

        public PolygonOptions Clickable(bool clickable) { IsClickable = clickable; return this; }
        public PolygonOptions AddAll(Java.Lang.IIterable points) { Points.AddRange(points.Cast<LatLng>()); return this; }
        public PolygonOptions InvokeFillColor(int color) => this;
        public PolygonOptions InvokeStrokeColor(int color) => this;
        public PolygonOptions InvokeStrokeWidth(float width) => this;
    }

    public class Polygon : Java.Lang.Object
    {
        private readonly GoogleMap _map;

        internal Polygon(GoogleMap map, string id, PolygonOptions options)
        {
            _map = map;
            Id = id;
            Points = options.Points.ToList();
            Clickable = options.IsClickable;
        }

        public string Id { get; }
        public IList<LatLng> Points { get; }
        public bool Clickable { get; }

        public void Remove() => _map.Remove(this);
    }

    /// <summary>The points are kept; colour, width and shape are not drawn here.</summary>
    public class PolylineOptions : Java.Lang.Object
    {
        internal List<LatLng> Points { get; } = new List<LatLng>();

        public PolylineOptions Clickable(bool clickable) => this;
        public PolylineOptions AddAll(Java.Lang.IIterable points) { Points.AddRange(points.Cast<LatLng>()); return this; }
        public PolylineOptions InvokeColor(int color) => this;
        public PolylineOptions Geodesic(bool geodesic) => this;
        public PolylineOptions InvokeWidth(float width) => this;
    }

    public class Polyline : Java.Lang.Object
    {
        private readonly GoogleMap _map;

        internal Polyline(GoogleMap map, PolylineOptions options)
        {
            _map = map;
            Points = options.Points.ToList();
        }

        public IList<LatLng> Points { get; }

        public void Remove() => _map.Remove(this);
    }
}
