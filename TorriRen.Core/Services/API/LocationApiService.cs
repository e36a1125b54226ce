/*
 * Turns an address typed by the user into a GeoPosition. It calls ApiService.GeocodeAsync with the
 * key from IGoogleApiAdapter and never lets an exception escape, so every outcome comes back as an
 * ApiClientResponse built from either a position or a text.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models;
using TorriRen.Core.Models.API;

namespace TorriRen.Core.Services.API
{
    /// <summary>
    /// Geocodes typed text with the app's Google key; the first result wins.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class LocationApiService : ILocationApiService
    {
        private readonly IApiService _apiService;
        private readonly IGoogleApiAdapter _googleApiAdapter;

        public LocationApiService(IApiService apiService, IGoogleApiAdapter googleApiAdapter)
        {
            _apiService = apiService;
            _googleApiAdapter = googleApiAdapter;
        }

        public async Task<ApiClientResponse<GeoPosition, string>> GeocodeAsync(string address)
        {
            try
            {
                var response = await _apiService.GeocodeAsync(address, _googleApiAdapter.ApiKey);
                // Each step is null-checked, so a missing body, an empty results array and a
                // result without geometry all end as a null location.
                var location = response?.Results?.FirstOrDefault()?.Geometry?.Location;
                // Both conditions are needed: a status other than OK fails even when a location
                // came back.
                if (response?.Status == "OK" && location != null)
                {
                    return new ApiClientResponse<GeoPosition, string>(new GeoPosition(location.Lat, location.Lng));
                }

                // Google's own text when it sends one, otherwise its status code, e.g. ZERO_RESULTS.
                return new ApiClientResponse<GeoPosition, string>(response?.ErrorMessage ?? response?.Status);
            }
            catch (Exception e)
            {
                // HTTP errors, timeouts and unreadable JSON from SendAsync all arrive here, and
                // only their message text is kept.
                return new ApiClientResponse<GeoPosition, string>(e.Message);
            }
        }
    }
}
