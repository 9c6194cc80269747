/*
 * Maps a sub-item to and from JSON with Json.NET, binding each property to a snake_case key.
 * Properties flagged to ignore nulls drop their key from the output when unset; the rest follow
 * the serializer's own settings.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy
{
    public class SubItem
    {
        /// <summary>
        /// Has no converter and no null flag, so a null value here follows the serializer's
        /// settings.
        /// </summary>
        [JsonProperty("amount_per_vat_id")]
        public VatAmountGrossOrNet AmountPerVatId { get; set; }

        [JsonProperty("custom_fields", NullValueHandling = NullValueHandling.Ignore)]
        public CustomFields CustomFields { get; set; }

        /// <summary>
        /// GroupId uses its own converter, while GroupName, Gtin, Number and QuantityMeasure share
        /// one.
        /// </summary>
        [JsonProperty("group_id", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(PurpleMinMaxLengthCheckConverter))]
        public string GroupId { get; set; }

        [JsonProperty("group_name", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string GroupName { get; set; }

        [JsonProperty("gtin", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Gtin { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(FluffyMinMaxLengthCheckConverter))]
        public string Name { get; set; }

        /// <summary>
        /// Unlike its neighbours that use the same converter, Number carries no null-ignore flag.
        /// </summary>
        [JsonProperty("number")]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Number { get; set; }

        /// <summary>
        /// A non-nullable decimal, so an unset quantity is 0 rather than absent.
        /// </summary>
        [JsonProperty("quantity")]
        [JsonConverter(typeof(StickyMinMaxValueCheckConverter))]
        public decimal Quantity { get; set; }

        /// <summary>
        /// Nullable, so a null factor leaves the key out of the output, unlike Quantity.
        /// </summary>
        [JsonProperty("quantity_factor", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? QuantityFactor { get; set; }

        [JsonProperty("quantity_measure", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string QuantityMeasure { get; set; }
    }
}
