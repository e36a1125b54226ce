/*
 * Declares one async check that turns a login response model into a yes-or-no license verdict.
 */
using MvvmCross;
using TorriRen.Core.Models.API;
using System.Threading.Tasks;

namespace TorriRen.Core.Services.UserAuth
{
    [Preserve(AllMembers = true)]
    public interface ILicenseValidationService
    {
        Task<bool> ValidateLicenseAsync(LoginResponseModel result);
    }
}
