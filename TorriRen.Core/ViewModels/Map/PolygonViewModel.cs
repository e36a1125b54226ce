/*
 * Holds one map polygon's identifier, title and sequence of geographic positions as plain settable
 * properties.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models;

namespace TorriRen.Core.ViewModels.Map
{
    [Preserve(AllMembers = true)]
    public class PolygonViewModel : ViewModelBase
    {
        public Guid Id { get; set; }

        public IEnumerable<GeoPosition> Points { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Only forwards both adapters to the base class; the properties stay unset until assigned.
        /// </summary>
        public PolygonViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter) : base(localeAdapter, deviceInfoAdapter)
        {

        }
    }
}
