/*
 * One entry of the premise's software supplier list. TaxNumber is nullable so that, like
 * NameForeign, it can be left out of the JSON.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.BusinessPremise
{
    public class SoftwareSupplier
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? TaxNumber { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string NameForeign { get; set; }
    }
}
