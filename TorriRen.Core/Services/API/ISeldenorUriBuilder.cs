/*
 * Builds the request URI string for each backend call, taking the route and query values as
 * arguments.
 */
using System;
using System.Net.Http;
using MvvmCross;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models;
using TorriRen.Core.Models.API;

namespace TorriRen.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public interface ISeldenorUriBuilder
    {
        /// <summary>
        /// These two URIs need no arguments, so they are exposed as properties.
        /// </summary>
        string UriForLogin { get; }
        string UriForPasswordReset { get; }

        string UriForUsergroup(string kundenNr, string username,
                               string domain, string setting);

        /// <summary>
        /// showStatusIcons, like useCache and licenseFilter below, has no matching parameter in the
        /// corresponding IApiService method.
        /// </summary>
        string UriForPositionDataMobile(string kundenNr, string domain,
                                        bool showStatusIcons, string usergroup);

        string UriForTrackerAuslastung(Guid trackerId);

        string UriForAddressResolver(GeoPosition position, bool useCache);

        string UriForLicenseInfo(string kundenNr, Guid userGuid, bool licenseFilter);

        string UriForTripsInfo(Guid trackerId, DateTime start, DateTime end,
                               TripCalculationMode calculationMode, bool loadAddresses,
                               TimeSpan minDurationForTrip);
    }
}
