/*
 * Bundles a document with a closing identifier and a fiscal response into one serializable record;
 * any part that is null is left out of the JSON.
 */
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Model.Document
{
    public class StoredDocument
    {
        /// <summary>
        /// Json.NET can create an instance through this parameterless constructor and then fill the
        /// properties; the other constructor sets all three at once.
        /// </summary>
        public StoredDocument() { }

        public StoredDocument(string closingIdentifier, Document document, FiscalResponse fiscalResponse)
        {
            ClosingIdentifier = closingIdentifier;
            this.Document = document;
            this.FiscalResponse = fiscalResponse;
        }

        [JsonProperty(NullValueHandling = (NullValueHandling.Ignore))]
        public string ClosingIdentifier { get; set; }

        [JsonProperty(NullValueHandling = (NullValueHandling.Ignore))]
        public Document Document { get; set; }

        [JsonProperty(NullValueHandling = (NullValueHandling.Ignore))]
        public FiscalResponse FiscalResponse { get; set; }
    }
}
