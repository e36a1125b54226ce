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
        /// carries the company name that was signed into.
        /// </summary>
        Task<(bool Success, string LoggedInCompanyName)> LogInAsync(string login, string password, bool permanentLogin, Func<IEnumerable<string>, Task<string>> pickerFunc);

        Task<bool> LogOutAsync();

        Task<(bool Success, string DisplayMessage)> ResetPasswordAsync(string email);

        /// <summary>
        /// Uses the same picker contract as LogInAsync and returns the chosen domain with its
        /// company name.
        /// </summary>
        Task<(string Domain, string CompanyName)> UpdateDomainAsync(Func<IEnumerable<string>, Task<string>> pickerFunc);

        Task<ApiClientResponse<CredentialsValidationResult, string>> ValidateSavedCredentialsAsync();
    }
}
