/*
 * One selectable group row in the tracker filter list, built from a GroupFilterModel. The filter
 * screen flips its IsEnabled on a tap and later hands the whole list back to the tracker service.
 */
using MvvmCross;

using TorriRen.Core.Adapters;
using TorriRen.Core.Models.Tracker;

namespace TorriRen.Core.ViewModels.Tracker
{
    [Preserve(AllMembers = true)]
    public class TrackerFilterGroupListViewModel : TrackerFilterItemViewModelBase
    {
        private bool _isSelected;


        public string Title { get; }


        public bool IsEnabled
        {
            get => _isSelected;
            // SetProperty stores the value and raises a change notification only when it differs,
            // so bound checkmarks follow toggles made by the filter screen.
            set => this.SetProperty(ref _isSelected, value);
        }


        public TrackerFilterGroupListViewModel(ILocaleAdapter localeAdapter,
                                               IDeviceInfoAdapter deviceInfoAdapter,
                                               GroupFilterModel model) : base(localeAdapter, deviceInfoAdapter)
        {
            Title = model.Title;
            _isSelected = model.IsSelected;
        }
    }
}
