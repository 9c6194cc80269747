using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// A stored document with the fiscal response it received and the identifier of the closing it
    /// belongs to.
    /// </summary>
    public class StoredDocument
    {
        public StoredDocument()
        {
        }

        /// <summary>
        /// Values are assigned as given; null arguments are not rejected and are left out of the
        /// JSON.
        /// </summary>
        public StoredDocument(string closingIdentifier, Document document, FiscalResponse fiscalResponse)
        {
            this.ClosingIdentifier = closingIdentifier;
            this.Document = document;
            this.FiscalResponse = fiscalResponse;
        }

        /// <summary>
        /// Gets or sets the closing identifier.
        /// </summary>
        /// <value>
        /// The closing identifier.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ClosingIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the document.
        /// </summary>
        /// <value>
        /// The document.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Document Document { get; set; }

        /// <summary>
        /// Gets or sets the fiscal response.
        /// </summary>
        /// <value>
        /// The fiscal response.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public FiscalResponse FiscalResponse { get; set; }
    }
}
