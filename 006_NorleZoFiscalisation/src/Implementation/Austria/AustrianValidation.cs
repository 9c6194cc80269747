/*
 * Holds the Austrian VAT table and payment-type lists that AustrianFiscalProperties reads. It also
 * checks each VAT-bearing position of a document against that table for the document's book date.
 * ValidateDocument loops over the positions and hands one shared error list to
 * ValidateDocumentPosition, which appends to it through _GetPositionError instead of throwing, so
 * one call reports every bad position together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
namespace NorleZo.Fiscalisation.Implementation.Austria
{
    public static class AustrianValidation
    {
        public const string VALIDATION_ERROR_SOURCE = "TrustedFiscalModuleAustria";
        
        /// <summary>
        /// Identifications 2 and 5 each have two rows: a 5% rate limited by ValidFrom and ValidTo,
        /// and a rate with no bounds set. Identification 6 has only a start bound. Rows without
        /// bounds depend on the Vat defaults in the date filter below.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions =
            new ReadOnlyCollection<Vat>(new List<Vat>
            {
                new Vat { VatIdentification = 1, VatPercent = 20M, Caption = "Regelsteuersatz 20%" },
                new Vat { VatIdentification = 2, VatPercent = 5m, Caption = "Ermäßigter Steuersatz 5%", ValidTo = new DateTimeOffset(2022, 1, 1, 0, 0, 0, TimeSpan.Zero), ValidFrom = new DateTimeOffset(2020,7,1,0,0,0,TimeSpan.Zero)},
                new Vat { VatIdentification = 2, VatPercent = 10M, Caption = "Ermäßigter Steuersatz 10%" },
                new Vat { VatIdentification = 3, VatPercent = 13M, Caption = "Ermäßigter Steuersatz 13%" },
                new Vat { VatIdentification = 4, VatPercent = 0M, Caption = "Nicht Steuerbar/Keine Steuer oder anderer Steuersatz 0%", SkipVatPercentageValidation = true},
                new Vat { VatIdentification = 5, VatPercent = 5m, Caption = "Besonderer Steuersatz 5%", ValidTo = new DateTimeOffset(2022, 1, 1, 0, 0, 0, TimeSpan.Zero), ValidFrom = new DateTimeOffset(2020,7,1,0,0,0,TimeSpan.Zero)},
                new Vat { VatIdentification = 5, VatPercent = 19M, Caption = "Besonderer Steuersatz 19%" },
                new Vat { VatIdentification = 6, VatPercent = 4.9m, Caption = "Besonderer Steuersatz 4,9%", ValidFrom = new DateTimeOffset(2026, 7, 1, 0, 0, 0, TimeSpan.Zero)},
            });


        /// <summary>
        /// The document's BookDate, not the current time, decides which dated VAT rows apply to
        /// every position.
        /// </summary>
        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            var validationResults = new List<DocumentValidationError>();
            foreach (DocumentPositionBase position in document.Positions)
            {
                ValidateDocumentPosition(validationResults, document.BookDate, position);
            }

            return validationResults;
        }        
        
        /// <summary>
        /// Returns a new list on each call, so callers such as SupportedPaymentTypes can filter or
        /// combine it without touching later results.
        /// </summary>
        public static List<PaymentType> GetCashPaymentTypes()
        {
            return new List<PaymentType>
            {
                PaymentType.Cash, PaymentType.CreditCard, PaymentType.Deposit, PaymentType.EcCard,
                PaymentType.MultiPurposeVoucher, PaymentType.PaymentProvider, PaymentType.Cheque, PaymentType.CreditNote,
                PaymentType.Crypto, PaymentType.CustomerCard, PaymentType.Loyalty, PaymentType.MobilePhoneApps,
                PaymentType.NoCash, PaymentType.SinglePurposeVoucher
            };
        }

        public static List<PaymentType> GetNoCashPaymentTypes()
        {
            return new List<PaymentType>
            {
                PaymentType.None, PaymentType.BankAccount
            };
        }
        
        
        /// <summary>
        /// Positions that are not DocumentPositionVatPosition are ignored. A known identification
        /// needs a row valid on the book date. Unless every such row skips the check, one of those
        /// rows must match both VatPercent and VatPercent2. Identification 0 passes only for an
        /// item that uses sub-item VAT calculation and has sub-items, and any other identification
        /// is an error.
        /// </summary>
        public static void ValidateDocumentPosition(List<DocumentValidationError> errorList, DateTimeOffset bookDate, DocumentPositionBase position)
        {
            if (position is DocumentPositionVatPosition vatPosition)
            {
                var useSubItemVatCalculation = (position as DocumentPositionItem)?.UseSubItemVatCalculation ?? false;
                
                if (SupportedVatDefinitions.Any((a => a.VatIdentification == vatPosition.VatIdentification)))
                {
                    //check date
                    var validateVats = SupportedVatDefinitions.Where(s =>
                        s.VatIdentification == vatPosition.VatIdentification && s.ValidFrom.Date <= bookDate.Date && s.ValidTo.Date > bookDate.Date)
                        .ToList();

                    if (validateVats.Count > 0)
                    {
                        // For identification 4, every matching row sets
                        // SkipVatPercentageValidation, so any percentage is accepted. The error
                        // text lists all percentages valid on that day.
                        if (validateVats.All(v => v.SkipVatPercentageValidation) == false && validateVats.Any(v =>
                            v.VatPercent == vatPosition.VatPercent && v.VatPercent2 == vatPosition.VatPercent2) == false)
                            errorList.Add(_GetPositionError($"Vatidentification with number {vatPosition.VatIdentification} has incorrect percentage of {vatPosition.VatPercent}. Correct percentage is one of ({string.Join(",",validateVats.Select(v => v.VatPercent))}).", position.PositionNumber));
                    }
                    else
                    {
                        errorList.Add(_GetPositionError($"Vatidentification '{vatPosition.VatIdentification}' was only supported in specific time frame. Please get supportedVatDefinitions collection for more information.", position.PositionNumber));
                    }
                }
                else if ((vatPosition.VatIdentification == 0) && useSubItemVatCalculation == true )
                {
                    if ((position is DocumentPositionItem item) && (item.SubItems == null || item.SubItems.Count == 0))
                        errorList.Add(_GetPositionError($"Vat identification with number {vatPosition.VatIdentification} is not supported.", position.PositionNumber));
                }
                else
                {
                    errorList.Add(_GetPositionError($"Vat identification '{vatPosition.VatIdentification}' is not supported on position with number {vatPosition.PositionNumber}.", position.PositionNumber));
                }
            }
        }

        /// <summary>
        /// Builds an Error-level, position-level entry whose context reads, for example,
        /// "PositionNumber: 3".
        /// </summary>
        private static DocumentValidationError _GetPositionError(string errorText, int positionNumber)
        {
            return new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, errorText,$"PositionNumber: {positionNumber}");
        }
    }
}
