/*
 * One selectable tracker row in the filter list. It copies the id, title and selection from a
 * TrackerFilterModel and holds an icon that is passed in separately.
 */
using MvvmCross;

using TorriRen.Core.Adapters;
using TorriRen.Core.Models.Tracker;

namespace TorriRen.Core.ViewModels.Tracker
{
    [Preserve(AllMembers = true)]
    public class TrackerFilterListViewModel : TrackerFilterItemViewModelBase
    {
        private bool _isSelected;


        public int Id { get; }

        public string Title { get; }

        public bool IsEnabled
        {
            get => _isSelected;
            set => this.SetProperty(ref _isSelected, value);
        }

        public byte[] Icon { get; set; }


        public TrackerFilterListViewModel(ILocaleAdapter localeAdapter,
                                          IDeviceInfoAdapter deviceInfoAdapter,
                                          TrackerFilterModel model,
                                          byte[] icon) : base(localeAdapter, deviceInfoAdapter)
        {
            Id = model.Id;
            Title = model.Title;
            Icon = icon;
            // The value is written to the field rather than through IsEnabled, so building the row
            // raises no change notification.
            _isSelected = model.IsSelected;
        }
    }
}
