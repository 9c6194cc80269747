/*
 * Groups the property identifiers and address of a real-estate premise; either part left null is
 * omitted from the JSON.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.BusinessPremise
{
    public class RealEstateBp
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public PropertyId PropertyID { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Address Address { get; set; }
    }
}
