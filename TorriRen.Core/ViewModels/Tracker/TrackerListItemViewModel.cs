/*
 * A tracker row in the list screen. It holds settable display fields filled in by whoever builds
 * it, plus a text match used by the list's search box.
 */
using MvvmCross;

using TorriRen.Core.Models;
using System;

namespace TorriRen.Core.ViewModels.Tracker
{
    [Preserve(AllMembers = true)]
    public class TrackerListItemViewModel : ViewModelBase, IFilterable
    {
        public byte[] MarkerIcon { get; set; }

        public byte[] StatusIcon { get; set; }

        public string Group { get; set; }

        public string Time { get; set; }

        public string Name { get; set; }

        public GeoPosition Position { get; set; }

        public string INR { get; set; }

        public string Description { get; set; }

        public string Updated { get; set; }

        public string Status { get; set; }

        public string ConstructionSite { get; set; }

        public string SerialNumber { get; set; }

        public string System { get; set; }


        public Guid Id { get; set; }

        public Guid TrackerId { get; set; }

        public bool IsVehicle { get; set; }


        /// <summary>
        /// The base gets null for both adapters, so a row can be built without any injected
        /// services.
        /// </summary>
        public TrackerListItemViewModel() : base(null, null)
        {
        }


        /// <summary>
        /// Returns true when Name, Time or Group contains the filter, ignoring case under invariant
        /// rules; null fields never match. Example: "van" matches the Name "Van 12". A null filter
        /// would make Contains throw, and the list screen passes only non-empty text.
        /// </summary>
        public bool Apply(string filter)
        {
            return Name?.Contains(filter, StringComparison.InvariantCultureIgnoreCase) == true ||
                   Time?.Contains(filter, StringComparison.InvariantCultureIgnoreCase) == true ||
                   Group?.Contains(filter, StringComparison.InvariantCultureIgnoreCase) == true;
        }
    }
}
