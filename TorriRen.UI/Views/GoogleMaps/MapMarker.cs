/*
 * Data for one map pin: an id, a position, title and snippet text, and raw image bytes for an icon
 * and a secondary icon.
 */
using MvvmCross;
using TorriRen.Core.Models;
using System;

namespace TorriRen.UI.Views.GoogleMaps
{
    [Preserve(AllMembers = true)]
    public class MapMarker
    {
        public Guid Id { get; set; }

        public GeoPosition Position { get; set; }

        public string Title { get; set; }

        public string Snippet { get; set; }

        public byte[] Icon { get; set; }

        public byte[] SubIcon { get; set; }
    }
}
