using MvvmCross;
using TorriRen.Core.Models;
using TorriRen.Core.Models.API;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorriRen.Core.Services.UserAuth
{
    [Preserve(AllMembers = true)]
    public interface IUserAuthService
    {
        bool IsAuthenticated { get; }

        /// <summary>
        /// pickerFunc receives the candidate names and returns the chosen one; the tuple also
        /// carries the error message when signing in failed.
        /// </summary>
        Task<(bool Success, string ErrorMessage)> LogInAsync(string login, string password, bool permanentLogin, Func<IEnumerable<string>, Task<string>> pickerFunc);

        Task<bool> LogOutAsync();

        Task<(bool Success, string ErrorMessage)> ResetPasswordAsync(string email);

        /// <summary>
        /// Uses the same picker contract as LogInAsync and returns the chosen domain, or an error
        /// message.
        /// </summary>
        Task<(string SelectedDomain, string ErrorMessage)> UpdateDomainAsync(Func<IEnumerable<string>, Task<string>> pickerFunc);

        Task<ApiClientResponse<CredentialsValidationResult, string>> ValidateSavedCredentialsAsync();
    }
}
