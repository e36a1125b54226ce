/*
 * Sends every backend and geocoding request through one HttpClient built on the platform's native
 * handler. Each public method asks ISeldenorUriBuilder for the address, appends the user's name
 * and password as query parameters where the endpoint needs them, and passes the result to
 * SendAsync. SendAsync serialises an optional body, sends the request, checks the status and
 * deserialises the reply into the expected model. Two limits bound every call: the client's
 * ServerTimeout and a per-call cancellation after MaximumExecutionTime, whichever passes first.
 * Failures reach the caller as exceptions.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using Newtonsoft.Json;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models;
using TorriRen.Core.Models.API;

namespace TorriRen.Core.Services.API
{
    /// <summary>
    /// JSON over HTTP with the models' JsonProperty names. Credentials go as the query parameters
    /// username and password; geocoding goes to the address in GOOGLE_GEOCODING_URL.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ApiService : IApiService
    {
        public const string GeocodingUrlVariable = "GOOGLE_GEOCODING_URL";
        /// <summary>
        /// Name of the user setting that holds the usergroups.
        /// </summary>
        private const string UsergroupSetting = "Usergroup";

        /// <summary>
        /// Read once when the service is built, so a later change to the variable has no effect on
        /// this instance.
        /// </summary>
        private readonly string _geocodingUrl = Environment.GetEnvironmentVariable(GeocodingUrlVariable);
        private readonly ISeldenorUriBuilder _uriBuilder;
        private readonly INativeHttpAdapter _nativeHttpAdapter;
        /// <summary>
        /// One client serves every call for the whole lifetime of the service.
        /// </summary>
        private readonly HttpClient _httpClient;

        public ApiService(ISeldenorUriBuilder uriBuilder, INativeHttpAdapter nativeHttpAdapter)
        {
            _uriBuilder = uriBuilder;
            _nativeHttpAdapter = nativeHttpAdapter;
            _httpClient = new HttpClient(nativeHttpAdapter.HttpMessageHandler) { Timeout = nativeHttpAdapter.ServerTimeout };
        }

        public Task<LoginResponseModel> LogInAsync(LoginRequestModel request)
        {
            return SendAsync<LoginResponseModel>(HttpMethod.Post, _uriBuilder.UriForLogin, request);
        }

        public Task<LicenseResponseModel> GetLicenseInfoAsync(string kundenNr, Guid userGuid)
        {
            // Always asks with the licence filter switched on.
            return SendAsync<LicenseResponseModel>(HttpMethod.Get, _uriBuilder.UriForLicenseInfo(kundenNr, userGuid, true));
        }

        public Task<UserPasswordLostResponseModel> ResetPasswordAsync(UserPasswordLostRequestModel request)
        {
            return SendAsync<UserPasswordLostResponseModel>(HttpMethod.Post, _uriBuilder.UriForPasswordReset, request);
        }

        public Task<UsergroupResponseModel> GetUsergroupAsync(string kundenNr, string username, string password, string domain)
        {
            // The usergroup address already carries the user name, so only the password is
            // appended here. The setting asked for is Usergroup.
            return SendAsync<UsergroupResponseModel>(HttpMethod.Get,
                WithPassword(_uriBuilder.UriForUsergroup(kundenNr, username, domain, UsergroupSetting), password));
        }

        public Task<PositionDataMobileResponseModel> GetPositionDataMobileAsync(string kundenNr, string domain, string usergroup,
                                                                               string username, string password)
        {
            // Asks for status icons, and WithCredentials appends username and password after the
            // builder's json parameter.
            return SendAsync<PositionDataMobileResponseModel>(HttpMethod.Get,
                WithCredentials(_uriBuilder.UriForPositionDataMobile(kundenNr, domain, true, usergroup), username, password));
        }

        public Task<TrackerAuslastungResponseModel> GetTrackerAuslastungAsync(Guid trackerId, string username, string password)
        {
            return SendAsync<TrackerAuslastungResponseModel>(HttpMethod.Get,
                WithCredentials(_uriBuilder.UriForTrackerAuslastung(trackerId), username, password));
        }

        public Task<AddressResolverResponseModel> GetAddressForLocationAsync(GeoPosition position, string username, string password)
        {
            // The address resolver is always asked to use its cache.
            return SendAsync<AddressResolverResponseModel>(HttpMethod.Get,
                WithCredentials(_uriBuilder.UriForAddressResolver(position, true), username, password));
        }

        public Task<GoogleMapsGeocodingResponseModel> GeocodeAsync(string address, string apiKey)
        {
            // A null address or key is sent as an empty value. Both are escaped, so the address
            // "Main St 5" goes as address=Main%20St%205.
            return SendAsync<GoogleMapsGeocodingResponseModel>(HttpMethod.Get,
                $"{_geocodingUrl}?address={Uri.EscapeDataString(address ?? string.Empty)}&key={Uri.EscapeDataString(apiKey ?? string.Empty)}");
        }

        public Task<TripsResponseModel> GetTripsAsync(Guid trackerId, DateTime start, DateTime end, TripCalculationMode calculationMode,
                                                      bool loadAddresses, TimeSpan minDurationForTrip)
        {
            return SendAsync<TripsResponseModel>(HttpMethod.Get,
                _uriBuilder.UriForTripsInfo(trackerId, start, end, calculationMode, loadAddresses, minDurationForTrip));
        }

        /// <summary>
        /// Appends with an ampersand, so the given address must already have a query string, and
        /// every builder address passed here has one. A null password becomes an empty value.
        /// </summary>
        private static string WithPassword(string uri, string password)
        {
            return $"{uri}&password={Uri.EscapeDataString(password ?? string.Empty)}";
        }

        /// <summary>
        /// The username goes before the password. For example, ".../trackerauslastung?json=X" with
        /// user "a b" and password "p&amp;q" gives
        /// "...?json=X&amp;username=a%20b&amp;password=p%26q"; escaping stops the ampersand from
        /// splitting the query.
        /// </summary>
        private static string WithCredentials(string uri, string username, string password)
        {
            return WithPassword($"{uri}&username={Uri.EscapeDataString(username ?? string.Empty)}", password);
        }

        /// <summary>
        /// Throws on a failed HTTP status, a timeout or a body that is not the expected JSON.
        /// </summary>
        private async Task<T> SendAsync<T>(HttpMethod method, string uri, object body = null)
        {
            // The token cancels after MaximumExecutionTime even when the client's own Timeout is
            // longer. Either limit makes the send throw a TaskCanceledException.
            using (var cancellation = new CancellationTokenSource(_nativeHttpAdapter.MaximumExecutionTime))
            using (var request = new HttpRequestMessage(method, uri))
            {
                if (body != null)
                {
                    // Serialised with default settings, so the field names come from each model's
                    // JsonProperty attributes.
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                }

                using (var response = await _httpClient.SendAsync(request, cancellation.Token).ConfigureAwait(false))
                {
                    // Any status outside the success range throws HttpRequestException before the
                    // body is read.
                    response.EnsureSuccessStatusCode();
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // The body is fully read before the using blocks dispose the response, the
                    // request and the token source. Text that is not JSON, or whose values cannot
                    // convert to T's properties, throws here; keys that T does not declare are
                    // ignored.
                    return JsonConvert.DeserializeObject<T>(json);
                }
            }
        }
    }
}
