/*
 * Fetches tracker data from the API service with the stored login and password, and turns it into
 * results ready for display: an address string for a position, an OxyPlot column chart of
 * utilisation entries, and an ordered list of trip view models. Address lookups share one
 * semaphore that allows three requests at a time. Both public trip methods go through one private
 * builder, whose isVehicle flag picks the calculation mode, the view model for each trip type and
 * the kind of summary. Request failures are logged and come back as null or as an error response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models;
using TorriRen.Core.Models.API;
using TorriRen.Core.Services.API;
using TorriRen.Core.Services.Location;
using TorriRen.Core.ViewModels.Tracker.Trips;

namespace TorriRen.Core.Services.Tracker
{
    [Preserve(AllMembers = true)]
    public class TrackerInfoService : ITrackerInfoService
    {
        /// <summary>
        /// Sets the size of the semaphore created in the constructor, and so how many address
        /// requests may run at once.
        /// </summary>
        private const int MaxConcurrentAddressResolvers = 3;
        private readonly IApiService _apiService;
        private readonly IGeoLocationService _geoLocationService;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly ILogger<TrackerInfoService> _logger;
        private readonly ILocaleAdapter _localeAdapter;
        private readonly IDeviceInfoAdapter _deviceInfoAdapter;
        /// <summary>
        /// Shared by every ResolveAddressAsync call on this instance: when many items ask for
        /// addresses at the same time, three API requests run and the others wait asynchronously
        /// for a free slot.
        /// </summary>
        private readonly SemaphoreSlim _addressResolverSemaphore;

        public TrackerInfoService(IApiService apiService,
            IGeoLocationService geoLocationService,
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            ISettingsAdapter settingsAdapter,
            ILogger<TrackerInfoService> log)
        {
            _apiService = apiService;
            _geoLocationService = geoLocationService;
            _localeAdapter = localeAdapter;
            _deviceInfoAdapter = deviceInfoAdapter;
            _settingsAdapter = settingsAdapter;
            _addressResolverSemaphore = new SemaphoreSlim(MaxConcurrentAddressResolvers);
            _logger = log;
        }

        public Task<string> ResolveAddressAsync(GeoPosition position)
        {
            return Task.Run(async () =>
            {
                AddressResolverResponseModel response;
                // The wait comes before the try, so the finally block releases only a slot that
                // was actually taken.
                await _addressResolverSemaphore.WaitAsync();
                try
                {
                    response = await _apiService.GetAddressForLocationAsync(position,
                        _settingsAdapter.Login,
                        _settingsAdapter.Password);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Cannot execute GetAddressForLocationAsync request");
                    // Returning from inside the try still runs the finally block, so a failed
                    // request frees its slot too.
                    return null;
                }
                finally
                {
                    _addressResolverSemaphore.Release();
                }

                // A response with no Address gives null. Otherwise, for example, Address "Main St
                // 1", Zip "12345" and City "Springfield" give "Main St 1, 12345 Springfield"; a
                // null part becomes an empty string.
                return response?.Address == null
                    ? null
                    : $"{response.Address.Address}, {response.Address.Zip} {response.Address.City}";
            });
        }

        /// <summary>
        /// Builds a column chart of the tracker's utilisation entries. This call does not use the
        /// address semaphore, and a failed request gives null.
        /// </summary>
        public Task<PlotModel> GetTrackerDetailsChartAsync(Guid trackerId)
        {
            return Task.Run(async () =>
            {
                TrackerAuslastungResponseModel response;
                try
                {
                    response = await _apiService.GetTrackerAuslastungAsync(trackerId,
                        _settingsAdapter.Login,
                        _settingsAdapter.Password);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Cannot execute GetTrackerAuslastung request");
                    return null;
                }

                // No answer or no utilisation entries means no chart; callers get null just as they
                // do when the request fails.
                if (response?.Auslastungen == null || response.Auslastungen.Length == 0)
                    return null;

                var plotModel = new PlotModel
                {
                    LegendPlacement = LegendPlacement.Outside,
                    LegendPosition = LegendPosition.BottomCenter,
                    LegendOrientation = LegendOrientation.Horizontal,
                    LegendBorderThickness = 0
                };

                // One series; each column is labelled inside with two decimals, so a Menge of
                // 3.456 shows as "3.46".
                var series = new ColumnSeries
                {
                    FillColor = OxyColor.FromRgb(0x00, 0x8a, 0xcb),
                    IsStacked = true,
                    StrokeColor = OxyColors.Transparent,
                    StrokeThickness = 1,
                    LabelPlacement = LabelPlacement.Inside,
                    LabelFormatString = "{0:0.00}",
                    TextColor = OxyColors.Black
                };

                var xAxis = new CategoryAxis
                {
                    Position = AxisPosition.Bottom,
                    IsZoomEnabled = false,
                    IsPanEnabled = false
                };

                // The value axis cannot go below zero, starts right at the lowest value and leaves
                // 6% padding above the tallest column. Zoom and pan are off on both axes.
                var yAxis = new LinearAxis
                {
                    Position = AxisPosition.Left,
                    MinimumPadding = 0, MaximumPadding = 0.06,
                    AbsoluteMinimum = 0,
                    IsZoomEnabled = false,
                    IsPanEnabled = false
                };

                foreach (var item in response.Auslastungen)
                {
                    // A category index of -1 makes OxyPlot place each column by its position in
                    // Items, so the i-th column matches the i-th label added on the next line.
                    series.Items.Add(new ColumnItem(item.Menge, -1));
                    xAxis.Labels.Add(item.DateShort);
                }

                plotModel.Series.Add(series);
                plotModel.Axes.Add(xAxis);
                plotModel.Axes.Add(yAxis);

                return plotModel;
            });
        }

        /// <summary>
        /// Asks for one whole calendar day: a date of 14:30 on some day becomes the range from that
        /// day's midnight to the next midnight.
        /// </summary>
        private Task<ApiClientResponse<IList<TripItemViewModelBase>, string>> GetTripsInfoAsync(Guid trackerId, DateTime date,
            bool isVehicle, TimeSpan minDurationForTrip)
        {
            return Task.Run(async () =>
            {
                TripsResponseModel response;
                try
                {
                    response = await _apiService.GetTripsAsync(trackerId, date.Date, date.Date.AddDays(1),
                        isVehicle ? TripCalculationMode.Driving : TripCalculationMode.Working, true, minDurationForTrip);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Cannot execute GetTripsAsync request");
                    // The exception message becomes the error of the response, so the caller
                    // receives a failure and not an exception.
                    return new ApiClientResponse<IList<TripItemViewModelBase>, string>(e.Message);
                }

                // A null response makes the null-conditional comparison true, so the check stops
                // there and never reads Trips. A nonzero status or a null trip list also becomes
                // an error carrying StatusMessage.
                if (response?.StatusCode != 0 || response.Trips == null)
                    return new ApiClientResponse<IList<TripItemViewModelBase>, string>(response?.StatusMessage);

                var items = new List<TripItemViewModelBase>();
                // In vehicle mode Driving maps to a driving item and Working to a staying item. In
                // runtime mode both map to a runtime item. Staying always maps to a staying item,
                // and any other status is logged and dropped.
                foreach (var trip in response.Trips)
                {
                    if (trip.TripType == TripStatus.Driving)
                    {
                        if (isVehicle)
                            items.Add(GetDrivingViewModel(trip));
                        else
                            items.Add(GetRuntimeViewModel(trip));
                    }
                    else if (trip.TripType == TripStatus.Working)
                    {
                        if (isVehicle)
                            items.Add(GetStayingViewModel(trip));
                        else
                            items.Add(GetRuntimeViewModel(trip));
                    }
                    else if (trip.TripType == TripStatus.Staying)
                    {
                        items.Add(GetStayingViewModel(trip));
                    }
                    else
                    {
                        _logger.LogError("Undefined trip status: " + trip.TripType);
                    }
                }

                // An empty list is returned as a success with no summary and no first or last
                // flags.
                if (!items.Any())
                    return new ApiClientResponse<IList<TripItemViewModelBase>, string>(items);

                // The summary is built only when there are items. It uses the driving, staying and
                // distance totals in vehicle mode, and the run time and end battery level in
                // runtime mode.
                var summary = response.Summary;
                TripItemViewModelBase summaryItem;
                if (isVehicle)
                {
                    summaryItem = new TripItemSummaryViewModel(
                        _localeAdapter,
                        _deviceInfoAdapter,
                        TimeSpan.FromHours(summary.DrivingDurationInHours),
                        TimeSpan.FromHours(summary.StayingDurationInHours),
                        summary.Distance);
                }
                else
                {
                    summaryItem = new TripItemRuntimeSummaryViewModel(_localeAdapter,
                        _deviceInfoAdapter,
                        TimeSpan.FromHours(summary.RunTimeInHours),
                        summary.BatteryPowerEnd);
                }

                // When the day starts with a driving or runtime item, a location item at that
                // item's position is put in front, so the list opens on a starting point. A list
                // that begins with a staying item gets none.
                if (items.First().Type == TripItemType.Driving ||
                    items.First().Type == TripItemType.Runtime)
                {
                    var startPos = items.First().Position;
                    items.Insert(0,
                        new TripItemViewModel(this, _localeAdapter, _deviceInfoAdapter, startPos));
                }

                // The flags are set before the summary goes in, so IsFirst lands on the first real
                // item. For example, [Driving, Staying] becomes [Start, Driving, Staying] with
                // flags on Start and Staying, then [Summary, Start, Driving, Staying].
                items.First().IsFirst = true;
                items.Last().IsLast = true;

                items.Insert(0, summaryItem);

                return new ApiClientResponse<IList<TripItemViewModelBase>, string>(items);
            });
        }

        /// <summary>
        /// Copies each position into a GeoPosition. The runtime item keeps only the time of day of
        /// StartDateTime, together with RunTimeInHours and BatteryPowerEnd.
        /// </summary>
        private TripItemRuntimeViewModel
            GetRuntimeViewModel(Trip model)
        {
            var positions = new List<GeoPosition>();
            foreach (var pModel in model.Positions)
            {
                positions.Add(new GeoPosition(pModel.Latitude, pModel.Longitude));
            }

            return new TripItemRuntimeViewModel(_geoLocationService,
                _localeAdapter,
                _deviceInfoAdapter,
                positions,
                model.StartDateTime.TimeOfDay, TimeSpan.FromHours(model.RunTimeInHours),
                model.BatteryPowerEnd);
        }

        /// <summary>
        /// Uses DurationInHours rather than the run time, and adds speed and distance.
        /// </summary>
        private TripItemDrivingViewModel GetDrivingViewModel(Trip model)
        {
            var positions = new List<GeoPosition>();
            foreach (var pModel in model.Positions)
            {
                positions.Add(new GeoPosition(pModel.Latitude, pModel.Longitude));
            }

            return new TripItemDrivingViewModel(_geoLocationService,
                _localeAdapter,
                _deviceInfoAdapter,
                positions,
                model.StartDateTime.TimeOfDay, TimeSpan.FromHours(model.DurationInHours),
                model.Speed, model.Distance);
        }

        /// <summary>
        /// Unlike the driving and runtime items, the staying item gets this service instead of the
        /// geolocation service, along with its positions, start time of day and duration.
        /// </summary>
        private TripItemStayingViewModel GetStayingViewModel(Trip model)
        {
            var positions = new List<GeoPosition>();
            foreach (var pModel in model.Positions)
            {
                positions.Add(new GeoPosition(pModel.Latitude, pModel.Longitude));
            }

            return new TripItemStayingViewModel(this, _localeAdapter, _deviceInfoAdapter,
                positions,
                model.StartDateTime.TimeOfDay, TimeSpan.FromHours(model.DurationInHours));
        }

        /// <summary>
        /// Vehicle view: uses the Driving calculation mode and the summary with driving time,
        /// staying time and distance.
        /// </summary>
        public Task<ApiClientResponse<IList<TripItemViewModelBase>, string>> GetTripsInfoAsync(Guid trackerId, DateTime date,
            TimeSpan minDurationForTrip)
        {
            return GetTripsInfoAsync(trackerId, date,
                true, minDurationForTrip);
        }

        /// <summary>
        /// Runtime view: uses the Working calculation mode and the summary with run time and
        /// battery level.
        /// </summary>
        public Task<ApiClientResponse<IList<TripItemViewModelBase>, string>> GetRuntimeInfoAsync(Guid trackerId, DateTime date,
            TimeSpan minDurationForTrip)
        {
            return GetTripsInfoAsync(trackerId, date,
                false, minDurationForTrip);
        }
    }
}
