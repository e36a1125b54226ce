/*
 * Loads one position-data snapshot from the API and builds tracker list, filter, polygon and
 * map-view items from it. InitAsync must succeed first: it fetches the data, creates two icon
 * caches and builds a filter configuration in which every status and group is selected. The Get
 * methods then read the shared fields on the thread pool. ApplyFilterAsync replaces the selection
 * that GetTrackerListAsync applies. CleanUpAsync clears all of this state, so the next InitAsync
 * fetches again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TorriRen.Core.Adapters;
using TorriRen.Core.Localization;
using TorriRen.Core.Models;
using TorriRen.Core.Models.API;
using static TorriRen.Core.Models.API.PositionDataMobileResponseModel;
using TorriRen.Core.Models.Tracker;
using TorriRen.Core.Services.API;
using TorriRen.Core.Services.Location;
using TorriRen.Core.ViewModels.Map;
using TorriRen.Core.ViewModels.Tracker;

namespace TorriRen.Core.Services.Tracker
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class TrackerService : ITrackerService
    {
        private readonly IApiService _apiService;

        private readonly ISettingsAdapter _settingsAdapter;
        private readonly ILocaleAdapter _localeAdapter;
        private readonly LocalizedResources _resources;
        private readonly IDeviceInfoAdapter _deviceInfoAdapter;

        private readonly ILogger<TrackerService> _logger;

        /// <summary>
        /// Snapshot from the last successful InitAsync; while it is null, every item-producing
        /// method yields an empty result.
        /// </summary>
        private PositionDataMobileResponseModel.PositionDataMobileModel _cachedData;
        /// <summary>
        /// Both caches are keyed by icon id and hold decoded image bytes; they are kept apart so
        /// that a marker icon id and a status icon id with the same number never share an entry.
        /// </summary>
        private IMemoryCache _iconsBase64Cache;
        private IMemoryCache _statusIconsBase64Cache;

        /// <summary>
        /// Set together with _cachedData in InitAsync; being non-null is what makes the service
        /// count as initialized.
        /// </summary>
        private FilterConfigModel _filterConfig;

        public TrackerService(IApiService apiService,
                              ISettingsAdapter settingsAdapter,
                              ILocaleAdapter localeAdapter,
                              IDeviceInfoAdapter deviceInfoAdapter,
                              ILogger<TrackerService> log)
        {
            _apiService = apiService;
            _settingsAdapter = settingsAdapter;
            _localeAdapter = localeAdapter;
            _resources = new LocalizedResources(localeAdapter);
            _deviceInfoAdapter = deviceInfoAdapter;
            _logger = log;
        }

        public bool IsInitialized => _filterConfig != null;

        public async Task<ApiClientResponse<bool, string>> InitAsync(bool forceRefresh)
        {
            _logger.LogDebug("InitAsync");

            // Without forceRefresh, an already loaded snapshot is reused and no request is sent.
            if (!forceRefresh && _cachedData != null)
            {
                return new ApiClientResponse<bool, string>(true);
            }

            try
            {
                // Anything thrown inside, by the API call or while building the filter from the
                // response, surfaces through this await and is turned into an error response by
                // the catch below.
                return await Task.Run(async () =>
                {
                    PositionDataMobileResponseModel posData =
                        await _apiService.GetPositionDataMobileAsync(_settingsAdapter.SeldenorAdrNr,
                                                                     _settingsAdapter.SeldenorDomain,
                                                                     _settingsAdapter.UsergroupMaster,
                                                                     _settingsAdapter.Login,
                                                                     _settingsAdapter.Password);
                    // A non-zero status code is a failure; only its message is returned, and the
                    // previous snapshot, filter and caches stay as they were.
                    if (posData.StatusCode != 0)
                    {
                        return new ApiClientResponse<bool, string>(posData.StatusMessage);
                    }

                    _logger.LogDebug("Obtained position data");

                    // Fresh caches are created so that images decoded from an earlier snapshot are
                    // not served for icon ids in the new one.
                    _iconsBase64Cache = new MemoryCache(new MemoryCacheOptions());
                    _statusIconsBase64Cache = new MemoryCache(new MemoryCacheOptions());

                    // Status entries are ordered by their Sort value, and every status id and
                    // group starts selected, so the first tracker list shows each marker whose
                    // status and group appear in the data.
                    _filterConfig = new FilterConfigModel
                    {
                        TrackerFilter = posData.PositionDataMobile.StatusIcons.OrderBy(si => si.Sort).Select(si => new TrackerFilterModel(si.Id, si.Text, isSelected: true)).ToList(),
                        GroupFilter = posData.PositionDataMobile.MarkersGroup.Select(mg => new GroupFilterModel(mg, isSelected: true)).ToList()
                    };
                    // Cached only once the filter is built, so data without its icon or group lists
                    // leaves the previous data and filter in place.
                    _cachedData = posData.PositionDataMobile;

                    return new ApiClientResponse<bool, string>(true);
                });
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Cannot get position data");

                return new ApiClientResponse<bool, string>(e.Message);
            }
        }

        public Task<IList<TrackerListItemViewModel>> GetTrackerListAsync()
        {
            // GetTrackerList is lazy, so ToList inside Task.Run makes the filtering and icon
            // decoding happen on the background thread rather than in the caller.
            return Task.Run<IList<TrackerListItemViewModel>>(() => GetTrackerList(_cachedData, _filterConfig, _iconsBase64Cache, _statusIconsBase64Cache).ToList());
        }

        public Task<IList<PolygonViewModel>> GetPolygonViewModels()
        {
            return Task.Run<IList<PolygonViewModel>>(() => GetPolygonList(_cachedData).ToList());
        }

        /// <summary>
        /// Afterwards IsInitialized is false, ApplyFilterAsync throws, the list methods return
        /// empty results, and InitAsync(false) fetches again because _cachedData is null.
        /// </summary>
        public Task CleanUpAsync()
        {
            _logger.LogDebug("CleanUpAsync");

            _cachedData = null;
            _filterConfig = null;
            _iconsBase64Cache?.Dispose();
            _iconsBase64Cache = null;
            _statusIconsBase64Cache?.Dispose();
            _statusIconsBase64Cache = null;

            return Task.CompletedTask;
        }

        public Task<IList<TrackerFilterItemViewModelBase>> GetFilterListAsync()
        {
            return Task.Run<IList<TrackerFilterItemViewModelBase>>(() =>
            {
                // Before initialization the result is null, not an empty list.
                if (_filterConfig == null) { return null; }

                // Items are ordered as status header, status items, group header, group items;
                // ApplyFilterAsync later picks the items out by type, so the headers it receives
                // back are ignored.
                List<TrackerFilterItemViewModelBase> list = new List<TrackerFilterItemViewModelBase>();

                if (_filterConfig.TrackerFilter != null)
                {
                    list.Add(new TrackerFilterHeaderItemViewModel(_localeAdapter, _deviceInfoAdapter, _resources["TrackerFilterPageLabelStatus"]));

                    // Reads status icons from _cachedData, which InitAsync sets in the same step
                    // as _filterConfig.
                    list.AddRange(_filterConfig.TrackerFilter.Select(tf => new TrackerFilterListViewModel(_localeAdapter, _deviceInfoAdapter, tf, GetIcon(tf.Id, _cachedData.StatusIcons, _statusIconsBase64Cache))));
                }

                if (_filterConfig.GroupFilter != null)
                {
                    list.Add(new TrackerFilterGroupHeaderItemViewModel(_localeAdapter, _deviceInfoAdapter, _resources["TrackerFilterPageLabelGroup"]));

                    list.AddRange(_filterConfig.GroupFilter.Select(gf => new TrackerFilterGroupListViewModel(_localeAdapter, _deviceInfoAdapter, gf)));
                }

                return list;
            });
        }

        public Task ApplyFilterAsync(IList<TrackerFilterItemViewModelBase> filters)
        {
            if (_filterConfig == null)
            {
                throw new InvalidOperationException("You cannot set new filter if the service is not initialized");
            }

            // Both lists are rebuilt from the view models' IsEnabled flags. If no item of one kind
            // is passed, that list becomes empty, and GetTrackerList then yields nothing, because
            // every marker needs a selected match in both lists.
            _filterConfig.TrackerFilter = filters.OfType<TrackerFilterListViewModel>().Select(vm => new TrackerFilterModel(vm.Id, vm.Title, vm.IsEnabled)).ToList();
            // Groups are identified only by title, matching how GetTrackerList compares them with
            // a marker's group.
            _filterConfig.GroupFilter = filters.OfType<TrackerFilterGroupListViewModel>().Select(vm => new GroupFilterModel(vm.Title, vm.IsEnabled)).ToList();

            return Task.CompletedTask;
        }

        public Task<IReadOnlyList<MapViewItemViewModel>> GetMapViewsAsync()
        {
            return Task.Run(() => GetMapViews(_cachedData).ToList().AsReadOnly() as IReadOnlyList<MapViewItemViewModel>);
        }

        /// <summary>
        /// Yields one map-view item per view in the snapshot, or nothing when the snapshot or its
        /// view list is null.
        /// </summary>
        private IEnumerable<MapViewItemViewModel> GetMapViews(PositionDataMobileResponseModel.PositionDataMobileModel cachedData)
        {
            if (cachedData == null)
            {
                _logger.LogWarning("GetMapViews is called when $cachedData is null");
                yield break;
            }

            if (cachedData.MapViews == null)
            {
                yield break;
            }

            foreach (var view in cachedData.MapViews)
            {
                yield return new MapViewItemViewModel(view);
            }
        }

        /// <summary>
        /// Yields one polygon item per polygon of each construction site, titled with the site's
        /// name and with its points copied into GeoPosition values.
        /// </summary>
        private IEnumerable<PolygonViewModel> GetPolygonList(PositionDataMobileResponseModel.PositionDataMobileModel cachedData)
        {
            if (cachedData == null)
            {
                _logger.LogWarning("GetPolygonList is called when $cachedData is null");
                yield break;
            }

            if (cachedData.ConstructionSites == null)
            {
                yield break;
            }

            foreach (var site in cachedData.ConstructionSites)
            {
                foreach (var polygon in site.Polygons)
                {
                    yield return new PolygonViewModel(_localeAdapter, _deviceInfoAdapter)
                    {
                        Id = polygon.Id,
                        Points = polygon.Points.Select(p => new GeoPosition(p.Latitude, p.Longitude)).ToList(),
                        Title = site.Bezeichnung
                    };
                }
            }
        }

        /// <summary>
        /// Markers are ordered by Inr. A marker is kept only when its group title matches a
        /// selected group entry and its status id matches a selected status entry. For example,
        /// with group A selected and status 3 deselected, a marker in group A with status 3 is
        /// skipped.
        /// </summary>
        private IEnumerable<TrackerListItemViewModel> GetTrackerList(PositionDataMobileResponseModel.PositionDataMobileModel cachedData,
                                                                     FilterConfigModel filterData,
                                                                     IMemoryCache iconsCache,
                                                                     IMemoryCache statusIconsCache)
        {
            if (cachedData == null)
            {
                _logger.LogWarning("GetTrackerList is called when $cachedData is null");
                yield break;
            }

            if (cachedData.Markers == null)
            {
                yield break;
            }

            if (filterData == null)
            {
                yield break;
            }

            foreach (MarkerModel marker in cachedData.Markers.OrderBy(m => m.Inr))
            {
                if (filterData.GroupFilter.Any(gf => gf.IsSelected && gf.Title == marker.Gruppe)
                    &&
                    filterData.TrackerFilter.Any(sf => sf.IsSelected && sf.Id == marker.Status))
                {
                    yield return new TrackerListItemViewModel()
                    {
                        MarkerIcon = GetIcon(marker.IconId, cachedData.Icons, iconsCache),
                        StatusIcon = GetIcon(marker.Status, cachedData.StatusIcons, statusIconsCache),
                        Group = marker.Gruppe,
                        Time = marker.Time,
                        Name = string.Join(" ", marker.Inr, marker.Bezeichnung),
                        Position = new GeoPosition(marker.Latitude, marker.Longitude),
                        Id = marker.Id,
                        INR = marker.Inr,
                        Description = marker.Bezeichnung,
                        Updated = marker.Time,
                        Status = GetIconText(marker.Status, cachedData.StatusIcons),
                        ConstructionSite = marker.ConstructionSite,
                        SerialNumber = marker.SerialNumber,
                        System = marker.GPSSystemName,
                        TrackerId = marker.IdTracker,
                        IsVehicle = marker.IsVehicle
                    };
                }
            }
        }

        /// <summary>
        /// Returns the text of the first icon with the given id, or null when the list is null or
        /// no icon matches.
        /// </summary>
        private string GetIconText(int iconId, IEnumerable<IconModel> icons)
        {
            if (icons == null)
            {
                return null;
            }

            IconModel icon = icons.FirstOrDefault(i => i.Id == iconId);
            if (icon == null)
            {
                return null;
            }

            return icon.Text;
        }

        /// <summary>
        /// Returns null without touching the cache when the icon list is null. Otherwise the image
        /// for an id is looked up and decoded only on its first request to this cache, and later
        /// requests get the stored result.
        /// </summary>
        private byte[] GetIcon(int iconId, IEnumerable<IconModel> icons, IMemoryCache iconsCache)
        {
            if (icons == null)
            {
                return null;
            }

            return iconsCache.GetOrCreate(iconId, entry =>
            {
                // An id with no matching icon gives null, so the caller shows no image.
                IconModel icon = icons.FirstOrDefault(i => i.Id == iconId);
                if (icon == null)
                {
                    return null;
                }

                try
                {
                    // Malformed base64 raises FormatException here; the catch turns it into null,
                    // so one bad image yields a missing icon instead of failing the whole list.
                    return Convert.FromBase64String(icon.Image);
                }
                catch
                {
                    return null;
                }
            });
        }
    }
}
