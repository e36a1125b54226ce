/*
 * Maps the trips reply: a status code and message, a Summary of totals and an array of Trip
 * records, each with its Position samples. Timestamps arrive as strings in the dd.MM.yyyy HH:mm:ss
 * pattern and are turned into DateTime through DateFormatConverter. Durations come both as hour
 * values and as preformatted strings, so both forms are available side by side.
 */
using Newtonsoft.Json;
using TorriRen.Core.Helpers;
using System;

namespace TorriRen.Core.Models.API
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class TripsResponseModel
    {
        [JsonProperty("StatusCode")]
        public int StatusCode { get; set; }
        [JsonProperty("StatusMessage")]
        public string StatusMessage { get; set; }
        [JsonProperty("Summary")]
        public Summary Summary { get; set; }
        [JsonProperty("Trips")]
        public Trip[] Trips { get; set; }
    }

    [MvvmCross.Preserve(AllMembers = true)]
    public class Position
    {
        /// <summary>
        /// A nullable Guid, so a position without a construction site can hold null.
        /// </summary>
        [JsonProperty("ID_ConstructionSite")]
        public Guid? IdConstructionSite { get; set; }
        [JsonProperty("Latitude")]
        public double Latitude { get; set; }
        [JsonProperty("Longitude")]
        public double Longitude { get; set; }
        /// <summary>
        /// Reads the key Time into a property named DateTime, using the same pattern as the trip
        /// start and end.
        /// </summary>
        [JsonProperty("Time"), JsonConverter(typeof(DateFormatConverter), "dd.MM.yyyy HH:mm:ss")]
        public DateTime DateTime { get; set; }
    }

    [MvvmCross.Preserve(AllMembers = true)]
    public class Trip
    {
        [JsonProperty("Address")]
        public string Address { get; set; }
        [JsonProperty("BatteryPowerEnd")]
        public double BatteryPowerEnd { get; set; }
        [JsonProperty("BatteryPowerStart")]
        public double BatteryPowerStart { get; set; }
        [JsonProperty("Distance")]
        public double Distance { get; set; }
        [JsonProperty("DurationInHours")]
        public double DurationInHours { get; set; }
        [JsonProperty("DurationString")]
        public string DurationString { get; set; }
        /// <summary>
        /// The keys for start and end end in String because the server sends text; the converter
        /// turns them into DateTime values.
        /// </summary>
        [JsonProperty("EndDateTimeString"), JsonConverter(typeof(DateFormatConverter), "dd.MM.yyyy HH:mm:ss")]
        public DateTime EndDateTime { get; set; }
        [JsonProperty("Positions")]
        public Position[] Positions { get; set; }
        [JsonProperty("RunTimeInHours")]
        public double RunTimeInHours { get; set; }
        [JsonProperty("RunTimeString")]
        public string RunTimeString { get; set; }
        [JsonProperty("Speed")]
        public double Speed { get; set; }
        [JsonProperty("StartDateTimeString"), JsonConverter(typeof(DateFormatConverter), "dd.MM.yyyy HH:mm:ss")]
        public DateTime StartDateTime { get; set; }
        /// <summary>
        /// TripType is read from the JSON value into the TripStatus enum.
        /// </summary>
        [JsonProperty("TripType")]
        public TripStatus TripType { get; set; }
    }

    [MvvmCross.Preserve(AllMembers = true)]
    public class Summary
    {
        [JsonProperty("BatteryPowerEnd")]
        public double BatteryPowerEnd { get; set; }
        [JsonProperty("Distance")]
        public double Distance { get; set; }
        [JsonProperty("DrivingDurationInHours")]
        public double DrivingDurationInHours { get; set; }
        [JsonProperty("DrivingDurationString")]
        public string DrivingDurationString { get; set; }
        [JsonProperty("RunTimeInHours")]
        public double RunTimeInHours { get; set; }
        [JsonProperty("RunTimeString")]
        public string RunTimeString { get; set; }
        [JsonProperty("StayingDurationInHours")]
        public double StayingDurationInHours { get; set; }
        [JsonProperty("StayingDurationString")]
        public string StayingDurationString { get; set; }
        /// <summary>
        /// Typed as string, unlike the other InHours members, so it cannot be used as a number
        /// without parsing.
        /// </summary>
        [JsonProperty("WorkingDurationInHours")]
        public string WorkingDurationInHours { get; set; }
        [JsonProperty("WorkingDurationString")]
        public string WorkingDurationString { get; set; }
    }
}
