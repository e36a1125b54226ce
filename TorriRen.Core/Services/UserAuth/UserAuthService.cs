/*
 * Handles sign-in for the app: logging in, logging out, password reset, switching domain and
 * periodically re-checking saved credentials. LogInAsync and ValidateSavedCredentialsAsync share
 * one chain: time the login API call on a worker thread, accept the response only if it succeeded
 * and lists at least one domain, then require a valid license from ILicenseValidationService. User
 * data lives in ISettingsAdapter, whose UserId decides IsAuthenticated. Login writes that data,
 * logout clears it, and domain updates and re-validation read it back. Failures are returned as a
 * flag plus message rather than thrown.
 */
namespace TorriRen.Core.Services.UserAuth
{
    using TorriRen.Core.Adapters;
    using TorriRen.Core.Localization;
    using TorriRen.Core.Models;
    using TorriRen.Core.Models.API;
    using TorriRen.Core.Services.API;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;

    using Microsoft.Extensions.Logging;
    
    [MvvmCross.PreserveAttribute(AllMembers = true)]
    public class UserAuthService
        : IUserAuthService
    {
        private readonly IApiService _apiService;
        private readonly ILicenseValidationService _licenseValidationService;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly INetworkStatsAdapter _networkStatsAdapter;
        private readonly IExceptionReporterAdapter _exceptionReporterAdapter;
        private readonly LocalizedResources _localizedResources;
        private readonly ILogger<UserAuthService> _log;

        public UserAuthService(
            IApiService apiService,
            ILicenseValidationService licenseValidationService,
            ISettingsAdapter settingsAdapter,
            INetworkStatsAdapter networkStatsAdapter,
            IExceptionReporterAdapter exceptionReporterAdapter,
            ILocaleAdapter localeAdapter,
            ILogger<UserAuthService> log)
        {
            _apiService = apiService;
            _licenseValidationService = licenseValidationService;
            _settingsAdapter = settingsAdapter;
            _networkStatsAdapter = networkStatsAdapter;
            _exceptionReporterAdapter = exceptionReporterAdapter;
            _localizedResources = new LocalizedResources(localeAdapter);
            _log = log;
        }

        /// <summary>
        /// This reflects only the saved settings and never contacts the server. It stays true until
        /// LogOutAsync removes the user information.
        /// </summary>
        public bool IsAuthenticated
        {
            get { return !string.IsNullOrEmpty(_settingsAdapter.UserId); }
        }


        /// <summary>
        /// Returns (true, null) on success and (false, null) when domain picking yields no match.
        /// Any other failure returns false with a server text, a localized text or an exception
        /// message.
        /// </summary>
        public async Task<(bool Success, string ErrorMessage)> LogInAsync(
            string login,
            string password,
            bool permanentLogin,
            Func<IEnumerable<string>, Task<string>> pickerFunc)
        {
            _log.LogDebug("Logging in as " + login + "...");

            try
            {
                // Call API
                var measurer = new Stopwatch();
                // The stopwatch runs inside the worker lambda, so it times only the API call. The
                // elapsed time is reported further down, and only once the response has proved
                // valid.
                var result = await Task.Run(async () =>
                {
                    measurer.Start();
                    var value = await _apiService.LogInAsync(new LoginRequestModel(login, password));
                    measurer.Stop();
                    return value;
                });

                // Check API result
                if (!await Task.Run(() => IsLoginResultValid(result)))
                {
                    // A null response falls back to the localized "unable to connect" text. A
                    // failed non-null response passes on the server's own Result text.
                    return (false, result?.Result ?? _localizedResources["UserAuthServiceErrorUnableToConnect"]);
                }

                _networkStatsAdapter.LogNetworkCall("IApiService.LoginAsync", measurer.ElapsedMilliseconds);

                // Check license
                var hasValidLicense = await Task.Run(async () => await _licenseValidationService.ValidateLicenseAsync(result));
                if (!hasValidLicense)
                {
                    _log.LogWarning("User has no GPS Tracker license.");
                    return (false, _localizedResources["UserAuthServiceErrorNoLicense"]);
                }

                // Domain picking
                var userDomain = await PickDomainAsync(result.Data.Domains, pickerFunc, false);
                // Null means the picker returned a name that matches no domain, for example when
                // nothing was chosen. In that case nothing is saved and the login reports failure
                // without a message.
                if (userDomain != null)
                {
                    // Get SELDENOR usergroup
                    var usergroupResult = await Task.Run(async () =>
                        await _apiService.GetUsergroupAsync(result.Data.AdrNr.ToString(), login, password, userDomain.Name));

                    // Save enough user info to app settings
                    _settingsAdapter.UsePermanentSettings = permanentLogin;
                    // Settings are written only after the usergroup request has finished. If that
                    // request throws, the catch block runs and the previously saved user is left
                    // untouched.
                    _settingsAdapter.SaveUserInformation(login, password, result, userDomain, usergroupResult);

                    return (true, null);
                }

                return (false, null);
            }
            catch (Exception ex)
            {
                _log.LogWarning(ex, "Cannot execute login request");
                return (false, ex.Message);
            }
            finally
            {
                // Runs on every exit path, including failures and exceptions. It hands the user to
                // the exception reporter whenever a UserId is stored, which may be one saved
                // before this call.
                if (IsAuthenticated)
                {
                    _exceptionReporterAdapter.SetUserInfo(_settingsAdapter.UserId, _settingsAdapter.UserFullName);
                }
            }
        }

        /// <summary>
        /// Completes synchronously and always yields true. The reporter's user info is removed
        /// before the saved credentials are.
        /// </summary>
        public Task<bool> LogOutAsync()
        {
            _log.LogDebug("Logging out...");

            _exceptionReporterAdapter.RemoveUserInfo();
            _settingsAdapter.RemoveUserInformation();

            return Task.FromResult(true);
        }

        /// <summary>
        /// Returns the server's success flag and Result text unchanged; any exception becomes
        /// (false, message).
        /// </summary>
        public async Task<(bool Success, string ErrorMessage)> ResetPasswordAsync(string email)
        {
            _log.LogDebug("Resetting password for {0}", email);

            try
            {
                // Call API
                var measurer = new Stopwatch();
                var result = await Task.Run(async () =>
                {
                    measurer.Start();
                    var value = await _apiService.ResetPasswordAsync(new UserPasswordLostRequestModel(email, false));
                    measurer.Stop();
                    return value;
                });

                // Check API result
                if (result.IsSuccess)
                {
                    // Timing is recorded only for successful resets, just as login records it only
                    // for valid responses.
                    _networkStatsAdapter.LogNetworkCall("IApiService.ResetPasswordAsync", measurer.ElapsedMilliseconds);
                }

                return (result.IsSuccess, result.Result);
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "Cannot reset password");
                return (false, ex.Message);
            }
        }

