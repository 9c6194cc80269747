using Newtonsoft.Json;
using System;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// Class representin an additional tax
    /// </summary>
    [Serializable]
    public class AdditionalTax
    {
        /// <summary>
        /// Gets or Sets the type of the additional tax
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public AdditionalTaxType? AdditionalTaxType { get; set; }
        /// <summary>
        /// Gets or Sets the additional tax type identification
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string AdditionalTaxTypeIdentification { get; set; }
        /// <summary>
        /// Gets or Sets the tax percent
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? TaxPercent { get; set; }
        /// <summary>
        /// Gets or Sets the taxvalue
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? TaxValue { get; set; }
    }
}
