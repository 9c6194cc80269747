/*
 * Street-level address of a premise. Each field is dropped from the JSON when it is null, so a
 * partly filled address sends only the parts that are set and no explicit nulls.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.BusinessPremise
{
    public class Address
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Street { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string HouseNumber { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string HouseNumberAdditional { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Community { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string City { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string PostalCode { get; set; }
    }
}
