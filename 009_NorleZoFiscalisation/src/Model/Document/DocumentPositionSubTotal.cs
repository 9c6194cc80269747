/*
 * A subtotal line on a document, holding a base value, the value after discounts, an optional
 * caption and a discount list. Revert negates both amounts and reverts each discount,
 * ValidateScale checks both amounts against a decimal scale, and ValidateElement requires at least
 * one discount whenever the two values differ and then collects each discount's own errors.
 * DocumentPositionTotal extends this class and inherits all of this behaviour.
 */
using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Common.Validation;
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Model.Document
{
    public class DocumentPositionSubTotal : DocumentPositionBase, IDiscountablePosition
    {
        public override DocumentPositionType Type { get { return DocumentPositionType.SubTotal; } }

        /// <summary>
        /// A value of 0 equals the default and is therefore omitted from JSON; when read back, a
        /// missing value becomes 0 again.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal BaseValue { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal Value { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public String Caption { get; set; }

        /// <summary>
        /// Starts as an empty list, but the setter is public, so every method here checks for null
        /// before using it.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<Discount> Discounts { get; set; } = new List<Discount>();

        /// <summary>
        /// Negates both amounts, for example 12.50 becomes -12.50, and reverts the discounts.
        /// </summary>
        public override void Revert()
        {
            this.BaseValue *= -1;
            this.Value *= -1;
            this.Discounts?.ForEach(f => f.Revert());
        }

        public override String ToString()
        {
            var captionText = String.IsNullOrEmpty(this.Caption) ? String.Empty : " (" + this.Caption + ")";
            // Example: Caption "Food" and Value 12.5 give the base text followed by " SubTotal
            // (Food):12.50"; an empty caption drops the brackets.
            return base.ToString() + " SubTotal" + captionText + ":" + this.Value.ToString("0.00");
        }

        public override bool ValidateScale(uint scale)
        {
            // Both amounts must pass; the && skips the BaseValue check once Value fails.
            return this.Value.Scale(scale) && this.BaseValue.Scale(scale);
        }

        protected override DocumentLevel DocumentLevel => DocumentLevel.Position;

        protected override List<DocumentValidationError> ValidateElement()
        {
            var result = new List<DocumentValidationError>();

            // Example: BaseValue 10 and Value 8 with no discounts produce one Error, while equal
            // values need no discount at all.
            if (this.Value != this.BaseValue && (this.Discounts == null || this.Discounts.Count == 0))
            {
                result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "When having Value not equal to BaseValue you have to set up discount collection with discount values (at least one).", VALIDATION_ERROR_SOURCE));
            }

            if (this.Discounts != null && this.Discounts.Count > 0)
            {
                foreach (var d in this.Discounts)
                {
                    // Each discount's errors are added after this position's own error, in list
                    // order.
                    result.AddRange(d.Validate());
                }
            }

            return result;
        }
    }
}
