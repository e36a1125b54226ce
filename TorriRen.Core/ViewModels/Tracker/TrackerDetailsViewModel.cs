/*
 * Shows one tracker's resolved street address and a details chart. The tracker arrives through
 * Prepare before any loading starts. PostInitialize and RefreshCommand both call the same loader,
 * which toggles IsBusy around the two service calls.
 */
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Microsoft.Extensions.Logging;
using OxyPlot;
using TorriRen.Core.Adapters;
using TorriRen.Core.Services.Tracker;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TorriRen.Core.ViewModels.Tracker
{
	[Preserve(AllMembers = true)]
	public class TrackerDetailsViewModel : ViewModelBase<TrackerListItemViewModel>
	{
		readonly ITrackerInfoService _trackerInfoService;

		string _address;
		PlotModel _chart;

		ICommand _refreshCommand;

		public TrackerListItemViewModel Tracker { get; private set; }

		public string Address
		{
			get => _address;
			set => SetProperty(ref _address, value);
		}

		public PlotModel Chart
		{
			get => _chart;
			set => SetProperty(ref _chart, value);
		}

		/// <summary>
		/// Built once on first read and reused, so bindings keep getting the same command instance.
		/// </summary>
		public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new ExtendedMvxAsyncCommand(UpdateDetailsAsync));

		public TrackerDetailsViewModel(
			ILocaleAdapter localeAdapter,
			IDeviceInfoAdapter deviceInfoAdapter,
			IExtendedUserDialogs dialogs,
			IMvxNavigationService navigationService,
			ITrackerInfoService trackerInfoService,
			ILoggerFactory loggerFactory)
			: base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
		{
			_trackerInfoService = trackerInfoService;
		}

		public override void Prepare(TrackerListItemViewModel parameter)
		{
			// A null parameter is rejected here because UpdateDetailsAsync reads Tracker.Position
			// and Tracker.TrackerId without checks.
			Tracker = parameter ?? throw new ArgumentNullException(nameof(parameter));
		}

		/// <summary>
		/// ViewModelBase calls this once per instance, from Initialize on iOS or from ViewAppearing
		/// on Android.
		/// </summary>
		public override Task PostInitialize()
		{
			return UpdateDetailsAsync();
		}

		/// <summary>
		/// The address and the chart load one after the other, so the chart waits for the address
		/// lookup. IsBusy is reset even when either throws.
		/// </summary>
		async Task UpdateDetailsAsync()
		{
			IsBusy = true;

			try
			{
				// Address is assigned before the chart request starts. If the address lookup
				// throws, Chart keeps its previous value.
				Address = await _trackerInfoService.ResolveAddressAsync(Tracker.Position);
				Chart = await _trackerInfoService.GetTrackerDetailsChartAsync(Tracker.TrackerId);
			}
			finally
			{
				IsBusy = false;
			}
		}
	}
}
