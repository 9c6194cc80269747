/*
 * Carries real-estate data and a premise type for a business premise; either one left null is
 * omitted from the JSON.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.BusinessPremise
{
    public class BPIdentifier
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RealEstateBp RealEstateBP { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string PremiseType { get; set; }
    }
}
