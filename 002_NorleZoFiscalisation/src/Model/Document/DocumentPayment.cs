/*
 * Represents one payment on a document: amount, currency, payment type, optional foreign-currency
 * and tax details, plus free-form additional fields. Revert flips the sign of both amounts, and
 * GetVoucherId reads the voucher id from AdditionalFields. Validation reports at payment level and
 * adds no checks of its own.
 */
using NorleZo.Common;
using NorleZo.Common.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using NorleZo.Fiscalisation.Common.Utilities;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Germany;

namespace NorleZo.Fiscalisation.Model.Document
{
    public class DocumentPayment : DocumentValidationBase
    {
        [Required]
        public decimal Amount { get; set; }

        [GermanFiscalisationRequired]
        public string CurrencyIsoCode { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Caption { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string UniqueReadablePaymentIdentifier { get; set; }

        /// <summary>
        /// Left out of JSON when zero, which is also its value whenever no foreign currency is
        /// involved.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal ForeignAmount { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal ForeignAmountExchangeRate { get; set; }

        /// <summary>
        /// Nullable so that a payment with no payment type set can be caught by Required.
        /// </summary>
        [Required]
        public PaymentType? PaymentType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CreateDate { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? VatIdentification { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? VatPercent { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? TaxValue { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public User User { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public User SalesPerson { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string PaymentTerminalReferenceId { get; set; }

        /// <summary>
        /// Keys are compared case-insensitively, so GetVoucherId also finds "voucherid". Assigning
        /// a new dictionary through the setter replaces that comparer.
        /// </summary>
        public Dictionary<string, string> AdditionalFields { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public List<string> ExternalIdentifier { get; set; } = new List<string>();

        public void Revert()
        {
            // Only Amount and ForeignAmount are negated, so 12.50 becomes -12.50; TaxValue and the
            // exchange rate keep their sign.
            Amount *= -1;
            ForeignAmount *= -1;
        }
        public string GetVoucherId()
        {
            // Returns null both when the dictionary is null and when it has no VoucherId entry.
            if (AdditionalFields == null) return null;
            if (!AdditionalFields.ContainsKey("VoucherId")) return null;
            return AdditionalFields["VoucherId"];
        }


        /// <summary>
        /// Both amounts must pass the Scale check for the payment to pass.
        /// </summary>
        public bool ValidateScale(uint scale) => Amount.Scale(scale) && ForeignAmount.Scale(scale);

        /// <summary>
        /// Amount is formatted with exactly two decimals, so 12.5 prints as 12.50, using the
        /// current culture's decimal separator.
        /// </summary>
        public override string ToString() => $"{Caption}:{PaymentType} {Amount:0.00}";

        protected override DocumentLevel DocumentLevel
        {
            get
            {
                return DocumentLevel.Payment;
            }
        }

        /// <summary>
        /// Returns an empty list, so any errors come only from what the base class checks.
        /// </summary>
        protected override List<DocumentValidationError> ValidateElement()
        {
            return new List<DocumentValidationError>();
        }

    }
}
