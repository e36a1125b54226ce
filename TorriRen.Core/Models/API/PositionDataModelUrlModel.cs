/*
 * Carries the customer number, domain, status-icon flag and user group that a position-data
 * request sends, serialized under the keys shown.
 */
using Newtonsoft.Json;

namespace TorriRen.Core.Models.API
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class PositionDataModelUrlModel
    {
        [JsonProperty("KundenNr")]
        public string KundenNr { get; }
        [JsonProperty("Domain")]
        public string Domain { get; }
        [JsonProperty("ShowStatusIcons")]
        public bool ShowStatusIcons { get; }
        [JsonProperty("Usergroup")]
        public string Usergroup { get; }

        /// <summary>
        /// The get-only properties are set once here, so an instance cannot change after
        /// construction.
        /// </summary>
        public PositionDataModelUrlModel(string kundenNr, string domain, bool showStatusIcons, string usergroup)
        {
            KundenNr = kundenNr;
            Domain = domain;
            ShowStatusIcons = showStatusIcons;
            Usergroup = usergroup;
        }
    }
}
