/*
 * Numeric property identifiers used within RealEstateBp. Being non-nullable ints, all three are
 * always written, with 0 when unset.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.BusinessPremise
{
    public class PropertyId
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int CadastralNumber { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int BuildingNumber { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int BuildingSectionNumber { get; set; }
    }
}
