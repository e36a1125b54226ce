/*
 * Reply to a lost-password request, carrying a result text and a success flag.
 */
using Newtonsoft.Json;

namespace TorriRen.Core.Models.API
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class UserPasswordLostResponseModel
    {
        [JsonProperty("result")]
        public string Result { get; set; }
        [JsonProperty("isSuccess")]
        public bool IsSuccess { get; set; }
    }
}
