/*
 * Data for one map line: an id and the sequence of positions it joins.
 */
using MvvmCross;
using TorriRen.Core.Models;
using System;
using System.Collections.Generic;

namespace TorriRen.UI.Views.GoogleMaps
{
    [Preserve(AllMembers = true)]
    public class MapPolyline
    {
        public Guid Id { get; set; }

        public IEnumerable<GeoPosition> Points { get; set; }
    }
}
