/*
 * Models the lines of a fiscal document: sold items with optional sub-items and discounts,
 * sub-totals, totals, text or barcode lines, and links to positions in other documents.
 * DocumentPositionItemBase holds the quantity and the base amounts before discounts, and both
 * items and sub-items use it. DocumentPositionSubTotal holds a value with its discounts, and
 * DocumentPositionTotal builds on it by adding rounding. Each class reports a fixed position type,
 * negates its amounts in Revert and collects problems from ValidateElement as a list of
 * DocumentValidationError; an unknown discount type is the only case that throws. Item validation
 * cross-checks gross, net and tax against the sub-items, the discounts and the position reference.
 */
using Newtonsoft.Json;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.DiscountExtension;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// An item position; UseSubItemVatCalculation decides whether its sub-items carry their own VAT
    /// split or inherit the position's VAT, and its discounts are checked starting from
    /// BaseGrossValue.
    /// </summary>
    [Serializable]
    public class DocumentPositionItem : DocumentPositionItemBase, ICloneable, IDiscountablePosition
    {
        [GermanFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public override string ItemCaption { get; set; }


        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ItemShortCaption { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ItemSerialNumber { get; set; }

        public override DocumentPositionType Type
        {
            get { return DocumentPositionType.Item; }
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ItemGroupId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ItemGroupCaption { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? CostPrice { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? ItemDateOfEntry { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<Discount> Discounts { get; set; } = new List<Discount>();

        /// <summary>
        /// When the JSON omits this property, Json.NET's Populate handling fills in the
        /// DefaultValue of true, so deserialized items match newly constructed ones; true means the
        /// sub-items, not the position, carry the VAT split.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(true)]
        public bool UseSubItemVatCalculation { get; set; } = true;

        /// <summary>
        /// Unlike the empty Discounts list, this starts as null, so it is left out of JSON and
        /// every sub-item check in ValidateElement is skipped until a list is assigned.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<DocumentPositionSubItem> SubItems { get; set; } = null;

        /// <summary>
        /// InHouse also becomes true when it is missing from JSON, through the same Populate and
        /// DefaultValue pairing.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(true)]
        public bool InHouse { get; set; } = true;

        /// <summary>
        /// Value and BaseValue expose the gross amounts under the names that
        /// DocumentPositionSubTotal uses for its own amounts; JsonIgnore keeps them out of JSON so
        /// the gross values are not written twice.
        /// </summary>
        [JsonIgnore]
        public decimal Value => GrossValue;

        [JsonIgnore]
        public decimal BaseValue => BaseGrossValue;

        /// <summary>
        /// Negates the amounts through the base chain, then reverts each discount and each
        /// sub-item; the conditional calls skip null lists.
        /// </summary>
        public override void Revert()
        {
            base.Revert();
            Discounts?.ForEach((f) => f.Revert());
            SubItems?.ForEach((f) => f.Revert());
        }

        /// <summary>
        /// Returns whatever the DeepClone extension yields for this instance, typed as object to
        /// satisfy ICloneable.
        /// </summary>
        public object Clone()
        {
            return this.DeepClone();
        }

        public override string ToString()
        {
            // For example, ItemId "A1", caption "Tea", quantity 2 and gross 3.5 give the base text
            // followed by " I:A1-C:Tea-Q:2-GV:3.50".
            return string.Format(
                "{0} I:{1}-C:{2}-Q:{3}-GV:{4:0.00}",
                base.ToString(),
                ItemId,
                ItemCaption,
                Quantity,
                GrossValue
            );
        }

        protected override List<DocumentValidationError> ValidateElement()
        {
            List<DocumentValidationError> result = new List<DocumentValidationError>();

            if (this.BusinessTransactionType == BusinessTransactionType.MultiPurposeVoucher ||
                this.BusinessTransactionType == BusinessTransactionType.SinglePurposeVoucher)
            {
                // Comparing the null-conditional ContainsKey with true covers a missing
                // dictionary, and short-circuiting means the indexer is read only after the key is
                // known to exist.
                if (!(AdditionalFields?.ContainsKey("VoucherId") == true) ||
                    string.IsNullOrEmpty(this.AdditionalFields["VoucherId"]))
                {
                    result.Add(new DocumentValidationError(
                        ErrorLevel.Error,
                        DocumentLevel.Payment,
                        "If business transaction type is set to SinglePurposeVoucher or MultiPurposeVoucher the additional field VoucherId must be set."
                    ));
                }
            }

            // When the position's own VAT is in use but the VAT identification or percent is zero,
            // the position is treated as untaxed: tax must be 0 and net must equal gross, e.g. net
            // 10.00, gross 10.00, tax 0.
            if (!UseSubItemVatCalculation && (VatIdentification == 0 || VatPercent == 0))
            {
                if (TaxValue != 0)
                    result.Add(new DocumentValidationError(
                          ErrorLevel.Error,
                          DocumentLevel.Position,
                          "Vat value must be 0 if no vat is applied.",
                          VALIDATION_ERROR_SOURCE
                      ));

                if (NetValue != GrossValue)
                    result.Add(new DocumentValidationError(
                        ErrorLevel.Error,
                        DocumentLevel.Position,
                        "Net value must be equal gross value if no vat is applied.",
                        VALIDATION_ERROR_SOURCE
                        ));
            }

            if (SubItems != null)
            {
                if (UseSubItemVatCalculation)
                {
                    // In this mode the VAT comes from the sub-items, so a non-zero identification
                    // on the parent only produces a warning.
                    if (VatIdentification != 0)
                    {
                        result.Add(new DocumentValidationError(
                            ErrorLevel.Warning,
                            DocumentLevel.Position,
                            "If UseSubItemVatCalculation is true the VatIdentification should be 0",
                            VALIDATION_ERROR_SOURCE
                        ));
                    }

                    // Anonymous type properties are read-only, so the loop replaces the whole
                    // object on each pass to accumulate the three sums, which all start at decimal
                    // zero.
                    var subItemTotals = new
                    {
                        Gross = 0.0M,
                        Net = 0.0M,
                        Tax = 0.0M
                    };

                    foreach (var subItem in SubItems)
                    {
                        subItemTotals = new
                        {
                            Gross = subItemTotals.Gross + subItem.GrossValue,
                            Net = subItemTotals.Net + subItem.NetValue,
                            Tax = subItemTotals.Tax + subItem.TaxValue
                        };
                    }

                    // The sums are compared exactly, with no rounding; decimal equality ignores
                    // trailing zeros, so sub-items of 5.95 and 4.05 match a position gross of
                    // 10.0. An empty sub-item list sums to zero and matches only a zero position.
                    if (!subItemTotals.Gross.Equals(GrossValue))
                    {
                        result.Add(new DocumentValidationError(
                            ErrorLevel.Error,
                            DocumentLevel.Position,
                            "If UseSubItemVatCalculation is true the sum of GrossValue from the subitems have to match the position " +
                            " GrossValue ",
                            VALIDATION_ERROR_SOURCE
                        ));
                    }

                    if (!subItemTotals.Net.Equals(NetValue))
                    {
                        result.Add(new DocumentValidationError(
                            ErrorLevel.Error,
                            DocumentLevel.Position,
                            "If UseSubItemVatCalculation is true the sum of NetValue from the subitems have to match the position " +
                            " NetValue ",
                            VALIDATION_ERROR_SOURCE
                        ));
                    }

                    if (!subItemTotals.Tax.Equals(TaxValue))
                    {
                        result.Add(new DocumentValidationError(
                            ErrorLevel.Error,
                            DocumentLevel.Position,
                            "If UseSubItemVatCalculation is true the sum of TaxValue from the subitems have to match the position " +
                            " TaxValue ",
                            VALIDATION_ERROR_SOURCE
                        ));
                    }
                }
                else
                {
                    // When the parent's VAT is in use, a sub-item may leave VatIdentification at 0
                    // or repeat the parent's value; any other value gives a warning that names the
                    // sub-item's ItemId.
                    foreach (var subItem in SubItems)
                    {
                        if (subItem.VatIdentification != 0 && subItem.VatIdentification != VatIdentification)
                        {
                            result.Add(new DocumentValidationError(
                                ErrorLevel.Warning,
                                DocumentLevel.Position,
                                "If UseSubItemVatCalculation is false the VatIdentification should be 0 or the same as the parent position " +
                                "(ItemId: " + subItem.ItemId + ")",
                                VALIDATION_ERROR_SOURCE
                            ));
                        }
                    }
                }
            }

            // These two checks keep CancellationPosition and a Cancellation-type reference
            // consistent in both directions; a reference of another type is allowed without the
            // flag.
            if (this.CancellationPosition && this.PositionReference == null)
                result.Add(new DocumentValidationError(
                    ErrorLevel.Error,
                    this.DocumentLevel,
                    "If CancellationPosition is set to true position reference must be set."
                ));

            if (this.PositionReference != null)
            {
                // The reference's own errors, including its document key and position number
                // checks, are merged into this list.
                result.AddRange(this.PositionReference.Validate());

                if (this.PositionReference.ReferenceType == ReferenceType.Cancellation && !this.CancellationPosition)
                    result.Add(new DocumentValidationError(
                        ErrorLevel.Error,
                        this.DocumentLevel,
                        "If position reference with reference type cancellation is set CancellationPosition must be set to true."
                    ));
            }

            if (Discounts != null)
            {
                foreach (Discount discount in Discounts)
                {
                    result.AddRange(discount.Validate());
                }

                // discountValue starts at the undiscounted gross and shrinks by each discount in
                // list order, so a percentage discount applies to what remains after the earlier
                // ones.
                var discountValue = BaseGrossValue;

                for (int i = 0; i < Discounts.Count; i++)
                {
                    // Each discount's DiscountOrder must equal its list index; for example, orders
                    // 0 and 2 produce an error at index 1.
                    if (Discounts[i].DiscountOrder != i)
                        result.Add(new DocumentValidationError(
                            ErrorLevel.Error,
                            DocumentLevel.Position,
                            string.Format(
                                "Discount list order ({0}) does not match discount order ({1}).",
                                i,
                                Discounts[i].DiscountOrder
                            ),
                            VALIDATION_ERROR_SOURCE
                        ));

                    switch (Discounts[i].Type)
                    {
                        // An allowance is a fixed amount, so its DiscountValue must equal
                        // TypeValue exactly.
                        case DiscountType.Allowance:
                            if (Discounts[i].DiscountValue != Discounts[i].TypeValue)
                                result.Add(new DocumentValidationError(
                                    ErrorLevel.Error,
                                    DocumentLevel.Position,
                                    "Discount value does not equal calculated value by type.",
                                    VALIDATION_ERROR_SOURCE
                                ));
                            break;
                        // A percentage discount is compared at four decimals with the remaining
                        // value times TypeValue / 100. With base 100, a 10% discount followed by a
                        // 5% discount expects 10 and then 4.5, because 90 remains after the first
                        // step.
                        case DiscountType.Discount:
                            //value round up unprecise
                            if (Math.Round(Discounts[i].DiscountValue, 4) != Math.Round(discountValue * Discounts[i].TypeValue / 100, 4))
                                result.Add(new DocumentValidationError(
                                    ErrorLevel.Error,
                                    DocumentLevel.Position,
                                    "Discount value does not equal calculated value by type.",
                                    VALIDATION_ERROR_SOURCE
                                ));
                            break;
                        default:
                            // Any other discount type aborts validation with an exception instead
                            // of adding an error.
                            throw new NotImplementedException("Given discount type is not implemented.");
                    }

                    discountValue -= Discounts[i].DiscountValue;
                }
            }

            if (SubItems != null)
            {
                foreach (var subItem in SubItems)
                {
                    // Sub-items are validated last; DocumentPositionSubItem.ValidateElement adds
                    // no errors of its own.
                    result.AddRange(subItem.Validate());
                }
            }

            return result;
        }
    }

    /// <summary>
    /// The part shared by item and sub-item positions: quantity, item identity and the base amounts
    /// before discounts, which Revert and ValidateScale handle on top of the VAT position base.
    /// </summary>
    [Serializable]
    public abstract class DocumentPositionItemBase : DocumentPositionVatPosition, IBusinessTransactionTypePosition, IVatPosition
    {
        [System.ComponentModel.DataAnnotations.Required]
        public BusinessTransactionType BusinessTransactionType { get; set; } = BusinessTransactionType.Revenue;

        [System.ComponentModel.DataAnnotations.Required]
        public decimal Quantity { get; set; }

        [Implementation.Romania.RomaniaFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public QuantityUnit QuantityUnit { get; set; }

        [System.ComponentModel.DataAnnotations.Required]
        public string ItemId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual string ItemCaption { get; set; }

        public decimal BaseNetValue { get; set; }
        public decimal BaseGrossValue { get; set; }
        public decimal BaseTaxValue { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string GTIN { get; set; }

        /// <summary>
        /// After the base revert, the quantity and the three base amounts are negated; for example,
        /// quantity 2 with base gross 19.98 becomes -2 and -19.98.
        /// </summary>
        public override void Revert()
        {
            base.Revert();

            this.Quantity *= -1;

            BaseGrossValue *= -1;
            BaseNetValue *= -1;
            BaseTaxValue *= -1;
        }

        /// <summary>
        /// True only when the base check passes and all three base amounts pass the Scale extension
        /// for the given scale; evaluation stops at the first failure.
        /// </summary>
        public override bool ValidateScale(uint scale)
        {
            return base.ValidateScale(scale)
                && this.BaseGrossValue.Scale(scale)
                && this.BaseNetValue.Scale(scale)
                && this.BaseTaxValue.Scale(scale);
        }
    }

    /// <summary>
    /// Points to one position of another document, combining the document key checks of
    /// DocumentReference with a position number.
    /// </summary>
    [Serializable]
    public class DocumentPositionReference : DocumentReference
    {
        /// <summary>
        /// Defaults to -1 so that a reference whose position number was never set fails the
        /// non-negative check below; 0 is accepted.
        /// </summary>
        public int PositionNumber { get; set; } = -1;

        /// <summary>
        /// Replaces the header level of DocumentReference, so every error built with
        /// this.DocumentLevel, including those from the base key checks, is reported at position
        /// level.
        /// </summary>
        protected override DocumentLevel DocumentLevel
        {
            get { return DocumentLevel.Position; }
        }

        protected override List<DocumentValidationError> ValidateElement()
        {
            var result = new List<DocumentValidationError>();

            result.AddRange(base.ValidateElement());

            if (PositionNumber < 0)
                result.Add(new DocumentValidationError
                        (
                            ErrorLevel.Error,
                            this.DocumentLevel,
                            "Positionnumber of position reference must be greater or equal than 0."
                        )
                    );

            return result;
        }
    }

    /// <summary>
    /// A sub-item adds no fields or checks of its own; the parent item's ValidateElement sums its
    /// amounts or checks its VAT identification.
    /// </summary>
    public class DocumentPositionSubItem : DocumentPositionItemBase
    {
        public override DocumentPositionType Type
        {
            get
            {
                return DocumentPositionType.SubItem;
            }
        }

        protected override List<DocumentValidationError> ValidateElement()
        {
            return new List<DocumentValidationError>();
        }
    }

    /// <summary>
    /// A sub-total line: BaseValue is the amount before Discounts and Value the amount after them.
    /// </summary>
    public class DocumentPositionSubTotal : DocumentPositionBase, IDiscountablePosition
    {
        public override DocumentPositionType Type
        {
            get
            {
                return DocumentPositionType.SubTotal;
            }
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<Discount> Discounts { get; set; } = new List<Discount>();

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public decimal BaseValue { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public decimal Value { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Caption { get; set; }

        /// <summary>
        /// Negates the values and reverts each discount; a null discount list is skipped.
        /// </summary>
        public override void Revert()
        {
            BaseValue *= -1;
            Value *= -1;
            Discounts?.ForEach((f) => f.Revert());
        }

        /// <summary>
        /// The caption appears in parentheses only when it is non-empty; for example, caption
        /// "Food" and value 12.5 append " SubTotal (Food):12.50".
        /// </summary>
        public override string ToString()
        {
            string result = string.IsNullOrEmpty(Caption) ? "" : " (" + Caption + ")";

            return base.ToString() + " SubTotal" + result + ":" + Value.ToString("0.00");
        }

        /// <summary>
        /// Only the two amounts are checked; discount amounts are not part of this scale check.
        /// </summary>
        public override bool ValidateScale(uint scale)
        {
            return Value.Scale(scale) && BaseValue.Scale(scale);
        }

        protected override DocumentLevel DocumentLevel
        {
            get { return DocumentLevel.Position; }
        }

        protected override List<DocumentValidationError> ValidateElement()
        {
            var result = new List<DocumentValidationError>();

            // A sub-total whose value differs from its base value needs at least one discount to
            // explain the difference; a null list and an empty list both count as missing.
            if (Value != BaseValue && (Discounts == null || Discounts.Count == 0))
                result.Add(new DocumentValidationError(
                        ErrorLevel.Error,
                        DocumentLevel.Position,
                        "When having Value not equal to BaseValue you have to set up discount collection with discount values (at least one).",
                        VALIDATION_ERROR_SOURCE
                        ));

            if (Discounts != null && Discounts.Count > 0)
            {
                foreach (Discount discount in Discounts)
                {
                    result.AddRange(discount.Validate());
                }
            }

            return result;
        }
    }

    /// <summary>
    /// A total line: it inherits the sub-total amounts, discounts and validation and adds an
    /// optional rounding amount.
    /// </summary>
    public class DocumentPositionTotal : DocumentPositionSubTotal
    {
        public override DocumentPositionType Type
        {
            get
            {
                return DocumentPositionType.Total;
            }
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Rounding { get; set; }

        /// <summary>
        /// Extends the sub-total text, so a value of 12.5 ends with " SubTotal:12.50 Total:12.50".
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " Total:" + Value.ToString("0.00");
        }

        public override void Revert()
        {
            base.Revert();

            // Rounding is negated only when present, so a missing rounding stays null.
            if (Rounding != null)
                Rounding = Rounding.Value * -1;
        }
    }

    /// <summary>
    /// A line of free text that may carry a barcode; it has no amounts.
    /// </summary>
    public class DocumentPositionText : DocumentPositionBase
    {
        public override DocumentPositionType Type
        {
            get
            {
                return DocumentPositionType.Text;
            }
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Text { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public BarcodeType? BarcodeType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Barcode { get; set; }

        public override string ToString()
        {
            string barcodeInformation = string.Empty;
            // Barcode details are appended as " type:value" only when both the type and the
            // barcode are set.
            if (this.BarcodeType.HasValue && !String.IsNullOrEmpty(Barcode))
                barcodeInformation = string.Format(" {0}:{1}", BarcodeType.Value, Barcode);

            return base.ToString() + " " + Text + barcodeInformation;
        }

        public override void Revert()
        {
            //nothing to do here
        }

        /// <summary>
        /// A text line has no amounts, so any scale passes.
        /// </summary>
        public override bool ValidateScale(uint scale)
        {
            return true;
        }

        protected override List<DocumentValidationError> ValidateElement()
        {
            var result = new List<DocumentValidationError>();
            // A message is added only when the text, the barcode type and the barcode are all
            // missing, and only at information level; any one of them is enough to avoid it.
            if (String.IsNullOrEmpty(Text) && !this.BarcodeType.HasValue && String.IsNullOrEmpty(this.Barcode))
                result.Add(new DocumentValidationError(
                       ErrorLevel.Information,
                       DocumentLevel.Position,
                       "Text of text position empty.",
                       VALIDATION_ERROR_SOURCE
               ));

            return result;
        }
    }
}
