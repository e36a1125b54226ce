/*
 * Immutable request for a tracker's trips between two dates, serialized with fixed keys; the dates
 * go out through a day-month-year pattern and the minimum trip length as whole minutes.
 */
using Newtonsoft.Json;
using TorriRen.Core.Helpers;
using System;

namespace TorriRen.Core.Models.API
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class TripsRequestModel
    {
        [JsonProperty("ID_Tracker")]
        public Guid TrackerId { get; }
        /// <summary>
        /// The converter receives dd.MM.yyyy, a pattern with no time part.
        /// </summary>
        [JsonProperty("StartDate"), JsonConverter(typeof(DateFormatConverter), "dd.MM.yyyy")]
        public DateTime Start { get; }
        [JsonProperty("EndDate"), JsonConverter(typeof(DateFormatConverter), "dd.MM.yyyy")]
        public DateTime End { get; }
        [JsonProperty("CalculationMode")]
        public TripCalculationMode CalculationMode { get; }
        [JsonProperty("LoadAddresses")]
        public bool LoadAddresses { get; }
        [JsonProperty("MinDurationForTripInMinutes")]
        public int MinDurationForTripInMinutes { get; }

        public TripsRequestModel(Guid trackerId, DateTime start, DateTime end, TripCalculationMode calculationMode, bool loadAddresses, TimeSpan minDurationForTrip)
        {
            TrackerId = trackerId;
            Start = start;
            End = end;
            CalculationMode = calculationMode;
            LoadAddresses = loadAddresses;
            // Convert.ToInt32 rounds to nearest with ties to even: 150 seconds is 2.5 minutes and
            // becomes 2, while 210 seconds becomes 4; a span beyond int range throws
            // OverflowException.
            MinDurationForTripInMinutes = Convert.ToInt32(minDurationForTrip.TotalMinutes);
        }
    }
}
