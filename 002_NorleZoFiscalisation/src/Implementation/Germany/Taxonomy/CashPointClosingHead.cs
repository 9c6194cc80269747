using Newtonsoft.Json;
using System;

namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy
{
    public class CashPointClosingHead
    {
        /// <summary>
        /// Business date of the cash point closing.
        /// </summary>
        [JsonProperty("business_date", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DateFormatConverter), "yyyy-MM-dd")]
        public DateTimeOffset? BusinessDate { get; set; }

        /// <summary>
        /// Information on the company performing the transaction and/or cash point closing.
        /// </summary>
        [JsonProperty("company")]
        public Company Company { get; set; }

        /// <summary>
        /// Object reflecting the file creation time. Uses the custom json time format 'creation-date',
        /// which is a constraint wrapper for an iso 8601 structure, which is adjusted to date plus time plus
        /// milliseconds plus timezone offset in format --- {YYYY}-{MM}-{DD}T{hh}:{mm}:{ss}.{SSS}{Z}.
        /// </summary>
        [JsonProperty("creation_date")]
        public DateTimeOffset CreationDate { get; set; }

        /// <summary>
        /// Core object collector for small individual units for customer specific requirements.
        /// </summary>
        [JsonProperty("custom_fields", NullValueHandling = NullValueHandling.Ignore)]
        public CustomFields CustomFields { get; set; }

        /// <summary>
        /// Primary key of the first transaction included in the file.
        /// </summary>
        [JsonProperty("first_id")]
        [JsonConverter(typeof(MagentaMinMaxLengthCheckConverter))]
        public string FirstId { get; set; }

        /// <summary>
        /// Primary key of the last transaction included in the file.
        /// </summary>
        [JsonProperty("last_id")]
        [JsonConverter(typeof(MagentaMinMaxLengthCheckConverter))]
        public string LastId { get; set; }

        /// <summary>
        /// Equality compares only the company name and address fields; business date, creation date
        /// and the first and last ids are ignored, so two heads for different days of the same
        /// company compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Every step uses null-propagation, so two heads with no company compare equal because
            // both sides yield null.
            return obj is CashPointClosingHead head
                && head?.Company?.Name == Company?.Name
                && head?.Company?.Address?.Street == Company?.Address?.Street
                && head?.Company?.Address?.PostalCode == Company?.Address?.PostalCode
                && head?.Company?.Address?.City == Company?.Address?.City
                && head?.Company?.Address?.CountryCode == Company?.Address?.CountryCode;
        }
    }
}