        /// <summary>
        /// Relies on the domains and credentials saved by LogInAsync, so it is meaningful only
        /// after a successful login. It returns (null, null) when nothing is picked, the new name
        /// on success, or (null, message) if the usergroup request throws.
        /// </summary>
        public async Task<(string SelectedDomain, string ErrorMessage)> UpdateDomainAsync(Func<IEnumerable<string>, Task<string>> pickerFunc)
        {
            var domains = _settingsAdapter.Domains;
            var selected = await pickerFunc(domains);
            if (string.IsNullOrEmpty(selected))
            {
                _log.LogDebug("No domain has been selected");
                return (null, null);
            }
            _log.LogDebug("A new domain has been selected: {0}", selected);

            // The usergroup for the new domain is fetched before anything is saved. A failing
            // request therefore keeps the old domain and usergroup in settings.
            try
            {
                // Get SELDENOR usergroup
                var usergroupResult = await Task.Run(async () =>
                    await _apiService.GetUsergroupAsync(
                        _settingsAdapter.SeldenorAdrNr,
                        _settingsAdapter.Login,
                        _settingsAdapter.Password,
                        selected));

                // Save new domain and usergroup
                _settingsAdapter.UpdateDomain(selected, usergroupResult);

                return (selected, null);
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "Cannot update domain");
                return (null, ex.Message);
            }
        }

        /// <summary>
        /// Validates saved credentials.
        /// </summary>
        /// <returns>
        /// A task that returns a wrapper that contains a validation result in case of success,
        /// or an error description otherwise.
        /// </returns>
        public async Task<ApiClientResponse<CredentialsValidationResult, string>> ValidateSavedCredentialsAsync()
        {
            if (!IsAuthenticated)
            {
                return new ApiClientResponse<CredentialsValidationResult, string>(CredentialsValidationResult.NotAuthenticated);
            }

            // This time is captured before the API call and stored only after a Valid outcome.
            // Invalid, unlicensed or failing checks are therefore retried on the next call instead
            // of waiting another 24 hours.
            var utcNow = DateTime.UtcNow;
            // Allows at most one check per 24 hours. For example, a last check at 10:00 UTC
            // yesterday with now at 09:00 UTC gives 23 hours, so TooEarly is returned without
            // calling the API.
            if (utcNow - _settingsAdapter.LastCredentialsCheckUtc < TimeSpan.FromHours(24))
            {
                return new ApiClientResponse<CredentialsValidationResult, string>(CredentialsValidationResult.TooEarly);
            }

            var login = _settingsAdapter.Login;
            var password = _settingsAdapter.Password;

            _log.LogDebug("Validating login " + login + "...");

            try
            {
                // Call API
                var measurer = new Stopwatch();
                var result = await Task.Run(async () =>
                {
                    measurer.Start();
                    var value = await _apiService.LogInAsync(new LoginRequestModel(login, password));
                    measurer.Stop();
                    return value;
                });

                // Check API result
                if (!await Task.Run(() => IsLoginResultValid(result)))
                {
                    // Unlike LogInAsync, any invalid response maps to InvalidUsernamePassword,
                    // including a null one.
                    return new ApiClientResponse<CredentialsValidationResult, string>(CredentialsValidationResult.InvalidUsernamePassword);
                }

                _networkStatsAdapter.LogNetworkCall("IApiService.LoginAsync", measurer.ElapsedMilliseconds);

                // Check license
                var hasValidLicense = await Task.Run(async () => await _licenseValidationService.ValidateLicenseAsync(result));
                if (!hasValidLicense)
                {
                    _log.LogWarning("User has no GPS Tracker license.");
                    return new ApiClientResponse<CredentialsValidationResult, string>(CredentialsValidationResult.InvalidLicense);
                }

                // Update last check
                _settingsAdapter.LastCredentialsCheckUtc = utcNow;

                return new ApiClientResponse<CredentialsValidationResult, string>(CredentialsValidationResult.Valid);
            }
            catch (Exception ex)
            {
                _log.LogWarning(ex, "Cannot re-validate credentials");
                // The string constructor puts the exception message on the error side of the
                // response, in place of a CredentialsValidationResult.
                return new ApiClientResponse<CredentialsValidationResult, string>(ex.Message);
            }
        }

        /// <summary>
        /// Domains arrive non-empty because IsLoginResultValid has already checked them. With
        /// exactly one domain and forcePickerUI false, that domain is returned without asking.
        /// Otherwise the picker receives all names, and the first domain with the chosen name is
        /// returned, or null if the name matches none. When names are duplicated, the first one
        /// wins.
        /// </summary>
        private async Task<LoginResponseModel.DomainModel> PickDomainAsync(
            IList<LoginResponseModel.DomainModel> domains,
            Func<IEnumerable<string>, Task<string>> pickerFunc,
            bool forcePickerUI)
        {
            if (forcePickerUI || domains.Count != 1)
            {
                var domainNames = domains.Select(item => item.Name);
                var domainSelected = await pickerFunc(domainNames);
                return domains.FirstOrDefault(item => item.Name == domainSelected);
            }
            else
            {
                return domains.First();
            }
        }

        private bool IsLoginResultValid(LoginResponseModel result)
        {
            // The == true comparison turns a null Domains list into false rather than null, so
            // only a non-empty list passes. PickDomainAsync depends on this to always have at
            // least one domain.
            return result is not null && result.IsSuccess && result.Data.Domains?.Any() == true;
        }
    }
}
