/*
 * Models one sold item on a document, adding captions, sub items, an ordered discount chain and
 * flags to the quantity, per-unit values and vat fields it inherits. Revert negates the inherited
 * values and then every discount and sub item, so a whole item can become its own cancellation.
 * ValidateElement returns a list of errors and warnings covering voucher ids, vat consistency on
 * the position or summed over sub items, cancellation references and discounts recomputed against
 * a running base gross value. Each sub item's own validation results are appended last, and an
 * unknown discount type throws instead of producing an error.
 */
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Implementation.Portugal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// Item position
    /// </summary>
    [Serializable]
    public class DocumentPositionItem : DocumentPositionItemBase, ICloneable, IDiscountablePosition
    {
        #region Overrides

        /// <see cref="DocumentPositionItemBase.ItemCaption"/>
        [GermanFiscalisationRequired]
        [PortugalFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public override string ItemCaption { get;set; }

        /// <summary>
        /// Caption of <see cref="DocumentPositionItemBase.ItemId"/>
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ItemShortCaption { get; set; }

        /// <summary>
        /// Identification serial number of <see cref="DocumentPositionItemBase.ItemId"/>
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ItemSerialNumber { get; set; }

        /// <see cref="DocumentPositionBase.Type"/>"/>
        public override DocumentPositionType Type => DocumentPositionType.Item;

        /// <summary>
        /// Sub items
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<DocumentPositionSubItem> SubItems { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ItemGroupId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ItemGroupCaption { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? CostPrice { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? ItemDateOfEntry { get; set; }

        #endregion Overrides

        /// <summary>
        /// Discount list
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<Discount> Discounts { get; set; } = new List<Discount>();

        /// <summary>
        /// Indicates if the subitems vat identifications should be used for vat calculation    
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(true)]
        public bool UseSubItemVatCalculation { get; set; } = true;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(true)]
        public bool InHouse { get; set; } = true;

        /// <summary>
        /// A alternative which is clearer and familiar to the Fiscalisation Implementation of the entered position amount.
        /// </summary>
        [JsonIgnore]
        public decimal Value
        {
            // Read-only mirror of GrossValue; JsonIgnore keeps it out of the serialized form, so
            // only GrossValue is written.
            get { return GrossValue; }
        }

        /// <summary>
        /// A alternative which is clearer and familiar to the Fiscalisation Implementation of the gross base amount.
        /// </summary>
        [JsonIgnore]
        public decimal BaseValue
        {
            // Mirrors BaseGrossValue, the per-unit gross value, again without a serialized form of
            // its own.
            get { return BaseGrossValue; }
        }

        /// <see cref="DocumentPositionItemBase.ItemType"/>
        [FranceFiscalisationRequired]
        public override ItemType? ItemType
        {
            // The override only adds the France required attribute; the value is still stored by
            // the base class.
            get => base.ItemType;
            set => base.ItemType = value;
        }

        /// <summary>
        /// Invert all fields and sub items
        /// </summary>
        public override void Revert()
        {
            // The base call negates quantity, per-unit values and position totals first; discounts
            // and sub items are then negated too, and the null-conditional calls skip a null list.
            base.Revert();
            Discounts?.ForEach(f => f.Revert());
            SubItems?.ForEach(f => f.Revert());
        }

        public object Clone()
        {
            // Clone adds nothing beyond the DeepClone helper; callers get an object and must cast
            // it back.
            return this.DeepClone();
        }

        /// <see cref="Object.ToString"/>
        public override string ToString()
        {
            // The base part gives "Type(PositionNumber):", for example "Item(3):
            // I:A1-C:Cola-Q:2-GV:5.00"; the gross value is rounded to two decimals only for
            // display.
            return $"{base.ToString()} I:{ItemId}-C:{ItemCaption}-Q:{Quantity}-GV:{GrossValue:0.00}";
        }

        protected override List<DocumentValidationError> ValidateElement()
        {
            var allErrors = new List<DocumentValidationError>();

            if (BusinessTransactionType == Model.BusinessTransactionType.MultiPurposeVoucher ||
                BusinessTransactionType == Model.BusinessTransactionType.SinglePurposeVoucher)
            {
                // For either voucher type, a null dictionary, a missing key or an empty value each
                // yield the same error; the default dictionary ignores key case, so "voucherid"
                // also matches.
                if (AdditionalFields == null || !AdditionalFields.ContainsKey("VoucherId") ||
                    string.IsNullOrEmpty(AdditionalFields["VoucherId"]))
                    allErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, Model.Document.DocumentLevel.Position, "If business transaction type is set to SinglePurposeVoucher or MultiPurposeVoucher the additional field VoucherId must be set."));
            }

            //Vat data check only necessary if no subitems with vat applies. Otherwise the vat data of the parent position (global vat) shall not be validated
            if (!UseSubItemVatCalculation)
            {
                //Validate vat data
                if (VatIdentification == 0 || VatPercent == 0)
                {
                    // This runs only when the position's own vat applies: with identification 0 or
                    // percent 0, tax must be zero and net must equal gross, so net 10 with gross
                    // 12 at 0 percent fails.
                    if (TaxValue != 0)
                        allErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "Vat value must be 0 if no vat is applied.", VALIDATION_ERROR_SOURCE));
                    if (NetValue != GrossValue)
                        allErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "Net value must be equal gross value if no vat is applied.", VALIDATION_ERROR_SOURCE));
                }
            }

            // Sub item checks need a non-null list; an empty list still runs the sums with zero
            // totals, so a non-zero BaseGrossValue then fails.
            if (SubItems != null)
            {
                if (UseSubItemVatCalculation)
                {
                    // Parent vat fields filled in while sub items carry the vat give warnings
                    // only, not errors.
                    if (VatIdentification != 0)
                        allErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Warning, DocumentLevel.Position, $"If {nameof(UseSubItemVatCalculation)} is true the {nameof(VatIdentification)} should be 0", VALIDATION_ERROR_SOURCE));
                    if (VatPercent != 0)
                        allErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Warning, Model.Document.DocumentLevel.Position, $"VatPercent of an item position, where the subitems must be used for vat calculation, should be 0.", ""));

                    // These totals are compared with the per-unit Base values, not with the
                    // position totals; sub items of 3.00 and 2.00 gross must give a BaseGrossValue
                    // of 5.00.
                    decimal grossValue = 0;
                    decimal netValue = 0;
                    decimal taxValue = 0;
                    foreach (var subItem in SubItems)
                    {
                        grossValue += subItem.GrossValue;
                        netValue += subItem.NetValue;
                        taxValue += subItem.TaxValue;

                        // Every sub item needs its own non-zero VatIdentification, since its vat
                        // is what gets used.
                        if (subItem.VatIdentification == 0)
                            allErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, Model.Document.DocumentLevel.Position, $"If {nameof(UseSubItemVatCalculation)} is true the subitems have to have a valid {nameof(VatIdentification)}", VALIDATION_ERROR_SOURCE));

                        // A sub item at 0 percent may not carry tax, and one with zero tax must
                        // have net equal to gross; both checks cannot fire for the same sub item.
                        if (subItem.VatPercent == 0 && subItem.TaxValue != 0)
                            allErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, Model.Document.DocumentLevel.Position, $"Sub item '{subItem.ItemCaption}' of position {PositionNumber} cannot have tax value when applying vat percentage = 0."));

                        if (subItem.TaxValue == 0 && subItem.GrossValue != subItem.NetValue)
                            allErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, Model.Document.DocumentLevel.Position, $"Sub item '{subItem.ItemCaption}' net value of position {PositionNumber} must be equal to gross value when applying tax value not 0."));
                    }

                    // Equals on boxed decimals compares values, so 5.0 and 5.00 count as equal.
                    if (!Equals(grossValue, BaseGrossValue))
                        allErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, Model.Document.DocumentLevel.Position, $"If {nameof(UseSubItemVatCalculation)} is true the sum of {nameof(GrossValue)} from the subitems have to match the position  {nameof(GrossValue)} ", VALIDATION_ERROR_SOURCE));
                    if (!Equals(netValue, BaseNetValue))
                        allErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, Model.Document.DocumentLevel.Position, $"If {nameof(UseSubItemVatCalculation)} is true the sum of {nameof(NetValue)} from the subitems have to match the position  {nameof(NetValue)} ", VALIDATION_ERROR_SOURCE));
                    if (!Equals(taxValue, BaseTaxValue))
                        allErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, Model.Document.DocumentLevel.Position, $"If {nameof(UseSubItemVatCalculation)} is true the sum of {nameof(TaxValue)} from the subitems have to match the position  {nameof(TaxValue)} ", VALIDATION_ERROR_SOURCE));
                }
                else
                {
                    //If one applies the position vat identification, make sure all subitems have the same vat or no vat ident
                    //It is also allowed that the subitems have different vat identifications!
                    foreach (var subItem in SubItems)
                    {
                        // With the parent's vat in use, a sub item with identification 0 is
                        // accepted; a different non-zero one gives a warning naming that sub
                        // item's ItemId.
                        if (subItem.VatIdentification != 0 && subItem.VatIdentification != VatIdentification)
                        {
                            allErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Warning, Model.Document.DocumentLevel.Position, $"If {nameof(UseSubItemVatCalculation)} is false the {nameof(VatIdentification)} should be 0 or the same as the parent position ({nameof(ItemId)}: {subItem.ItemId})", VALIDATION_ERROR_SOURCE));
                        }
                    }
                }
            }

            // Flag and reference are checked in both directions: the flag without a reference is
            // an error, and a Cancellation-type reference without the flag is an error.
            if (CancellationPosition && PositionReference == null)
                allErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel, "If CancellationPosition is set to true position reference must be set."));

            if (PositionReference != null)
            {
                // The reference's own errors are appended before the cross-check with the flag.
                allErrors.AddRange(PositionReference.Validate());

                if (PositionReference.ReferenceType == ReferenceType.Cancellation && CancellationPosition == false)
                    allErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel, "If position reference with reference type cancellation is set CancellationPosition must be set to true."));
            }

            // Each discount first validates itself, then all are recomputed in list order.
            if (Discounts != null)
            {
                foreach (var discount in Discounts)
                {
                    allErrors.AddRange(discount.Validate());
                }

                //Sum up base values and calculate discount values
                decimal totalSum = BaseGrossValue;
                for (int i = 0; i < Discounts.Count; i++)
                {
                    // DiscountOrder must equal the list index, so the first discount has order 0
                    // and the second order 1.
                    if (Discounts[i].DiscountOrder != i)
                        allErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel, $"Discount list order ({i}) does not match discount order ({Discounts[i].DiscountOrder}).", VALIDATION_ERROR_SOURCE));

                    switch (Discounts[i].Type)
                    {
                        case DiscountType.Allowance:
                            // An allowance is a fixed amount: DiscountValue must equal TypeValue
                            // exactly.
                            if (Discounts[i].DiscountValue != Discounts[i].TypeValue)
                                allErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel, $"Discount value does not equal calculated value by type.", VALIDATION_ERROR_SOURCE));
                            break;

                        case DiscountType.Discount:
                            // A percentage discount applies to the running sum and is compared at
                            // four decimals; with BaseGrossValue 10.00, a first 10 percent
                            // discount must be 1.00, leaving 9.00, so a second 10 percent discount
                            // must be 0.90.
                            if (Math.Round(Discounts[i].DiscountValue, 4) != Math.Round(totalSum * Discounts[i].TypeValue / 100, 4))
                                allErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel, $"Discount value does not equal calculated value by type.", VALIDATION_ERROR_SOURCE));
                            break;

                        default:
                            // Any other discount type ends validation with an exception rather
                            // than adding an error to the list.
                            throw new NotImplementedException("Given discount type is not implemented.");

                    }
                    // The given DiscountValue is subtracted even if it failed its check, so later
                    // discounts are measured against the values actually supplied.
                    totalSum -= Discounts[i].DiscountValue;
                }
            }

            if (SubItems != null)
            {
                // Sub items are validated after the parent checks, and their results are appended
                // to the same list.
                foreach (var si in SubItems)
                    allErrors.AddRange(si.Validate());
            }

            return allErrors;
        }
    }
}
