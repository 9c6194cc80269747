using Newtonsoft.Json;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy
{
    public class CashPointClosing
    {
        public CashPointClosing()
        {
            // Every new closing starts with this taxonomy version; deserialized input that carries
            // its own version overwrites it.
            TaxonomyVersion = "2.3.0";
        }

        /// <summary>
        /// Container for cash money types used in the cash point closing.
        /// </summary>
        [JsonProperty("cash_statement", NullValueHandling = NullValueHandling.Ignore)]
        public CashStatement CashStatement { get; set; }

        /// <summary>
        /// Custom field values, which are included in the custom_fields section of the transaction.
        /// </summary>
        [JsonProperty("custom_field_definitions", NullValueHandling = NullValueHandling.Ignore)]
        public CustomFieldDefinitions CustomFieldDefinitions { get; set; }

        /// <summary>
        /// Container for cash point closing information.
        /// </summary>
        [JsonProperty("head")]
        public CashPointClosingHead Head { get; set; }

        /// <summary>
        /// Cash point closing running number.
        /// </summary>
        [JsonProperty("number")]
        public long Number { get; set; }

        /// <summary>
        /// Container for security relevant information.
        /// </summary>
        [JsonProperty("security", NullValueHandling = NullValueHandling.Ignore)]
        public CashPointClosingSecurity Security { get; set; }

        /// <summary>
        /// Taxonomy version.
        /// </summary>
        [JsonProperty("taxonomy_version")]
        public string TaxonomyVersion { get; set; }

        /// <summary>
        /// Container for transactions of the cash point closing.
        /// </summary>
        [JsonProperty("transactions", NullValueHandling = NullValueHandling.Ignore)]
        public List<Transaction> Transactions { get; set; }
    }
}
