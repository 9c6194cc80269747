using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Fiscalisation.Implementation.Germany;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// Payment descriptor
    /// </summary>
    public class DocumentPayment : DocumentValidationBase
    {
        /// <summary>
        /// Payment amount.
        /// </summary>
        [Required]
        public decimal Amount { get; set; }

        /// <summary>
        /// Currency of the payment.
        /// </summary>
        [GermanFiscalisationRequired]
        public string CurrencyIsoCode { get; set; }

        /// <summary>
        /// Readable text which identifies the payment.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Caption { get; set; }

        /// <summary>
        /// Unique identifier for the payment, normally the database primary key.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string UniqueReadablePaymentIdentifier { get; set; }

        /// <summary>
        /// The amount which was tendered in the foreign currency (CurrencyIsoCode).
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public decimal ForeignAmount { get; set; }

        /// <summary>
        /// The exchange rate applied when tendering the foreign currency.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public decimal ForeignAmountExchangeRate { get; set; }

        /// <summary>
        /// Classification of payment.
        /// </summary>
        [Required]
        public PaymentType? PaymentType { get; set; }

        /// <summary>
        /// Special field mapping for system wide vouchers.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// Special field mapping for system wide vouchers.
        /// Acts an an wrapper to Romanian <see cref="RomaniaVatIdentification"/>
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? VatIdentification { get; set; }

        /// <summary>
        /// Special field mapping for system wide vouchers.
        /// Acts an an wrapper to Romanian <see cref="RomaniaVatPercent"/>
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? VatPercent { get; set; }

        /// <summary>
        /// Special field mapping for system wide vouchers.
        /// Acts an an wrapper to Romanian <see cref="RomaniaVatPercent"/>
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? VatPercent2 { get; set; }

        /// <summary>
        /// Special field mapping for system wide vouchers.
        /// Acts an an wrapper to Romanian <see cref="RomaniaTaxValue"/>
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? TaxValue { get; set; }

        /// <summary>
        /// Special field mapping for system wide vouchers.
        /// Acts an an wrapper to Romanian <see cref="RomaniaTaxValue"/>
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? TaxValue2 { get; set; }

        /// <summary>
        /// Specifies the user opening the cash drawer.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public User User { get; set; }

        /// <summary>
        /// Provides the user handling a transaction
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public User SalesPerson { get; set; }

        /// <summary>
        /// Optional reference id of the pos terminal which was used to tender this payment
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string PaymentTerminalReferenceId { get; set; }

        /// <summary>
        /// Optional payment card data
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DocumentPaymentCardData? CardData { get; set; }

        /// <summary>
        /// Simple converts all values to negative
        /// </summary>
        public void Revert()
        {
            // Negates in place, so calling it twice restores the original sign. For example, an
            // Amount of 12.50 becomes -12.50 and then 12.50 again. ForeignAmountExchangeRate keeps
            // its sign because a rate stays positive for a cancelled payment too.
            Amount *= -1;
            ForeignAmount *= -1;
        }

        /// <summary>
        /// Returns the voucher id if possible. From additional fields
        /// </summary>
        /// <returns></returns>
        public string GetVoucherId()
        {
            // AdditionalFields is a settable property and may be replaced with null after
            // deserialization, so null is treated the same as a missing key.
            if (AdditionalFields == null)
                return null;

            // The dictionary is created with OrdinalIgnoreCase, so "voucherid" also matches. A
            // dictionary assigned from outside may not keep that comparer.
            if (!AdditionalFields.ContainsKey("VoucherId"))
                return null;

            // This may return null or an empty string if that was stored. Callers needing a usable
            // id must check for empty themselves.
            return AdditionalFields["VoucherId"];
        }

        /// <summary>
        /// Validates if all money values de-facto contains the given precision
        /// </summary>
        public bool ValidateScale(uint scale)
        {
            // A value passes only if rounding to the given number of decimals leaves it unchanged.
            // For example, with scale 2, 10.125 fails and 10.120 passes, because decimal equality
            // ignores trailing zeros. A scale above 28 throws, because Math.Round accepts at most
            // 28 decimals.
            return Math.Round(Amount, (int)scale) == Amount && Math.Round(ForeignAmount, (int)scale) == ForeignAmount;
        }

        /// <summary>
        /// See <see cref="Object.ToString"/>
        /// </summary>
        public override string ToString()
        {
            // The format 0.00 rounds for display only, so 10.125 shows as 10.13 even though
            // ValidateScale(2) would reject it.
            return $"{Caption}:{PaymentType} {Amount:0.00}";
        }

        #region Overrides

        /// <see cref="IDocumentValidatable.DocumentLevel"/>
        protected override DocumentLevel DocumentLevel => DocumentLevel.Payment;

        /// <see cref="DocumentValidationBase.ValidateElement"/>
        protected override List<DocumentValidationError> ValidateElement()
        {
            // A payment adds no element-level rules of its own, so the result is always an empty
            // list.
            var allErrors = new List<DocumentValidationError>();

            return allErrors;
        }

        #endregion Overrides

        /// <summary>
        /// Additional fields
        /// </summary>
        public Dictionary<string, string> AdditionalFields { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// External identifier list
        /// </summary>
        public List<string> ExternalIdentifier { get; set; } = new List<string>();
    }
}
