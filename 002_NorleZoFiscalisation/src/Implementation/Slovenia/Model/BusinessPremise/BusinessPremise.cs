/*
 * Payload that describes one business premise. Only SpecialNotes is omitted when null; the other
 * properties are always written, including nulls and zero.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.BusinessPremise
{
    public class BusinessPremise
    {
        public int TaxNumber { get; set; }
        public string BusinessPremiseID { get; set; }
        public BPIdentifier BPIdentifier { get; set; }
        public string ValidityDate { get; set; }
        public SoftwareSupplier[] SoftwareSupplier { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SpecialNotes { get; set; }
    }
}
