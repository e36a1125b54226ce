using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross;
using TorriRen.Core.Models;

namespace TorriRen.Core.Services.Location
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class GeoLocationService : IGeoLocationService
    {
        public GeoLocationService()
        {
        }

        /// <summary>
        /// Gets the distance between two positions
        /// </summary>
        /// <param name="first">The first geo position</param>
        /// <param name="second">The second geo position</param>
        /// <returns>Total distance between two positions in kilometers</returns>
        public double GetDistanceBetweenPosition(GeoPosition first, GeoPosition second)
        {
            double firstLatitude = Math.PI * first.Latitude / 180.0;
            double secondLatitude = Math.PI * second.Latitude / 180.0;
            double longitudeDifference = first.Longitude - second.Longitude;
            double longitudeDifferenceRadians = (Math.PI * longitudeDifference / 180.0);
            // Spherical law of cosines, giving an angle in degrees. Multiplying by 60 gives
            // nautical miles, by 1.1515 statute miles, and by 1.609344 kilometres; one degree is
            // about 111.2 km. The Acos argument is capped at 1, which rounding can exceed for
            // identical points.
            return Math.Acos(Math.Min(1.0, Math.Sin(firstLatitude) * Math.Sin(secondLatitude) + Math.Cos(firstLatitude) * Math.Cos(secondLatitude) * Math.Cos(longitudeDifferenceRadians))) * 180.0 / Math.PI * 60.0 * 1.1515 * 1.609344;
        }

        /// <summary>
        /// Gets the total distance between all given positions
        /// </summary>
        /// <param name="geoCoordinates">The collection of geo positions</param>
        /// <returns>Total distance of positions collection in kilometers</returns>
        public double GetDistanceBetweenPositions(IList<GeoPosition> geoCoordinates)
        {
            if (geoCoordinates == null)
                throw new ArgumentNullException(nameof(geoCoordinates));

            // Fewer than two points make no segment, so the distance is zero.
            if (geoCoordinates.Count == 0 || geoCoordinates.Count == 1)
                return 0;

            double totalDistance = 0.0d;
            // Sums consecutive legs only. Three points A, B, C give AB + BC, with no closing leg
            // back to A.
            for (int index = 1; index < geoCoordinates.Count; ++index)
            {
                GeoPosition geoCoordinate1 = geoCoordinates[index - 1];
                GeoPosition geoCoordinate2 = geoCoordinates[index];
                totalDistance += GetDistanceBetweenPosition(geoCoordinate2, geoCoordinate1);
            }
            return totalDistance;
        }

        /// <summary>
        /// Gets the central position of collection of geo positions
        /// </summary>
        /// <param name="geoCoordinates">The collection of geo positions</param>
        /// <returns>Central geo position</returns>
        public GeoPosition GetCentralPosition(IEnumerable<GeoPosition> geoCoordinates)
        {
            // A single point is returned as is, avoiding round-trip rounding. An empty sequence is
            // not handled here: it divides by zero and yields NaN coordinates.
            if (geoCoordinates.Count() == 1)
            {
                return geoCoordinates.Single();
            }

            double x = 0.0;
            double y = 0.0;
            double z = 0.0;

            // Points are averaged as 3-D unit vectors, not as raw degrees. Averaging longitudes
            // 179 and -179 this way gives 180, not 0.
            foreach (var geoCoordinate in geoCoordinates)
            {
                var latitude = geoCoordinate.Latitude * Math.PI / 180;
                var longitude = geoCoordinate.Longitude * Math.PI / 180;

                x += Math.Cos(latitude) * Math.Cos(longitude);
                y += Math.Cos(latitude) * Math.Sin(longitude);
                z += Math.Sin(latitude);
            }

            var total = geoCoordinates.Count();

            x = x / total;
            y = y / total;
            z = z / total;

            // The mean vector is converted back to latitude and longitude. If the points cancel
            // out, such as two antipodes, the vector is near zero and the result is arbitrary.
            var centralLongitude = Math.Atan2(y, x);
            var centralSquareRoot = Math.Sqrt(x * x + y * y);
            var centralLatitude = Math.Atan2(z, centralSquareRoot);

            return new GeoPosition(centralLatitude * 180 / Math.PI, centralLongitude * 180 / Math.PI);
        }
    }
}
