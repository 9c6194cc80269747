/*
 * Extends the stored document with a list of tax positions that is left out of the JSON when null.
 */
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Model.Document;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.France.Model
{
    public class FranceStoredDocument : StoredDocument
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<DocumentTaxPosition> TaxPositions { get; set; }
    }
}
