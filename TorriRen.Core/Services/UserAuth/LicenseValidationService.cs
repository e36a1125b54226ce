/*
 * Decides whether a logged-in user may use the app, based on their login response. It takes the
 * address number and the first guid from the response and asks IApiService for license info. It
 * returns true when that info says app licenses are ignored, or when one of the app entries
 * matches a tracker app id and has not expired. Missing license data gives false with a warning,
 * while a null response or one without guids throws instead.
 */
namespace TorriRen.Core.Services.UserAuth
{
    using TorriRen.Core.Models.API;
    using TorriRen.Core.Services.API;
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using Microsoft.Extensions.Logging;

    [MvvmCross.PreserveAttribute(AllMembers = true)]
    public class LicenseValidationService
        : ILicenseValidationService
    {
        private readonly IApiService _apiService;
        private readonly ILogger<LicenseValidationService> _log;

        public LicenseValidationService(
            IApiService apiService,
            ILogger<LicenseValidationService> log)
        {
            _apiService = apiService;
            _log = log;
        }

        /// <summary>
        /// Callers should pass a response that has already been checked as successful. When several
        /// guids are present, only Guid[0] is used.
        /// </summary>
        public async Task<bool> ValidateLicenseAsync(LoginResponseModel result)
        {
            if (result is null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            if (result.Data is null || result.Data.Guid is null || !result.Data.Guid.Any())
            {
                throw new ArgumentException("Model has no user guid", nameof(result));
            }

            var adrNr = result.Data.AdrNr;
            var guid = result.Data.Guid[0];

            var licenseInfoResult = await _apiService.GetLicenseInfoAsync(adrNr.ToString(), guid);
            if (licenseInfoResult is null || licenseInfoResult.Data is null)
            {
                _log.LogWarning("Unable to retrieve license info");
                return false;
            }

            // Check if user has a wildcard license
            if (licenseInfoResult.Data.IgnoreAppLicenses)
            {
                _log.LogDebug("User has a wildcard license");
                return true;
            }

            // This is reached only when the wildcard flag is off, so a null AppIds list counts as
            // no license, even though the request itself returned data.
            if (licenseInfoResult.Data.AppIds is null)
            {
                _log.LogWarning("Unable to retrieve license info");
                return false;
            }

            // Check if user has the app license
            var trackerAppIds = new string[]
            {
                "V_GPS",
                "V_GPS_BF",
                "APP.MYTRACKER"
            };

            // The first entry whose AppId equals any of the three ids is used. Later matching
            // entries are not looked at, even if their expiry date is later.
            var licenseAppId = licenseInfoResult.Data.AppIds.FirstOrDefault(x => trackerAppIds.Contains(x.AppId));
            if (licenseAppId is null)
            {
                _log.LogWarning("Ressourcen app id has not been not found");
                return false;
            }

            // Check if license is still valid
            var today = DateTime.Now.Date;
            // Today is taken as local midnight, so a license whose ExpiredDate falls on today's
            // date still passes and only fails from the next day.
            if (licenseAppId.ExpiredDate < today)
            {
                _log.LogWarning("App license has expired");
                return false;
            }

            return true;
        }
    }
}
