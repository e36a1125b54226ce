/*
 * Declares the tracker contract: a refreshable initialization that reports a bool result or a
 * string error, async queries building tracker list, polygon, filter and map view models, filter
 * application, and cleanup.
 */
using MvvmCross;
using TorriRen.Core.Models.API;
using TorriRen.Core.ViewModels.Map;
using TorriRen.Core.ViewModels.Tracker;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorriRen.Core.Services.Tracker
{
    [Preserve(AllMembers = true)]
    public interface ITrackerService
    {
        bool IsInitialized { get; }

        Task<ApiClientResponse<bool, string>> InitAsync(bool forceRefresh);

        Task<IList<TrackerListItemViewModel>> GetTrackerListAsync();

        Task<IList<PolygonViewModel>> GetPolygonViewModels();

        Task CleanUpAsync();

        Task<IList<TrackerFilterItemViewModelBase>> GetFilterListAsync();

        /// <summary>
        /// Takes the same base filter item type that GetFilterListAsync returns, so that list can
        /// be passed back.
        /// </summary>
        Task ApplyFilterAsync(IList<TrackerFilterItemViewModelBase> filters);

        Task<IReadOnlyList<MapViewItemViewModel>> GetMapViewsAsync();

    }
}
