/*
 * Wraps one map-view entry from the position-data response as a filterable list item. The
 * constructor copies its label, coordinates and zoom once, and Apply matches filter text against
 * that label.
 */
using MvvmCross;
using TorriRen.Core.Helpers;
using TorriRen.Core.Models;
using TorriRen.Core.Models.API;
using System;

namespace TorriRen.Core.ViewModels.Map
{
    [Preserve(AllMembers = true)]
    public class MapViewItemViewModel : ViewModelBase, IFilterable
    {
        public string Title { get; }

        public GeoPosition Position { get; }

        public int Zoom { get; }

        public MapViewItemViewModel(PositionDataMobileResponseModel.MapViewModel model) : base(null, null)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));

            Title = model.Bezeichnung;
            Position = new GeoPosition(model.Latitude, model.Longitude);
            Zoom = model.Zoom;
        }

        /// <summary>
        /// Case-insensitive substring test under the invariant culture, so filter "hafen" matches
        /// the title "Nordhafen". A null title yields false instead of throwing.
        /// </summary>
        public bool Apply(string filter)
        {
            return Title?.Contains(filter, StringComparison.InvariantCultureIgnoreCase) ?? false;
        }
    }
}
