using Newtonsoft.Json;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// Storage form of a document that also keeps the fiscal client setting used, so the record
    /// stands on its own.
    /// </summary>
    public class StoredDocumentFull
    {
        public StoredDocumentFull()
        { }

        /// <summary>
        /// additionalInfo is optional; null is left out of the JSON.
        /// </summary>
        public StoredDocumentFull(Document document, FiscalResponse fiscalResponse, FiscalClient fiscalClient, string additionalInfo = null)
        {
            this.AdditionalInfo = additionalInfo;
            this.Document = document;
            this.FiscalResponse = fiscalResponse;
            this.FiscalClient = fiscalClient;
        }

        /// <summary>
        /// Gets or sets the additional info.
        /// </summary>
        /// <value>
        /// The additional info (configuration setting).
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string AdditionalInfo { get; set; }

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

        /// <summary>
        /// Gets or sets the fiscal client configuration setting.
        /// </summary>
        /// <value>
        /// The fiscal client.
        /// </value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public FiscalClient FiscalClient { get; set; }
    }
}
