/*
 * Holds a position as an immutable value that is compared field by field. Equality goes through
 * double.Equals, so two NaN coordinates count as equal. A real position at exactly latitude 0 and
 * longitude 0 is equal to Empty. The hash combines both values, so equal positions always give the
 * same hash.
 */
using System;
using MvvmCross;

namespace TorriRen.Core.Models
{
    /// <summary>
    /// A latitude/longitude pair. Empty is the default value and means "no position".
    /// </summary>
    [Preserve(AllMembers = true)]
    public struct GeoPosition : IEquatable<GeoPosition>
    {
        public static readonly GeoPosition Empty = default;

        public double Latitude { get; }

        public double Longitude { get; }

        public GeoPosition(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public bool Equals(GeoPosition other) => Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);

        public override bool Equals(object obj) => obj is GeoPosition other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);

        public static bool operator ==(GeoPosition left, GeoPosition right) => left.Equals(right);

        public static bool operator !=(GeoPosition left, GeoPosition right) => !left.Equals(right);
    }
}
