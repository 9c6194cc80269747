using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Implementation.Romania;
using System.Collections.Generic;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// Positions go through DocumentJsonConverter, which is what lets an abstract position type be
    /// read back from JSON.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(DocumentJsonConverter))]
    public abstract class DocumentPositionBase : DocumentValidationBase
    {
        public abstract DocumentPositionType Type { get; }
        public int PositionNumber { get; set; }
        /// <summary>
        /// This optional array can hold up to 10 unique identifiers related to this item.
        /// Example: In case of identifiers the “ItemId” is the main identifier. An additional identifier is used when working
        /// with an ERP system that uses a different kind of ItemIds for the same item. (i.e. the barcode)
        /// </summary>
        public List<string> ExternalIdentifier { get; set; } = new List<string>();
        /// <summary>
        /// At a cancellation position the positionnumber of the reference position has to be set.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DocumentPositionReference PositionReference { get; set; }
        /// <summary>
        /// False is dropped from the JSON, so only cancellation positions write this flag.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool CancellationPosition { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CreateDate { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public User User { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public User SalesPerson { get; set; }
        /// <summary>
        /// Holds additional, non standardized data, which may be used in user exit interfaces
        /// This is a key value collection and all operations on it MUST be case insensitive
        /// </summary>
        public Dictionary<string, string> AdditionalFields { get; set; } =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// DSFinV-K interne Felder
        /// Dokumentationsreferenz zum Geschäftsvorfall in DSFinV-K ab Version 2.0
        /// </summary>
        [JsonProperty(PropertyName="FiscalAdditionalFields", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, object> FiscalAdditionalFieldsInternal { get; set; }
        /// <summary>
        /// DSFinV-K interne Felder
        /// Dokumentationsreferenz zum Geschäftsvorfall in DSFinV-K ab Version 2.0
        /// </summary>
        [JsonIgnore]
        public ReadOnlyDictionary<string, object> FiscalAdditionalFields => new ReadOnlyDictionary<string, object>(FiscalAdditionalFieldsInternal ?? new Dictionary<string, object>());
        /// <summary>
        /// Reverts the whole position to the given document level
        /// </summary>
        public abstract void Revert();
        /// <summary>
        /// validates the amount according to scale, if given
        /// </summary>
        /// <param name="scale"></param>
        /// <returns></returns>
        public abstract bool ValidateScale(uint scale);

        /// <summary>
        /// Errors from positions are reported at position level unless a check chooses another
        /// level.
        /// </summary>
        protected override DocumentLevel DocumentLevel => DocumentLevel.Position;
        public override string ToString()
        {
            // Prefix such as "Item(3):" that the subclasses build their own ToString output on.
            return $"{Type}({PositionNumber}):";
        }
    }

    /// <summary>
    /// Shared VAT amounts for items, sub-items and bookings. VatPercent and VatIdentification keep
    /// their sign on Revert, only the amounts flip.
    /// </summary>
    [Serializable]
    public abstract class DocumentPositionVatPosition : DocumentPositionBase, IVatPosition
    {
        /// <summary>
        /// Identifier for tax rate as delivered from master system. 
        /// It is suggested the ‘VatIdentification’ represents the tax rate in the format X where X > 0 means index in the receiving system’s tax rate array 
        /// So ‘VatIdentification’ = 1 would mean that a tax percent value of 19 would be submitted -> ‘VatPercent’ = ‘19’
        /// </summary>
        public virtual int VatIdentification { get; set; }
        /// <summary>
        /// Percentage value of the VAT rate of this item. 
        /// In case of a tax exempt item, use 0. Any item containing VAT MUST have a corresponding ‘VatIdentification’ 
        /// 
        /// -> There might be a case where one VAT ID changes percentage, therefore it should be set correctly for each position. Values have to be within the scale of percentage values, which are supported by the system. 
        /// -> If not, only Vat identification must be set and Vat Percent will be determined automatically.
        /// </summary>
        public virtual decimal VatPercent { get; set; }
        /// <summary>
        /// third decimal for VatPercent (e.g. 5.551)
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual decimal? VatPercent2 { get; set; }
        /// <summary>
        /// Additional tax is calculated after vat is calculated. Additional tax must not affect vat.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual AdditionalTax AdditionalTax { get; set; }
        /// <summary>
        /// The net value of the item.
        /// </summary>
        [Required]
        public virtual decimal NetValue { get; set; }
        /// <summary>
        /// The gross value of the item.
        /// </summary>
        [Required]
        public virtual decimal GrossValue { get; set; }
        /// <summary>
        /// The total tax amount that is applied to this item. 
        /// Attention: This does not need to be consistent with the tax percentage as sometimes there are exceptions for very specific cases.
        /// </summary>
        public virtual decimal TaxValue { get; set; }
        /// <summary>
        /// third decimal for TaxValue (e.g. 545.456)
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual decimal? TaxValue2 { get; set; }
        /// <summary>
        /// Additional accounting identifier i.e. GL-Account
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual string AccountingIdentifier { get; set; }
        /// <summary>
        /// In Poland an ItemTaxType is needed to calculate the base for AdditionalTax
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ItemTaxType? ItemTaxType { get; set; }

        /// <summary>
        /// Only Net, Gross and Tax change sign; TaxValue2 and AdditionalTax keep their sign.
        /// </summary>
        public override void Revert()
        {
            NetValue *= -1;
            GrossValue *= -1;
            TaxValue *= -1;
        }

        /// <summary>
        /// All three amounts must fit the scale; TaxValue2 is not checked because it carries the
        /// extra decimal.
        /// </summary>
        public override bool ValidateScale(uint scale)
        {
            return GrossValue.Scale(scale) && NetValue.Scale(scale) && TaxValue.Scale(scale);
        }
    }


    /// <summary>
    /// Is used to describe a fiscal relevant business transaction (i.e. ServiceCharge, Deposit, Transfer but also stock, accounting, or equity 
    /// positions).
    /// </summary>
    public class DocumentPositionBooking : DocumentPositionVatPosition, IBusinessTransactionTypePosition
    {
        /// <summary>
        /// Fixed type that tells the JSON converter and the consumers which kind of position this
        /// is.
        /// </summary>
        public override DocumentPositionType Type => DocumentPositionType.Booking;
        [Required]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Caption { get; set; }
        /// <summary>
        /// Any Identifier that can be used to connect bookings i.e in case of servicecharge to a item
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Identifier { get; set; }
        [Required]
        public BusinessTransactionType BusinessTransactionType { get; set; }
        public PayOutType? PayOutType { get; set; }

        /// <summary>
        /// Gross is shown with two decimals, for example "Revenue - Tip - 2.50 (19%)".
        /// </summary>
        public override string ToString()
        {
            return this.BusinessTransactionType.ToString() + " - " + Caption + " - " + this.GrossValue.ToString("0.00") + " (" + this.VatPercent.ToString() + "%)";
        }

        public string GetVoucherId()
        {
            if (AdditionalFields == null)
            {
                return null;
            }

            if (!AdditionalFields.ContainsKey("VoucherId"))
            {
                return null;
            }

            return AdditionalFields["VoucherId"];
        }

        /// <summary>
        /// Voucher bookings must name their voucher. A booking counts as VAT-free when either the
        /// VAT id or the percent is 0, and then it needs tax 0 and net equal to gross.
        /// </summary>
        protected override List<DocumentValidationError> ValidateElement()
        {
            var errors = new List<DocumentValidationError>();

            if (this.BusinessTransactionType == BusinessTransactionType.MultiPurposeVoucher ||
                this.BusinessTransactionType == BusinessTransactionType.SinglePurposeVoucher)
            {
                if (AdditionalFields == null || !AdditionalFields.ContainsKey("VoucherId") || string.IsNullOrEmpty(AdditionalFields["VoucherId"]))
                {
                    // This error is reported at payment level with an empty source, even though it
                    // is raised by a position.
                    errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Payment, "If business transaction type is set to SinglePurposeVoucher or MultiPurposeVoucher the additional field VoucherId must be set.", ""));
                }
            }

            // Either zero counts as no VAT, so VatIdentification 1 with VatPercent 0 must still
            // have TaxValue 0 and equal net and gross.
            if (VatIdentification == 0 || VatPercent == 0)
            {
                if (TaxValue != 0)
                {
                    errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "Vat value must be 0 if no vat is applied.", VALIDATION_ERROR_SOURCE));
                }

                if (NetValue != GrossValue)
                {
                    errors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "Net value must be equal gross value if no vat is applied.", VALIDATION_ERROR_SOURCE));
                }
            }

            return errors;
        }
    }
}
