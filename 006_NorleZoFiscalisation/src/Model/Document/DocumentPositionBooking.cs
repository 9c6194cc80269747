using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Common.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// Document position describing a booking line not related to an item.
    /// This position is used e.g. to book payments
    /// </summary>
    public class DocumentPositionBooking : DocumentPositionVatPosition, IBusinessTransactionTypePosition, IVatPosition
    {
        #region Overrides

        /// <see cref="DocumentPositionBase.Type"/>"/>
        public override DocumentPositionType Type => DocumentPositionType.Booking;

        /// <see cref="DocumentValidationBase.ValidateElement"/>
        protected override List<DocumentValidationError> ValidateElement()
        {
            var allErrors = new List<DocumentValidationError>();

            // Voucher bookings need a non-empty VoucherId, which is matched without regard to case
            // when the default comparer is kept.
            if (BusinessTransactionType == Model.BusinessTransactionType.MultiPurposeVoucher ||
                BusinessTransactionType == Model.BusinessTransactionType.SinglePurposeVoucher)
            {
                if (AdditionalFields == null || !AdditionalFields.ContainsKey("VoucherId") ||
                    string.IsNullOrEmpty(AdditionalFields["VoucherId"]))
                    allErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel,
                        "If business transaction type is set to SinglePurposeVoucher or MultiPurposeVoucher the additional field VoucherId must be set."));
            }

            //Validate vat data
            if (VatIdentification == 0 || VatPercent == 0)
            {
                // A zero VAT id or a zero percent both count as "no VAT". In that case the net
                // value must equal the gross value and the tax must be exactly zero.
                if (TaxValue != 0)
                    allErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel, "Vat value must be 0 if no vat is applied.", VALIDATION_ERROR_SOURCE));
                if (NetValue != GrossValue)
                    allErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel, "Net value must be equal gross value if no vat is applied.", VALIDATION_ERROR_SOURCE));
            }

            return allErrors;
        }

        #endregion Overrides

        /// <summary>
        /// The caption provides a name for the kind of business transaction.
        /// The caption must be unique and immutable
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Required]
        public string Caption { get; set; }

        /// <summary>
        /// A unique id for the business transaction type
        /// This id refers to a format or calculation settings in the fiscal module
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Identifier { get; set; }

        /// <summary>
        /// Describes the kind of transaction described by this position.
        /// </summary>
        [Required]
        public BusinessTransactionType BusinessTransactionType { get; set; }

        public PayOutType? PayOutType { get; set; }

        /// <summary>
        /// See <see cref="Object.ToString"/>
        /// </summary>
        public override string ToString()
        {
            // The gross value is rounded to two decimals for display. VatPercent prints with its
            // full decimal digits, for example 19.00%.
            return $"{BusinessTransactionType.ToString()} - {Caption} - {GrossValue.ToString("0.00")} ({VatPercent.ToString()}%)";
        }

        /// <summary>
        /// Returns the voucher id if possible. From additional fields
        /// </summary>
        /// <returns></returns>
        public string GetVoucherId()
        {
            if (AdditionalFields == null)
                return null;

            if (!AdditionalFields.ContainsKey("VoucherId"))
                return null;

            return AdditionalFields["VoucherId"];
        }
    }
}
