using Newtonsoft.Json;

namespace TorriRen.Core.Models.API
{
    /// <summary>
    /// Response of the per-tracker usage call, returning one entry per day.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class TrackerAuslastungResponseModel
    {
        [JsonProperty("StatusCode")]
        public int StatusCode { get; set; }
        [JsonProperty("StatusMessage")]
        public string StatusMessage { get; set; }
        /// <summary>
        /// The plural "Auslastungens" is the property's name only. The wire key is "Auslastungen".
        /// </summary>
        [JsonProperty("Auslastungen")]
        public AuslastungenModel[] Auslastungens { get; set; }

        [MvvmCross.Preserve(AllMembers = true)]
        public class AuslastungenModel
        {
            /// <summary>
            /// Both date fields stay strings, and no parsing happens here.
            /// </summary>
            [JsonProperty("Datum")]
            public string Date { get; set; }
            [JsonProperty("DatumShort")]
            public string DateShort { get; set; }
            [JsonProperty("Menge")]
            public double Menge { get; set; }
        }
    }
}
