/*
 * Maps a user-group reply with a success flag, an error message and a nested data block.
 */
using Newtonsoft.Json;
using TorriRen.Core.Models;

namespace TorriRen.Core.Models.API
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class UsergroupResponseModel
    {
        [JsonProperty("data")]
        public DataModel Data { get; set; }
        [JsonProperty("isSuccess")]
        public bool IsSuccess { get; set; }
        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Carries both a single text value and a string array; either stays null when its key is
        /// absent.
        /// </summary>
        [MvvmCross.Preserve(AllMembers = true)]
        public class DataModel
        {
            [JsonProperty("valueText")]
            public string ValueText { get; set; }
            [JsonProperty("valueArray")]
            public string[] ValueArray { get; set; }
        }
    }
}
