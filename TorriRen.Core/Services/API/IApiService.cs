/*
 * Asynchronous backend calls for sign-in and account data, tracker positions, load and trips, and
 * address lookup and geocoding. Several methods take the username and password as arguments, so
 * callers supply them on every such call. Each call returns a typed response model.
 */
using System;
using System.Threading.Tasks;
using MvvmCross;
using TorriRen.Core.Models;
using TorriRen.Core.Models.API;
using TorriRen.Core.ViewModels.Tracker.Trips;

namespace TorriRen.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public interface IApiService
    {
        Task<LoginResponseModel> LogInAsync(LoginRequestModel request);

        Task<LicenseResponseModel> GetLicenseInfoAsync(string kundenNr, Guid userGuid);

        Task<UserPasswordLostResponseModel> ResetPasswordAsync(UserPasswordLostRequestModel request);

        Task<UsergroupResponseModel> GetUsergroupAsync(string kundenNr, string username,
                                                              string password, string domain);

        Task<PositionDataMobileResponseModel> GetPositionDataMobileAsync(
            string kundenNr, string domain, string usergroup, string username, string password);

        Task<TrackerAuslastungResponseModel> GetTrackerAuslastungAsync(
            Guid trackerId, string username, string password);

        Task<AddressResolverResponseModel> GetAddressForLocationAsync(
            GeoPosition position, string username, string password);

        /// <summary>
        /// Takes the API key explicitly, unlike ILocationApiService.GeocodeAsync, which takes only
        /// the address.
        /// </summary>
        Task<GoogleMapsGeocodingResponseModel> GeocodeAsync(string address, string apiKey);

        /// <summary>
        /// The start and end values bound the time window; minDurationForTrip is a TimeSpan, the
        /// same type that SettingsAdapter.MinDurationForTrip returns.
        /// </summary>
        Task<TripsResponseModel> GetTripsAsync(Guid trackerId, DateTime start, DateTime end, TripCalculationMode calculationMode,
                                               bool loadAddresses, TimeSpan minDurationForTrip);
    }
}
