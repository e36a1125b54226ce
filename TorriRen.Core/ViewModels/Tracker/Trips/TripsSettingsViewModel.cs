/*
 * A trip settings dialog for the minimum trip duration. Prepare copies the stored TimeSpan into
 * whole minutes for editing, and UpdateCommand writes it back through ISettingsAdapter. The dialog
 * closes with true only when the stored value changed, which lets the caller tell whether anything
 * changed.
 */
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Navigation;

using TorriRen.Core.Adapters;
using TorriRen.Core.Models.Base;

using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TorriRen.Core.ViewModels.Tracker.Trips
{
    [Preserve(AllMembers = true)]
    public class TripsSettingsViewModel : ViewModelResultBase<ValueWrapper<bool>>
    {
        private readonly ISettingsAdapter _settingsAdapter;


        public int MinDurationForTripInMinutes
        {
            get => _minDurationForTripInMinutes;
            set => this.SetProperty(ref _minDurationForTripInMinutes, value);
        }

        /// <summary>
        /// Both commands are created on first read and cached in their fields.
        /// </summary>
        public ICommand UpdateCommand => _updateCommand ?? (_updateCommand = new ExtendedMvxAsyncCommand(UpdateSettingsAsync));

        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new ExtendedMvxAsyncCommand(CloseAsync));


        private async Task UpdateSettingsAsync()
        {
            var minDurationForTrip = TimeSpan.FromMinutes(MinDurationForTripInMinutes);

            // Whole minutes are compared against the stored TimeSpan. Example: with 90 minutes
            // stored and the field left at 90, the dialog closes with false and writes nothing.
            if (_settingsAdapter.MinDurationForTrip == minDurationForTrip)
            {
                await CloseAsync(new ValueWrapper<bool>(false));
                return;
            }

            _settingsAdapter.MinDurationForTrip = minDurationForTrip;
            await CloseAsync(new ValueWrapper<bool>(true));
        }


        private int _minDurationForTripInMinutes;

        private System.Windows.Input.ICommand _updateCommand;

        private System.Windows.Input.ICommand _cancelCommand;


        public TripsSettingsViewModel(ILocaleAdapter localeAdapter,
                                      IDeviceInfoAdapter deviceInfoAdapter,
                                      IExtendedUserDialogs dialogs,
                                      IMvxNavigationService navigationService,
                                      ILoggerFactory loggerFactory,
                                      ISettingsAdapter settingsAdapter) : base(localeAdapter, deviceInfoAdapter, dialogs,
                                                                               navigationService, loggerFactory)
        {
            _settingsAdapter = settingsAdapter;
        }

        public override void Prepare()
        {
            // Convert.ToInt32 rounds to the nearest integer, with halves going to even. Example: a
            // stored 2.5 minutes shows as 2, and saving that unchanged stores 2 minutes and
            // reports a change.
            MinDurationForTripInMinutes = Convert.ToInt32(_settingsAdapter.MinDurationForTrip.TotalMinutes);
        }
    }
}
