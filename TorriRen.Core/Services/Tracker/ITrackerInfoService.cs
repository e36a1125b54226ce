/*
 * Tracker operations that return ready-to-use results: an address as text, an OxyPlot chart of
 * tracker details, and trip or runtime items as view models for a given date.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross;
using OxyPlot;
using TorriRen.Core.Models;
using TorriRen.Core.Models.API;
using TorriRen.Core.ViewModels.Tracker.Trips;

namespace TorriRen.Core.Services.Tracker
{
    [Preserve(AllMembers = true)]
    public interface ITrackerInfoService
    {
        Task<string> ResolveAddressAsync(GeoPosition position);

        Task<PlotModel> GetTrackerDetailsChartAsync(Guid trackerId);

        /// <summary>
        /// Both list methods wrap their items in an ApiClientResponse with a string second type
        /// argument and take the same minimum trip duration.
        /// </summary>
        Task<ApiClientResponse<IList<TripItemViewModelBase>, string>> GetTripsInfoAsync(Guid trackerId,
                                                                                        DateTime date,
                                                                                        TimeSpan minDurationForTrip);

        Task<ApiClientResponse<IList<TripItemViewModelBase>, string>> GetRuntimeInfoAsync(Guid trackerId,
                                                                                          DateTime date,
                                                                                          TimeSpan minDurationForTrip);
    }
}
