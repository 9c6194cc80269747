/*
 * Models a booking position, which carries a business transaction type and caption instead of item
 * data and inherits VAT, net and gross values. Validation requires a non-empty VoucherId
 * additional field for single- and multi-purpose voucher bookings. For untaxed bookings it
 * requires zero tax and net equal to gross, and every failed rule adds its own error.
 */
using NorleZo.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using NorleZo.Fiscalisation.Common.Utilities;

using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Germany;

namespace NorleZo.Fiscalisation.Model.Document
{
    public class DocumentPositionBooking : DocumentPositionVatPosition, IBusinessTransactionTypePosition
    {
        /// <summary>
        /// Document extension filters rely on this value to cast positions to
        /// DocumentPositionBooking.
        /// </summary>
        public override DocumentPositionType Type => DocumentPositionType.Booking;

        [Required]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Caption { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Identifier { get; set; }

        [Required]
        public BusinessTransactionType BusinessTransactionType { get; set; }

        public PayOutType? PayOutType { get; set; }

        public override string ToString()
        {
            // VatPercent is printed with its own decimal scale, so 19.00m shows as "(19.00%)"
            // while GrossValue is fixed to two decimals.
            return this.BusinessTransactionType.ToString() + " - " +
                Caption + " - " + base.GrossValue.ToString("0.00") + " (" + base.VatPercent.ToString() + "%)";
        }

        /// <summary>
        /// Returns null when the dictionary is null or the VoucherId key is absent.
        /// </summary>
        public string GetVoucherId()
        {
            if (AdditionalFields == null) return null;
            if (!AdditionalFields.ContainsKey("VoucherId")) return null;
            return AdditionalFields["VoucherId"];
        }

        protected override List<DocumentValidationError> ValidateElement()
        {
            List<DocumentValidationError> errorMessages = new List<DocumentValidationError>();

            if (BusinessTransactionType == BusinessTransactionType.MultiPurposeVoucher || BusinessTransactionType == BusinessTransactionType.SinglePurposeVoucher)
            {
                // Missing dictionary, missing key and empty value each fail the check the same
                // way.
                if (AdditionalFields == null || !AdditionalFields.ContainsKey("VoucherId") || string.IsNullOrEmpty(AdditionalFields["VoucherId"]))
                    errorMessages.Add(this.ValidationError(
                    errorLevel: NorleZo.Common.Validation.ErrorLevel.Error, docLevel: NorleZo.Fiscalisation.Model.Document.DocumentLevel.Payment,
                    eMessage: $"If business transaction type is set to {nameof(BusinessTransactionType.SinglePurposeVoucher)} or {nameof(BusinessTransactionType.MultiPurposeVoucher)} the additional field VoucherId must be set.", ""));

            }


            // Either a zero VatIdentification or a zero VatPercent marks the booking as untaxed.
            // Example: net 5, gross 5, tax 0 passes; net 5, gross 5.95 fails the net-equals-gross
            // rule.
            if (VatIdentification == 0 || VatPercent == 0) // we don't have vatIdentification - no taxation
            {
                if (TaxValue != 0)
                    errorMessages.Add(this.ValidationError(
                        errorLevel: NorleZo.Common.Validation.ErrorLevel.Error, docLevel: DocumentLevel.Position,
                        eMessage: "Vat value must be 0 if no vat is applied.", ErrorPropertySource: VALIDATION_ERROR_SOURCE));

                if (NetValue != GrossValue)
                    errorMessages.Add(this.ValidationError(
                        errorLevel: NorleZo.Common.Validation.ErrorLevel.Error, docLevel: DocumentLevel.Position,
                        eMessage: "Net value must be equal gross value if no vat is applied.", ErrorPropertySource: VALIDATION_ERROR_SOURCE));
            }


            // An empty list means the booking passed all of these rules.
            return errorMessages;
        }
    }
}
