/*
 * Maps a tracker utilisation reply: a status code and message plus an array of entries, each
 * pairing a date in long and short string form with a numeric Menge.
 */
using Newtonsoft.Json;

namespace TorriRen.Core.Models.API
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class TrackerAuslastungResponseModel
    {
        [JsonProperty("StatusCode")]
        public int StatusCode { get; set; }
        [JsonProperty("StatusMessage")]
        public string StatusMessage { get; set; }
        [JsonProperty("Auslastungen")]
        public AuslastungenModel[] Auslastungen { get; set; }

        [MvvmCross.Preserve(AllMembers = true)]
        public class AuslastungenModel
        {
            /// <summary>
            /// Both date forms stay strings; nothing here parses them, so sorting or comparing them
            /// as dates needs parsing first.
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
