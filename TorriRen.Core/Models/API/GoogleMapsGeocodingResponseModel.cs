/*
 * Describes the JSON of a Google geocoding answer so Newtonsoft can fill it by the snake_case keys
 * named in JsonProperty. A result's position sits three levels down: results, then geometry, then
 * location. Keys missing from the answer leave properties at their defaults, which is null for
 * strings, objects and Results, and zero for Lat and Lng.
 */
using Newtonsoft.Json;

namespace TorriRen.Core.Models.API
{
    /// <summary>
    /// The part of Google's geocoding answer that LocationApiService reads.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class GoogleMapsGeocodingResponseModel
    {
        /// <summary>
        /// "OK", or a code such as "ZERO_RESULTS" or "REQUEST_DENIED".
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }
        /// <summary>
        /// Stays null when the answer has no error_message key, and LocationApiService then falls
        /// back to Status.
        /// </summary>
        [JsonProperty("error_message")]
        public string ErrorMessage { get; set; }
        [JsonProperty("results")]
        public ResultModel[] Results { get; set; }

        [MvvmCross.Preserve(AllMembers = true)]
        public class ResultModel
        {
            [JsonProperty("formatted_address")]
            public string FormattedAddress { get; set; }
            [JsonProperty("geometry")]
            public GeometryModel Geometry { get; set; }
        }

        [MvvmCross.Preserve(AllMembers = true)]
        public class GeometryModel
        {
            [JsonProperty("location")]
            public LocationModel Location { get; set; }
        }

        [MvvmCross.Preserve(AllMembers = true)]
        public class LocationModel
        {
            [JsonProperty("lat")]
            public double Lat { get; set; }
            [JsonProperty("lng")]
            public double Lng { get; set; }
        }
    }
}
