using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Common;
using NorleZo.Common.Validation;
using System.Diagnostics.CodeAnalysis;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// A single payment on a document. Amount and ForeignAmount change sign together on Revert and
    /// are checked together by ValidateScale.
    /// </summary>
    public class DocumentPayment : DocumentValidationBase
    {
        [Required]
        public decimal Amount { get; set; }
        [GermanFiscalisationRequired]
        public string CurrencyIsoCode { get; set; }
        [Required]
        public PaymentType? PaymentType { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Caption { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string UniqueReadablePaymentIdentifier { get; set; }
        /// <summary>
        /// Zero is the default and is dropped from the JSON, so a foreign amount of 0 cannot be
        /// told apart from no foreign amount.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore)]
        public decimal ForeignAmount { get; set; }
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore)]
        public decimal ForeignAmountExchangeRate { get; set; }
        /// <summary>
        /// This optional array can hold up to 10 unique identifiers related to this item.
        /// Example: In case of identifiers the “ItemId” is the main identifier. An additional identifier is used when working
        /// with an ERP system that uses a different kind of ItemIds for the same item. (i.e. the barcode)
        /// </summary>
        public List<string> ExternalIdentifier { get; set; } = new List<string>();
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public DateTime? CreateDate { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? VatIdentification { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public decimal? VatPercent { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public decimal? VatPercent2 { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public decimal? TaxValue { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public decimal? TaxValue2 { get; set; }
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public User User { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public User SalesPerson { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string PaymentTerminalReferenceId { get; set; }
        /// <summary>
        /// Holds additional, non standardized data, which may be used in user exit interfaces
        /// This is a key value collection and all operations on it MUST be case insensitive
        /// </summary>
        public Dictionary<string, string> AdditionalFields { get; set; } =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Reverts the amount to the given document level
        /// </summary>
        public void Revert()
        {
            // Both amounts must flip together, or a reverted payment pairs a negative Amount with
            // a positive ForeignAmount. Calling Revert twice restores the original signs.
            Amount *= -1;
            ForeignAmount *= -1;
        }

        /// <summary>
        /// Returns null when AdditionalFields is null or has no VoucherId key. The lookup ignores
        /// case only when the dictionary keeps its default OrdinalIgnoreCase comparer.
        /// </summary>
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
        /// validates the amount according to scale, if given
        /// </summary>
        /// <param name="scale"></param>
        /// <returns></returns>
        public bool ValidateScale(uint scale) => Amount.Scale(scale) && ForeignAmount.Scale(scale);
        /// <summary>
        /// Amount is always shown with two decimals here, for example 12.5 becomes "12.50",
        /// whatever scale the value really has.
        /// </summary>
        public override string ToString() => $"{Caption}:{PaymentType} {Amount:0.00}";

        protected override DocumentLevel DocumentLevel => DocumentLevel.Payment;

        /// <summary>
        /// Payments add no element-specific rules; only the checks in the base class apply.
        /// </summary>
        protected override List<DocumentValidationError> ValidateElement()
        {
            var errors = new List<DocumentValidationError>();



            return errors;
        }
        /// <summary>
        /// Null by default and left out of the JSON, so cash and other non-card payments carry no
        /// card block.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public DocumentPaymentCardData CardData { get; set; } = null;
    }

    /// <summary>
    /// Card terminal data for a payment. The copy counts and receipt line lists are taken as
    /// delivered.
    /// </summary>
    public class DocumentPaymentCardData
    {
        public uint ReceiptCopyCount { get; set; }
        public string CardNumberMasked { get; set; }
        public string IdentificationToken { get; set; }
        public uint MerchantCopyCount { get; set; }
        public string CardType { get; set; }
        public string AuthorizationCode { get; set; }
        public string TerminalId { get; set; }
        public string MerchantId { get; set; }
        public string TransactionId { get; set; }
        public string ProviderSignature { get; set; }
        public string ProviderTransactionId { get; set; }
        public string ProviderSignatureMessage { get; set; }
        public DateTimeOffset? TransactionDate { get; set; }
        public string TransactionNumber { get; set; }
        public List<string> Receipt { get; set; } = new List<string>();
        public List<string> MerchantReceipt { get; set; } = new List<string>();
    }
}
