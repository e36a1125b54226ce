using Newtonsoft.Json;

namespace TorriRen.Core.Models.API
{
    /// <summary>
    /// Address found for a position; Address is null when none is known.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class AddressResolverResponseModel
    {
        [JsonProperty("Address")]
        public AddressModel Address { get; set; }

        [MvvmCross.Preserve(AllMembers = true)]
        public class AddressModel
        {
            [JsonProperty("Address")]
            public string Address { get; set; }
            [JsonProperty("Zip")]
            public string Zip { get; set; }
            [JsonProperty("City")]
            public string City { get; set; }
        }
    }
}
