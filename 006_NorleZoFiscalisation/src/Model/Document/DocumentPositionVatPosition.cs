using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using NorleZo.Common;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// Generic position vat container
    /// </summary>
    [Serializable]
    public abstract class DocumentPositionVatPosition : DocumentPositionBase, IVatPosition
    {
        /// <summary>
        /// Vat identification
        /// </summary>
        public virtual int VatIdentification { get; set; }

        /// <summary>
        /// Vat percent
        /// </summary>
        public virtual decimal VatPercent { get; set; }

        /// <summary>
        /// Vat percent which can be applied by an additional fee calculation
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual decimal? VatPercent2 { get; set; }

        /// <summary>
        /// Special setting for the tax calculation depending on additional taxes like the "Kurtaxe"
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual AdditionalTax AdditionalTax { get; set; }

        /// <summary>
        /// The net value of the position.
        /// </summary>
        [Required]
        public virtual decimal NetValue { get; set; }

        /// <summary>
        /// The total amount of the position including tax.
        /// </summary>
        [Required]
        public virtual decimal GrossValue { get; set; }

        /// <summary>
        /// The amount of the tax applied.
        /// </summary>
        public virtual decimal TaxValue { get; set; }

        /// <summary>
        /// The amount of the tax applied for the percentage in <see cref="VatPercent2"/>.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual decimal? TaxValue2 { get; set; }

        /// <summary>
        /// Describes the accounting identifier
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual string AccountingIdentifier { get; set; }

        /// <summary>
        /// Classification Use <see cref="ItemType"/> instead.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Obsolete("Use ItemType instead")]
        public virtual ItemTaxType? ItemTaxType
        {
            // This maps ItemType to the obsolete ItemTaxType through integer casts. Service
            // becomes 1 and every other value becomes 0, so the result depends on the numeric
            // values of both enums. Null maps to null in both directions.
            get => ItemType.HasValue ? (ItemTaxType?)(ItemType == Model.Document.ItemType.Service ? 1 : 0) : null;
            // Setting the value writes straight into ItemType, so the two properties can never
            // disagree.
            set => ItemType = value.HasValue ? (ItemType?)(value == Model.Document.ItemTaxType.Services ? 1 : 0) : null;
        }

        /// <summary>
        /// Classification of the item, either Services or Physical.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ItemType? ItemType { get; set; }

        /// <summary>
        /// Simple inverts all values
        /// </summary>
        public override void Revert()
        {
            // Negating in place flips the sign of all money values. Setting CancellationPosition
            // and the reference is left to the caller.
            NetValue *= -1;
            GrossValue *= -1;
            TaxValue *= -1;
            // Negating a null nullable decimal yields null, so a missing TaxValue2 stays missing.
            TaxValue2 *= -1;
        }

        /// <summary>
        /// Validates if all money values de-facto contains the given precision
        /// </summary>
        public override bool ValidateScale(uint scale)
        {
            // TaxValue2 is not checked, so a second tax value may carry more decimals than the
            // given scale.
            return Math.Round(GrossValue, (int)scale) == GrossValue && Math.Round(NetValue, (int)scale) == NetValue && Math.Round(TaxValue, (int)scale) == TaxValue;
        }
    }
}
