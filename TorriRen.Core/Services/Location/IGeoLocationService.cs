/*
 * Geographic helpers that give a distance for a list of positions, the distance between two
 * positions, and a central position for a set of positions.
 */
using System.Collections.Generic;
using MvvmCross;
using TorriRen.Core.Models;

namespace TorriRen.Core.Services.Location
{
    [Preserve(AllMembers = true)]
    public interface IGeoLocationService
    {
        double GetDistanceBetweenPositions(IList<GeoPosition> geoCoordinates);

        double GetDistanceBetweenPosition(GeoPosition first, GeoPosition second);

        GeoPosition GetCentralPosition(IEnumerable<GeoPosition> geoCoordinates);
    }
}
