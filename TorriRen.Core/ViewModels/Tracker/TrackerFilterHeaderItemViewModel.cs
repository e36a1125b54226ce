/*
 * A section header row in the tracker filter list that carries only a fixed title. A tap on a
 * plain header toggles every tracker row, and the group header derives from this type.
 */
using MvvmCross;

using TorriRen.Core.Adapters;

namespace TorriRen.Core.ViewModels.Tracker
{
    [Preserve(AllMembers = true)]
    public class TrackerFilterHeaderItemViewModel : TrackerFilterItemViewModelBase
    {
        public TrackerFilterHeaderItemViewModel(ILocaleAdapter localeAdapter,
                                                IDeviceInfoAdapter deviceInfoAdapter,
                                                string sectionTitle) : base(localeAdapter, deviceInfoAdapter)
        {
            SectionTitle = sectionTitle;
        }


        public string SectionTitle { get; }
    }
}
