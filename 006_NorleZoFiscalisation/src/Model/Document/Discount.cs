using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// Object representation of a discount e.g. a discount code, a cash discount or an absolute discount
    /// </summary>
    [Serializable]
    public class Discount : DocumentValidationBase
    {
        /// <summary>
        /// The value of the discount
        /// </summary>
        [Required]
        public decimal DiscountValue { get; set; }
        /// <summary>
        /// The caption of the discount
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// The discount order
        /// </summary>
        public int DiscountOrder { get; set; }
        /// <summary>
        /// The discount type
        /// </summary>
        [Required]
        public DiscountType Type { get; set; }
        /// <summary>
        /// The discount value depending on the <see cref="Discount.Type"/>
        /// </summary>
        public decimal TypeValue { get; set; }
        /// <summary>
        /// The discount identifier
        /// </summary>
        public string Identifier { get; set; }
        /// <summary>
        /// The promotion keys of the discount
        /// </summary>
        public List<string> PromotionKeys { get; set; } = new List<string>();
        /// <summary>
        /// Functionality to revert a discount
        /// Only negated value aka. Discounts can be reverted. The reverted discount will be transmitted with <see cref="Discount.DiscountValue"/> > 0
        /// </summary>
        public void Revert()
        {
            // Calling this twice restores the original values, because each call negates again.
            DiscountValue = DiscountValue * -1;

            // Only BarAmount holds an absolute amount in TypeValue that must flip together with
            // DiscountValue. Other types keep TypeValue unchanged.
            if (Type == DiscountType.BarAmount)
                TypeValue = TypeValue * -1;
        }
        /// <summary>
        /// Gets the document level
        /// </summary>
        override protected DocumentLevel DocumentLevel => DocumentLevel.Position;
        /// <summary>
        /// Method to validate the discount value.
        /// </summary>
        /// <returns>Validation error message if the discount object is invalid.</returns>
        override protected List<DocumentValidationError> ValidateElement()
        {
            List<DocumentValidationError> ret = new List<DocumentValidationError>();
            // Plain percentage discounts are excluded from the sign check. Zero has sign 0, so a
            // zero value on one side and a nonzero value on the other is reported as a mismatch.
            if (Math.Sign(TypeValue) != Math.Sign(DiscountValue) && Type != DiscountType.Discount)
                ret.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "Sign of TypeValue does not match sign of DiscountValue.", VALIDATION_ERROR_SOURCE));
            // Zero is a valid order. Only negative values are reported.
            if (DiscountOrder < 0)
                ret.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "DiscountOrder must be equal or greater 0.", VALIDATION_ERROR_SOURCE));
            return ret;
        }
    }
}
