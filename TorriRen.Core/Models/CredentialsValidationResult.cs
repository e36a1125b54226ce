/*
 * Outcomes of a credentials check; Unknown comes first, so it is the default value.
 */
using MvvmCross;

namespace TorriRen.Core.Models
{
    [Preserve(AllMembers = true)]
    public enum CredentialsValidationResult
    {
        Unknown,
        NotAuthenticated,
        Failed,
        TooEarly,
        InvalidUsernamePassword,
        InvalidLicense,
        Valid
    }
}
