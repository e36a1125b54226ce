/*
 * Abstract base for trip list items: subclasses supply the item type, position and detail loading,
 * while the base holds the selection and first/last flags.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models;

namespace TorriRen.Core.ViewModels.Tracker.Trips
{
    [MvvmCross.Preserve(AllMembers = true)]
    public abstract class TripItemViewModelBase
        : ViewModelBase
    {
        private bool _isSelected;
        private ICommand _loadDetailsCommand;
        public abstract TripItemType Type { get; }
        public abstract GeoPosition Position { get; }
        public bool IsFirst { get; set; }
        public bool IsLast { get; set; }
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
        /// <summary>
        /// Built on first access and then reused, so every binding gets the same command instance;
        /// running it awaits the subclass's LoadDetailsAsync.
        /// </summary>
        public ICommand LoadDetailsCommand => _loadDetailsCommand ?? (_loadDetailsCommand = new ExtendedMvxAsyncCommand(async () => await LoadDetailsAsync()));
        protected abstract Task LoadDetailsAsync();
        protected TripItemViewModelBase(ILocaleAdapter localeAdapter, IDeviceInfoAdapter deviceInfoAdapter) 
            : base(localeAdapter, deviceInfoAdapter)
        {
        }
    }
}
