/*
 * DocumentPositionItem models a sold or returned item position, adding captions, discounts and
 * optional sub items to the quantity and base values of DocumentPositionItemBase. Revert flips the
 * sign of the position and then of each of its discounts and sub items, and Clone returns the copy
 * made by Helper.DeepClone. ValidateElement gathers errors and warnings into a list rather than
 * stopping at the first one. It checks voucher data, VAT consistency, sub item sums against the
 * base values, cancellation references and the discount chain, and finally appends each sub item's
 * own Validate result. The only case that throws is a discount type other than Allowance or
 * Discount.
 */
using NorleZo.Common.Validation;
using System;

namespace NorleZo.Fiscalisation.Model.Document
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using Newtonsoft.Json;
    using NorleZo.Fiscalisation.Implementation.France;
    using NorleZo.Fiscalisation.Implementation.Germany;
    using NorleZo.Fiscalisation.Implementation.Romania;

    /// <summary>
    /// defines what has been sold or returned
    /// </summary>
    [Serializable]
    public class DocumentPositionItem : DocumentPositionItemBase, ICloneable, IDiscountablePosition
    {
        /// <summary>
        /// Caption of the item
        /// </summary>
        [GermanFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public override string ItemCaption { get; set; }
        ///<summary>
        /// Short Caption of the item
        ///</summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ItemShortCaption { get; set; }
        /// <summary>
        /// Global Trade identifier item number or serial number
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ItemSerialNumber { get; set; }
        /// <summary>
        /// Each discount should only be used with one position of a parent item and sub item position.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<Discount> Discounts { get; set; } = new List<Discount>();
        
        /// <summary>
        /// Because of specific requirements like hungary field has to be set to false in order to allow different vat ids.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(true)]
        public bool UseSubItemVatCalculation { get; set; } = true;

        /// <summary>
        /// Null by default and left out of the JSON while null; Revert and all sub item checks skip
        /// the list when it is null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<DocumentPositionSubItem> SubItems { get; set; } = null;

        /// <summary>
        /// Because of DefaultValueHandling.Ignore with DefaultValue(true), a true value is not
        /// written to JSON, and a payload without the field keeps the initializer's true.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(true)]
        public bool InHouse { get; set; } = true;
        /// <summary>
        /// Determines the type of position
        /// </summary>
        public override DocumentPositionType Type => DocumentPositionType.Item;

        /// <summary>
        /// For refund positions ItemGroupId has to be the same one in case the group id is mandatory
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ItemGroupId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ItemGroupCaption { get; set; }

        /// <summary>
        /// Optional; left out of the JSON while null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? CostPrice { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? ItemDateOfEntry { get; set; }

        /// <summary>
        /// GrossValue
        /// </summary>
        [JsonIgnore]
        public decimal Value => GrossValue;

        /// <summary>
        /// BaseGrossValue
        /// </summary>
        [JsonIgnore]
        public decimal BaseValue => BaseGrossValue;

        /// <summary>
        /// Reverts the whole position and discounts to the given document level
        /// </summary>
        public override void Revert()
        {
            // The base call negates Quantity, the base values and Net, Gross and Tax values; the
            // null-conditional calls then revert the nested discounts and sub items, so every part
            // of the position changes sign together.
            base.Revert();
            Discounts?.ForEach(f => f.Revert());
            SubItems?.ForEach(f => f.Revert());
        }


        public object Clone()
        {
            // Returned as object to satisfy ICloneable, so callers must cast back to
            // DocumentPositionItem.
            return Helper.DeepClone(this);
        }

        public override string ToString()
        {
            return string.Format("{0} I:{1}-C:{2}-Q:{3}-GV:{4:0.00}", base.ToString(), this.ItemId, this.ItemCaption, this.Quantity, this.GrossValue);
        }
        protected override List<DocumentValidationError> ValidateElement()
        {
            var errors = new List<DocumentValidationError>();

            if (this.BusinessTransactionType == BusinessTransactionType.MultiPurposeVoucher ||
                this.BusinessTransactionType == BusinessTransactionType.SinglePurposeVoucher)
            {
                // A missing key, a null dictionary or an empty value all count as an unset
                // VoucherId for the two voucher transaction types.
                if (AdditionalFields == null || !AdditionalFields.ContainsKey("VoucherId") || string.IsNullOrEmpty(AdditionalFields["VoucherId"]))
                {
                    errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Payment, "If business transaction type is set to SinglePurposeVoucher or MultiPurposeVoucher the additional field VoucherId must be set.", ""));
                }
            }

            // The parent's own VAT-free checks apply only when sub items do not carry the VAT;
            // with sub item calculation on, the parent's VAT fields are checked further down
            // instead.
            if(!this.UseSubItemVatCalculation && (this.VatIdentification == 0 || this.VatPercent == 0))
            {
                if(this.TaxValue != 0)
                {
                    errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "Vat value must be 0 if no vat is applied.", VALIDATION_ERROR_SOURCE));
                }

                if (this.NetValue != this.GrossValue)
                {
                    errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "Net value must be equal gross value if no vat is applied.", VALIDATION_ERROR_SOURCE));
                }
            }

            // All sub item rules depend on UseSubItemVatCalculation, which chooses whether the sub
            // items or the parent define the VAT.
            if (SubItems != null)
            {
                if (this.UseSubItemVatCalculation)
                {
                    if (this.VatIdentification != 0)
                    {
                        errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Warning, DocumentLevel.Position, "If UseSubItemVatCalculation is true the VatIdentification should be 0", VALIDATION_ERROR_SOURCE));
                    }

                    // The sub item values are summed here and compared against the parent's Base
                    // values, not against its converted Net, Gross or Tax values.
                    decimal grossValue = 0;
                    decimal netValue = 0;
                    decimal taxValue = 0;
                    foreach (var item in SubItems)
                    {
                        grossValue += item.GrossValue;
                        netValue += item.NetValue;
                        taxValue += item.TaxValue;

                        // With sub item calculation every sub item needs its own
                        // VatIdentification, because the parent's must be 0.
                        if(item.VatIdentification == 0)
                        {
                            errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "If UseSubItemVatCalculation is true the subitems have to have a valid VatIdentification", ""));
                        }

                        // A sub item with 0 percent VAT must carry no tax, and one with no tax
                        // must have equal net and gross values.
                        if(item.VatPercent == 0 && item.TaxValue != 0)
                            errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, $"Sub item '{item.ItemCaption}' of position {PositionNumber} cannot have tax value when applying vat percentage = 0.", ""));

                        if(item.TaxValue == 0 && item.GrossValue != item.NetValue)
                            errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, $"Sub item '{item.ItemCaption}' net value of position {PositionNumber} must be equal to gross value when applying tax value not 0.", ""));
                    }

                    // object.Equals on two decimals compares numeric value, so 100.0 and 100.00
                    // match; for example sub items with gross 60 and 40 pass only if
                    // BaseGrossValue is 100.
                    if (!object.Equals(grossValue, this.BaseGrossValue))
                    {
                        errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "If UseSubItemVatCalculation is true the sum of GrossValue from the subitems have to match the position  GrossValue ", VALIDATION_ERROR_SOURCE));
                    }

                    if (!object.Equals(netValue, this.BaseNetValue))
                    {
                        errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "If UseSubItemVatCalculation is true the sum of NetValue from the subitems have to match the position  NetValue ", VALIDATION_ERROR_SOURCE));
                    }

                    if (!object.Equals(taxValue, this.BaseTaxValue))
                    {
                        errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "If UseSubItemVatCalculation is true the sum of TaxValue from the subitems have to match the position  TaxValue ", VALIDATION_ERROR_SOURCE));
                    }

                    // When sub items carry the VAT, the parent must have both VatIdentification
                    // and VatPercent set to 0.
                    if (this.VatIdentification != 0)
                        errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "VatIdentification of an item position, where the subitems must be used for vat calculation, has to be 0.", ""));
                    if (this.VatPercent != 0)
                        errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "VatPercent of an item position, where the subitems must be used for vat calculation, has to be 0.", ""));
                }
                else
                {
                    // When the parent defines the VAT, a sub item may leave VatIdentification at 0
                    // or repeat the parent's; any other id only yields a warning.
                    foreach (var item in SubItems)
                    {
                        if (item.VatIdentification != 0 && item.VatIdentification != VatIdentification)
                        {
                            errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Warning, DocumentLevel.Position, "If UseSubItemVatCalculation is false the VatIdentification should be 0 or the same as the parent position (ItemId: " + item.ItemId + ")", VALIDATION_ERROR_SOURCE));
                        }
                    }
                }
            }

            // A cancellation position must point at what it cancels, and the check at 582 covers
            // the reverse case, so the flag and a Cancellation reference always have to appear
            // together.
            if(this.CancellationPosition && this.PositionReference == null)
                errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel, "If CancellationPosition is set to true position reference must be set.", ""));

            if(this.PositionReference != null)
            {
                // The reference's own rules, such as a PositionNumber of 0 or more, are merged
                // into this position's error list.
                errors.AddRange(this.PositionReference.Validate());

                if (this.PositionReference.ReferenceType == ReferenceType.Cancellation && !this.CancellationPosition)
                    errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel, "If position reference with reference type cancellation is set CancellationPosition must be set to true.", ""));
            }

            // Each discount is first validated on its own, and then the list is checked as an
            // ordered chain.
            if (this.Discounts != null)
            {
                foreach (var item in this.Discounts)
                    errors.AddRange(item.Validate());

                // totalSum is the running base for percentage discounts: it starts at
                // BaseGrossValue and drops by each discount in list order.
                decimal totalSum = this.BaseGrossValue;
                for (int i = 0; i < this.Discounts.Count; i++)
                {
                    // DiscountOrder must equal the list index, so the orders must run 0, 1, 2 and
                    // so on with no gaps or duplicates.
                    if (this.Discounts[i].DiscountOrder != i)
                        errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, string.Format("Discount list order ({0}) does not match discount order ({1}).", i, Discounts[i].DiscountOrder), VALIDATION_ERROR_SOURCE));

                    switch (this.Discounts[i].Type)
                    {
                        // An allowance is a fixed amount, so its DiscountValue must equal
                        // TypeValue exactly.
                        case DiscountType.Allowance:
                            if (this.Discounts[i].DiscountValue != this.Discounts[i].TypeValue)
                                errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "Discount value does not equal calculated value by type.", VALIDATION_ERROR_SOURCE));
                            break;
                        case DiscountType.Discount:
                            // A percentage discount is applied to the total left after earlier
                            // discounts, compared at 4 decimals; for example with BaseGrossValue
                            // 100, two 10 percent discounts must be 10 and then 9.
                            if (Math.Round(this.Discounts[i].DiscountValue, 4) != Math.Round((totalSum * this.Discounts[i].TypeValue / 100), 4))
                                errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "Discount value does not equal calculated value by type.", VALIDATION_ERROR_SOURCE));
                            break;
                        default:
                            // Any other discount type aborts validation with an exception instead
                            // of adding an error.
                            throw new NotImplementedException("Given discount type is not implemented.");
                    }

                    // The declared DiscountValue is subtracted, so a wrong value also shifts the
                    // expected values of all later discounts.
                    totalSum = totalSum - this.Discounts[i].DiscountValue;
                }
            }

            if(this.SubItems != null)
            {
                // Sub items are validated after all parent checks, so their errors come last in
                // the list.
                foreach(var item in this.SubItems)
                {
                    errors.AddRange(item.Validate());
                }
            }

            return errors;
        }

    }
}
