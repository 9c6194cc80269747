using System;
using System.Collections.Generic;
using NorleZo.Common;
using NorleZo.Common.Validation;

namespace NorleZo.Fiscalisation.Model.Document
{
    using Newtonsoft.Json;

    /// <summary>
    /// Subtotal of a receipt; BaseValue is the amount before discounts, Value the amount after
    /// them.
    /// </summary>
    public class DocumentPositionSubTotal : DocumentPositionBase, IDiscountablePosition
    {
        public override DocumentPositionType Type => DocumentPositionType.SubTotal;

        /// <summary>
        /// Gets/Sets base value (the amount to which the discount gets added)
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public decimal BaseValue { get; set; }

        /// <summary>
        /// Gets/Sets value (the amount to which the coupon or discount value gets added, even if there are no direct discounts)
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public decimal Value { get; set; }

        /// <summary>
        /// Gets/Sets caption of subtotal
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Caption { get; set; }

        /// <summary>
        /// Rounding count for calculation of rounding in total sales position
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? RoundingCount { get; set; }

        /// <summary>
        /// Reverts the base value, the value and the discounts of the subtotal.
        /// </summary>
        public override void Revert()
        {
            // Both amounts flip sign together, so BaseValue and Value stay comparable for the
            // discount check after a revert.
            this.BaseValue = this.BaseValue * -1;
            this.Value = this.Value * -1;
            this.Discounts?.ForEach(f => f.Revert());
        }

        public override string ToString()
        {
            string captionText = string.IsNullOrEmpty(this.Caption) ? "" : " (" + this.Caption + ")";
            return base.ToString()+ " SubTotal" + captionText + ":" + this.Value.ToString("0.00");
        }

        /// <summary>
        /// Both amounts must fit the scale; Discounts are not checked here.
        /// </summary>
        public override bool ValidateScale(uint scale)
        {
            return this.Value.Scale(scale) && this.BaseValue.Scale(scale);
        }

        protected override DocumentLevel DocumentLevel => DocumentLevel.Position;

        protected override List<DocumentValidationError> ValidateElement()
        {
            var result = new List<DocumentValidationError>();

            // A gap between Value and BaseValue must be explained by at least one discount, e.g.
            // BaseValue 10.00 and Value 9.00 with no discounts is an error.
            if (this.Value != this.BaseValue)
            {
                if (this.Discounts == null || this.Discounts.Count == 0)
                {
                    result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "When having Value not equal to BaseValue you have to set up discount collection with discount values (at least one).", this.VALIDATION_ERROR_SOURCE));
                }
            }

            // Discounts are validated even when Value equals BaseValue, so a bad discount is
            // reported in either case.
            if (Discounts != null && Discounts.Count > 0)
            {
                foreach (var discount in Discounts)
                {
                    result.AddRange(discount.Validate());
                }
            }

            return result;
        }

        /// <summary>
        /// Discounts to the sales price
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<Discount> Discounts { get; set; } = new List<Discount>();
    }
}
