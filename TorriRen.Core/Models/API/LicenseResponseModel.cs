/*
 * Mirrors the licence answer's JSON, with the list nested under data, and each entry pairs an app
 * id with the date it runs out. Keys that are absent keep their defaults: IgnoreAppLicenses false,
 * AppIds null and ExpiredDate DateTime.MinValue.
 */
using System;
using Newtonsoft.Json;

namespace TorriRen.Core.Models.API
{
    /// <summary>
    /// Licences of a customer's user; read by LicenseValidationService.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class LicenseResponseModel
    {
        [JsonProperty("data")]
        public DataModel Data { get; set; }

        [MvvmCross.Preserve(AllMembers = true)]
        public class DataModel
        {
            [JsonProperty("ignoreAppLicenses")]
            public bool IgnoreAppLicenses { get; set; }
            [JsonProperty("appIds")]
            public AppIdModel[] AppIds { get; set; }
        }

        [MvvmCross.Preserve(AllMembers = true)]
        public class AppIdModel
        {
            [JsonProperty("appId")]
            public string AppId { get; set; }
            [JsonProperty("expiredDate")]
            public DateTime ExpiredDate { get; set; }
        }
    }
}
