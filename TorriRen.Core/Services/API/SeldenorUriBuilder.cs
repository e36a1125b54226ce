/*
 * Builds the address strings that ApiService sends. Each base address has its trailing slash
 * trimmed, so the path joins with a single slash. Query values go through Esc. The GPS data calls
 * pack their arguments into a model that is serialised as JSON and escaped into one json
 * parameter.
 */
using System;
using System.Globalization;
using MvvmCross;
using Newtonsoft.Json;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models;
using TorriRen.Core.Models.API;

namespace TorriRen.Core.Services.API
{
    /// <summary>
    /// The user service (login, password reset, usergroup, licence) lives at the address in the
    /// SELDENOR_SERVICE_URL environment variable, read once at start; the GPS data calls go to
    /// ISettingsAdapter.SeldenorWebserviceURL, which the login answer fills.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class SeldenorUriBuilder : ISeldenorUriBuilder
    {
        public const string ServiceUrlVariable = "SELDENOR_SERVICE_URL";

        private readonly string _serviceUrl = Environment.GetEnvironmentVariable(ServiceUrlVariable)?.TrimEnd('/');
        private readonly ISettingsAdapter _settingsAdapter;

        public SeldenorUriBuilder(ISettingsAdapter settingsAdapter)
        {
            _settingsAdapter = settingsAdapter;
        }

        /// <summary>
        /// Read from the settings on every call, so addresses built after login use the URL that
        /// login stored.
        /// </summary>
        private string DataUrl => _settingsAdapter.SeldenorWebserviceURL?.TrimEnd('/');

        public string UriForLogin => $"{_serviceUrl}/user/login";

        public string UriForPasswordReset => $"{_serviceUrl}/user/passwordlost";

        public string UriForUsergroup(string kundenNr, string username, string domain, string setting)
        {
            return $"{_serviceUrl}/user/setting?kundenNr={Esc(kundenNr)}&username={Esc(username)}&domain={Esc(domain)}&setting={Esc(setting)}";
        }

        public string UriForLicenseInfo(string kundenNr, Guid userGuid, bool licenseFilter)
        {
            // The Guid prints in its hyphenated form and the flag prints as True or False.
            return $"{_serviceUrl}/license/info?kundenNr={Esc(kundenNr)}&userGuid={userGuid}&licenseFilter={licenseFilter}";
        }

        public string UriForPositionDataMobile(string kundenNr, string domain, bool showStatusIcons, string usergroup)
        {
            // The whole JSON text becomes one escaped value, so its quotes and braces survive in
            // the query; for example, {"a":1} becomes %7B%22a%22%3A1%7D.
            return $"{DataUrl}/positiondatamobile?json={Json(new PositionDataModelUrlModel(kundenNr, domain, showStatusIcons, usergroup))}";
        }

        public string UriForTrackerAuslastung(Guid trackerId)
        {
            return $"{DataUrl}/trackerauslastung?json={Json(new TrackerAuslastungUrlModel(trackerId.ToString()))}";
        }

        public string UriForAddressResolver(GeoPosition position, bool useCache)
        {
            // The invariant culture keeps a point as the decimal mark even where the culture uses
            // a comma. Latitude 47.5 and longitude 8.25 give
            // latitude=47.5&longitude=8.25&useCache=True.
            return string.Format(CultureInfo.InvariantCulture, "{0}/addressresolver?latitude={1}&longitude={2}&useCache={3}",
                                 DataUrl, position.Latitude, position.Longitude, useCache);
        }

        public string UriForTripsInfo(Guid trackerId, DateTime start, DateTime end, TripCalculationMode calculationMode,
                                      bool loadAddresses, TimeSpan minDurationForTrip)
        {
            return $"{DataUrl}/trips?json={Json(new TripsRequestModel(trackerId, start, end, calculationMode, loadAddresses, minDurationForTrip))}";
        }

        /// <summary>
        /// A null value is sent as empty instead of making the escape fail.
        /// </summary>
        private static string Esc(string value) => Uri.EscapeDataString(value ?? string.Empty);

        private static string Json(object model) => Esc(JsonConvert.SerializeObject(model));
    }
}
