using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TorriRen.Core.Models.API
{
    /// <summary>
    /// Answer of the login call, in the user/auth envelope (isSuccess, result, data).
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class LoginResponseModel
    {
        [JsonProperty("result")]
        public string Result { get; set; }
        [JsonProperty("isSuccess")]
        public bool IsSuccess { get; set; }
        /// <summary>
        /// Null when the login failed.
        /// </summary>
        [JsonProperty("data")]
        public DataModel Data { get; set; }

        [MvvmCross.Preserve(AllMembers = true)]
        public class DataModel
        {
            [JsonProperty("prename")]
            public string Prename { get; set; }
            [JsonProperty("name")]
            public string Name { get; set; }
            [JsonProperty("username")]
            public string Username { get; set; }
            /// <summary>
            /// Base address of the GPS data service for this user.
            /// </summary>
            [JsonProperty("dblibWebSrvcURI")]
            public string DblibWebSrvcURI { get; set; }
            [JsonProperty("adrNr")]
            public int AdrNr { get; set; }
            [JsonProperty("guid")]
            public Guid[] Guid { get; set; }
            [JsonProperty("domains")]
            public List<DomainModel> Domains { get; set; }
        }

        [MvvmCross.Preserve(AllMembers = true)]
        public class DomainModel
        {
            [JsonProperty("name")]
            public string Name { get; set; }
        }
    }
}
