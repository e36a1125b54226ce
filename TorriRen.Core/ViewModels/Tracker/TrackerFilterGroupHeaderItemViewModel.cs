/*
 * A header row for the group section of the tracker filter list. It adds no state to its base.
 * TrackerFilterViewModel checks for this exact type so that a tap on it toggles every group row at
 * once.
 */
using MvvmCross;

using TorriRen.Core.Adapters;

namespace TorriRen.Core.ViewModels.Tracker
{
    [Preserve(AllMembers = true)]
    public class TrackerFilterGroupHeaderItemViewModel : TrackerFilterHeaderItemViewModel
    {
        public TrackerFilterGroupHeaderItemViewModel(ILocaleAdapter localeAdapter,
                                                     IDeviceInfoAdapter deviceInfoAdapter,
                                                     string sectionTitle) : base(localeAdapter, deviceInfoAdapter, sectionTitle)
        {
        }
    }
}
