/*
 * Immutable description of a camera move, handed by GoogleMapsView.OpenPosition to
 * OpenPositionRequested handlers. It holds the target position, zoom, animation flag, bearing and
 * viewing angle.
 */
using MvvmCross;
using TorriRen.Core.Models;

namespace TorriRen.UI.Views.GoogleMaps
{
    [Preserve(AllMembers = true)]
    public class CameraMoveRequest
    {
        public GeoPosition Position { get; }

        public float Zoom { get; }

        public bool Animated { get; }

        public double Bearing { get; }

        public double ViewingAngle { get; }

        /// <summary>
        /// Only position and zoom are required; by default the move is animated, with zero bearing
        /// and zero viewing angle.
        /// </summary>
        public CameraMoveRequest(GeoPosition position, float zoom, bool animated = true, double bearing = 0, double viewingAngle = 0)
        {
            Position = position;
            Zoom = zoom;
            Animated = animated;
            Bearing = bearing;
            ViewingAngle = viewingAngle;
        }
    }

}
