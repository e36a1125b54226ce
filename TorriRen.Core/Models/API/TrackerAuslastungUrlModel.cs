/*
 * Immutable wrapper that serializes one tracker ID under the key ID_Tracker.
 */
using Newtonsoft.Json;

namespace TorriRen.Core.Models.API
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class TrackerAuslastungUrlModel
    {
        [JsonProperty("ID_Tracker")]
        public string IdTracker { get; }

        public TrackerAuslastungUrlModel(string idTracker)
        {
            IdTracker = idTracker;
        }
    }
}
