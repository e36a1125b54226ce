/*
 * Map control whose bindable properties carry map type, zoom, markers, polygons, polylines and
 * info-window text to the native layer. Commands travel as events: OpenMarker and OpenPosition
 * only raise OpenMarkerRequested and OpenPositionRequested for that layer to act on. The native
 * side reports back through SetZoomInternally and RaiseInfoWindowTappedEvent. GetZoomLevel and
 * GetDesiredMarkerSize are pure helpers: the first picks a whole zoom that fits a set of
 * coordinates into given map dimensions, and the second picks a marker size for a zoom.
 */
using MvvmCross;
using TorriRen.Core.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace TorriRen.UI.Views.GoogleMaps
{
    [Preserve(AllMembers = true)]
    public class GoogleMapsView : View
    {
        public static readonly BindableProperty MapTypeProperty =
            BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(GoogleMapsView),
                MapType.Normal, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Zoom starts at 6. Its CLR setter is private, so outside code changes it through
        /// SetZoomInternally.
        /// </summary>
        public static readonly BindableProperty ZoomProperty =
            BindableProperty.Create(nameof(Zoom), typeof(float), typeof(GoogleMapsView),
                6f, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty MarkersProperty =
            BindableProperty.Create(nameof(Markers), typeof(IEnumerable<MapMarker>), typeof(GoogleMapsView),
                null, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty PolygonsProperty =
            BindableProperty.Create(nameof(Polygons), typeof(IEnumerable<MapPolygon>), typeof(GoogleMapsView),
                null, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty PolylinesProperty =
            BindableProperty.Create(nameof(Polylines), typeof(IEnumerable<MapPolyline>), typeof(GoogleMapsView),
                null, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty TwoLineInfoWindowTitleProperty =
            BindableProperty.Create(nameof(TwoLineInfoWindowTitle), typeof(string), typeof(GoogleMapsView),
                null, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty TwoLineInfoWindowSnippetProperty =
            BindableProperty.Create(nameof(TwoLineInfoWindowSnippet), typeof(string), typeof(GoogleMapsView),
                null, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty SingleLineInfoWindowTitleProperty =
            BindableProperty.Create(nameof(SingleLineInfoWindowTitle), typeof(string), typeof(GoogleMapsView),
                null, defaultBindingMode: BindingMode.OneWay);

        public GoogleMapsView() {}

        public MapType MapType
        {
            get { return (MapType)GetValue(MapTypeProperty); }
            set { SetValue(MapTypeProperty, value); }
        }

        public float Zoom
        {
            get { return (float)GetValue(ZoomProperty); }
            private set { SetValue(ZoomProperty, value); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetZoomInternally(float value)
        {
            Zoom = value;
        }

        /// <summary>
        /// The property is registered as IEnumerable&lt;MapMarker&gt;, but this getter casts to
        /// IReadOnlyList. A bound value must therefore implement IReadOnlyList, or reading it
        /// throws InvalidCastException. Polygons and Polylines follow the same rule.
        /// </summary>
        public IReadOnlyList<MapMarker> Markers
        {
            get { return (IReadOnlyList<MapMarker>)GetValue(MarkersProperty); }
            set { SetValue(MarkersProperty, value); }
        }

        public IReadOnlyList<MapPolygon> Polygons
        {
            get { return (IReadOnlyList<MapPolygon>)GetValue(PolygonsProperty); }
            set { SetValue(PolygonsProperty, value); }
        }

        public IReadOnlyList<MapPolyline> Polylines
        {
            get { return (IReadOnlyList<MapPolyline>)GetValue(PolylinesProperty); }
            set { SetValue(PolylinesProperty, value); }
        }

        public string TwoLineInfoWindowTitle
        {
            get { return (string)GetValue(TwoLineInfoWindowTitleProperty); }
            set { SetValue(TwoLineInfoWindowTitleProperty, value); }
        }

        public string TwoLineInfoWindowSnippet
        {
            get { return (string)GetValue(TwoLineInfoWindowSnippetProperty); }
            set { SetValue(TwoLineInfoWindowSnippetProperty, value); }
        }

        public string SingleLineInfoWindowTitle
        {
            get { return (string)GetValue(SingleLineInfoWindowTitleProperty); }
            set { SetValue(SingleLineInfoWindowTitleProperty, value); }
        }

        public event EventHandler<MapMarker> InfoWindowTapped;
        public event EventHandler<MapMarker> OpenMarkerRequested;
        public event EventHandler<CameraMoveRequest> OpenPositionRequested;
        // Methods
        public void OpenMarker(MapMarker marker)
        {
            // With no subscriber the request is dropped, so a call made before anything subscribes
            // has no effect.
            OpenMarkerRequested?.Invoke(this, marker);
        }
        public void OpenPosition(CameraMoveRequest request)
        {
            OpenPositionRequested?.Invoke(this, request);
        }

        // Native layer only
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RaiseInfoWindowTappedEvent(MapMarker arg)
        {
            InfoWindowTapped?.Invoke(this, arg);
        }

        /// <summary>
        /// Adapting Android v2 Maps API algorithm
        /// https://developers.google.com/maps/documentation/android-sdk/views
        /// </summary>
        public float GetZoomLevel(IEnumerable<GeoPosition> geoCoordinates, double mapDimWidth, double mapDimHeight)
        {
            // 256 is the pixel width of the whole world at zoom 0 in the Web Mercator projection.
            // 21 caps the result.
            double GLOBE_WIDTH = 256; // a constant in Google's map projection
            double ZOOM_MAX = 21;

            // Min and Max throw InvalidOperationException on an empty sequence, so at least one
            // position is needed. The sequence is enumerated four times.
            double minLatitude = geoCoordinates.Min(g => g.Latitude);
            double maxLatitude = geoCoordinates.Max(g => g.Latitude);
            double minLongitude = geoCoordinates.Min(g => g.Longitude);
            double maxLongitude = geoCoordinates.Max(g => g.Longitude);

            // Converts degrees to the Mercator y value, clamps it to plus or minus pi and halves
            // it. A difference of two results divided by pi is then the fraction of the world's
            // height that the span covers.
            double latRad(double lat)
            {
                var sin = Math.Sin(lat * Math.PI / 180);
                var radX2 = Math.Log((1 + sin) / (1 - sin)) / 2;
                return Math.Max(Math.Min(radX2, Math.PI), -Math.PI) / 2;
            }
            // Gives the largest whole zoom at which the fraction still fits mapPx, computed as
            // floor(log2(mapPx / worldPx / fraction)). For example, 512 px and fraction 0.25 give
            // 512/256/0.25 = 8, and log2 of 8 is 3.
            double zoom(double mapPx, double worldPx, double fraction)
            {
                return Math.Floor(Math.Log(mapPx / worldPx / fraction) / Math.Log(2));
            }

            // A single point, or points all on one latitude, give a fraction of 0. The division
            // then yields infinity, so that axis sets no limit; if both axes are zero the result
            // is the cap of 21.
            var latFraction = (latRad(maxLatitude) - latRad(minLatitude)) / Math.PI;

            var lngDiff = maxLongitude - minLongitude;
            // For example, longitudes 10 to 100 give 90/360 = 0.25 of the world's width.
            var lngFraction = (lngDiff < 0 ? lngDiff + 360 : lngDiff) / 360;

            var latZoom = zoom(mapDimHeight, GLOBE_WIDTH, latFraction);
            var lngZoom = zoom(mapDimWidth, GLOBE_WIDTH, lngFraction);

            // The tighter axis wins and the cap applies last: latZoom 3 and lngZoom 5 give 3.
            return (float)Math.Min(Math.Min(latZoom, lngZoom), ZOOM_MAX);
        }

        /// <summary>
        /// Returns 48 up to zoom 12 and 32 above zoom 14. In between, the size shrinks by 8 per
        /// zoom level and is truncated: zoom 13.5 gives 48 − 1.5×8 = 36, and zoom 14 gives 32.
        /// </summary>
        public int GetDesiredMarkerSize(float zoomLevel)
        {
            if (zoomLevel > 12)
            {
                if (zoomLevel > 14) { return 32; }
                else { return (int)(48 - ((zoomLevel - 12) * 8)); }
            }
            else
            {
                return 48;
            }
        }
    }
}
