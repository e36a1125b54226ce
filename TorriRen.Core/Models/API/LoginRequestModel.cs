/*
 * Carries the login name and password as the POST body of the login call. Newtonsoft writes
 * get-only properties, so the serialised body has both fields under the lowercase names login and
 * password.
 */
using Newtonsoft.Json;

namespace TorriRen.Core.Models.API
{
    /// <summary>
    /// Body of the login call.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class LoginRequestModel
    {
        [JsonProperty("login")]
        public string Login { get; }
        [JsonProperty("password")]
        public string Password { get; }

        public LoginRequestModel(string login, string password)
        {
            Login = login;
            Password = password;
        }
    }
}
