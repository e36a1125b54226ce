/*
 * A container screen for one tracker. Prepare takes the list row passed in navigation and builds
 * two child view models, a details view and a trips view, both prepared with that same row. It
 * exposes them for the view to bind.
 */
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

using TorriRen.Core.Adapters;

using System;

namespace TorriRen.Core.ViewModels.Tracker
{
    [Preserve(AllMembers = true)]
    public class TrackerInfoViewModel : ViewModelBase<TrackerListItemViewModel>
    {
        private readonly IMvxViewModelLoader _viewModelLoader;


        public TrackerListItemViewModel Tracker { get; private set; }

        public TrackerDetailsViewModel DetailsViewModel { get; private set; }

        public Trips.TripsViewModel TripsViewModel { get; private set; }


        /// <summary>
        /// Title reads Tracker, which is null until Prepare has run, so binding Title earlier
        /// throws.
        /// </summary>
        public string Title => Tracker.Name;


        public TrackerInfoViewModel(ILocaleAdapter localeAdapter,
                                    IDeviceInfoAdapter deviceInfoAdapter,
                                    IExtendedUserDialogs dialogs,
                                    IMvxNavigationService navigationService,
                                    IMvxViewModelLoader viewModelLoader,
                                    ILoggerFactory loggerFactory) : base(localeAdapter,
                                                                         deviceInfoAdapter,
                                                                         dialogs,
                                                                         navigationService,
                                                                         loggerFactory)
        {
            _viewModelLoader = viewModelLoader;
        }


        public override void Prepare(TrackerListItemViewModel parameter)
        {
            // A null parameter is rejected here, before either child is loaded.
            Tracker = parameter ?? throw new ArgumentNullException(nameof(parameter));
            // The loader creates the child and runs its Prepare with the same row. The casts
            // assume it returns the requested type, and the two nulls pass no saved state or
            // navigation arguments.
            DetailsViewModel = (TrackerDetailsViewModel)_viewModelLoader.LoadViewModel(
                MvxViewModelRequest<TrackerDetailsViewModel>.GetDefaultRequest(), parameter, null, null);
            TripsViewModel = (Trips.TripsViewModel)_viewModelLoader.LoadViewModel(
                MvxViewModelRequest<Trips.TripsViewModel>.GetDefaultRequest(), parameter, null, null);
        }
    }
}
