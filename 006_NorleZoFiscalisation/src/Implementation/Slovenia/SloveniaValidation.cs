/*
 * Checks a document against the rules used for Slovenian fiscalisation and publishes the VAT rates
 * it accepts. ValidateDocument runs every check and gathers each failure as a
 * DocumentValidationError instead of stopping at the first one, so callers get the full list at
 * once. The empty-GUID check applies to every document type, while the tax number, numbering,
 * reference and deposit checks run only for receipts and invoices. SupportedVatDefinitions is a
 * fixed read-only table shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Model;
using System.Collections.ObjectModel;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Slovenia
{
    public static class SloveniaValidation
    {
        /// <summary>
        /// Builds a new list on each call and returns it empty when nothing fails. Every error is
        /// raised at ErrorLevel.Error and DocumentLevel.Header, including position reference
        /// errors, which carry the position number as extra detail.
        /// </summary>
        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            var validationResults = new List<DocumentValidationError>();

            if (document.DocumentGuid == Guid.Empty)
            {
                validationResults.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Document guid must not be guid.empty."));
            }

            // Documents of other types get only the GUID check above.
            if (document.DocumentType.In(DocumentType.Receipt, DocumentType.Invoice))
            {
                // The null-conditional access reports a missing User the same way as an empty tax
                // number, so the else branch only runs with a non-null User.
                if (string.IsNullOrEmpty(document.User?.TaxNumber))
                {
                    validationResults.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                    "Document.User.TaxNumber must be set for slovenian fiscalisation."));
                }
                else
                {
                    // The parse and length checks are independent, so "12AB" adds both errors,
                    // while "1234567" parses but fails on length. Eight digits stay below
                    // int.MaxValue, so a valid eight-digit number never fails to parse because of
                    // overflow.
                    if (!int.TryParse(document.User.TaxNumber, out _))
                    {
                        validationResults.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                       "User tax number must only contain numbers."));
                    }

                    // Length counts characters, not digits, so any non-digit characters also count
                    // toward the eight.
                    if (document.User.TaxNumber.Length != 8)
                    {
                        validationResults.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                       "User tax number must consist of 8 numbers."));
                    }
                }

                if (!NorleZo.Common.Validation.NumberValidation.OnlyNumbers(document.DocumentNumber))
                {
                    validationResults.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                    "Document number must only contain numbers."));
                }

                // A header reference is optional and is checked only when present, but once
                // present, all four of its fields must be filled.
                if (document.DocumentReference != null)
                {
                    if (string.IsNullOrEmpty(document.DocumentReference.StoreNumber))
                    {
                        validationResults.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                        "Store number of document reference must be set."));
                    }
                    if (string.IsNullOrEmpty(document.DocumentReference.TerminalNumber))
                    {
                        validationResults.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                        "Terminal number of document reference must be set."));
                    }
                    if (string.IsNullOrEmpty(document.DocumentReference.DocumentNumber))
                    {
                        validationResults.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                        "Document number of document reference must be set."));
                    }
                    // MinValue and MaxValue are treated as "not set". Any other date passes,
                    // whatever its value.
                    if (document.DocumentReference.DocumentBookDate == DateTimeOffset.MinValue || document.DocumentReference.DocumentBookDate == DateTimeOffset.MaxValue)
                    {
                        validationResults.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                        "Document book date of document reference must be a valid date time."));
                    }
                }

                if (document.Positions.Any(a => a.PositionReference != null))
                {
                    // Each referenced position gets the same four checks as the header reference.
                    // The errors are still tagged Header, with the position number in the detail
                    // text so the position can be found.
                    foreach (var position in document.Positions.Where(a => a.PositionReference != null))
                    {
                        if (string.IsNullOrEmpty(position.PositionReference.StoreNumber))
                        {
                            validationResults.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                            "Store number of position reference must be set.", $"Position: {position.PositionNumber}"));
                        }
                        if (string.IsNullOrEmpty(position.PositionReference.TerminalNumber))
                        {
                            validationResults.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                            "Terminal number of position reference must be set.", $"Position: {position.PositionNumber}"));
                        }
                        if (string.IsNullOrEmpty(position.PositionReference.DocumentNumber))
                        {
                            validationResults.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                            "Document number of position reference must be set.", $"Position: {position.PositionNumber}"));
                        }
                        if (position.PositionReference.DocumentBookDate == DateTimeOffset.MinValue || position.PositionReference.DocumentBookDate == DateTimeOffset.MaxValue)
                        {
                            validationResults.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                            "Document book date of position reference must be a valid date time.", $"Position: {position.PositionNumber}"));
                        }
                    }
                }

                // A null Payments collection becomes zero through the null-coalescing operator,
                // and a document without deposit payments also sums to zero. Either way, the
                // deposit check below is skipped.
                var depositPaymentsSum = document.Payments?.Where(w => w.PaymentType == PaymentType.Deposit).Sum(s => s.Amount) ?? decimal.Zero;
                if (depositPaymentsSum != decimal.Zero)
                {
                    // Comparing absolute values lets the check work for both sales and refunds.
                    // With a total of -50 and deposits of -60, the result is 50 - 60 = -10, so an
                    // error is added. With a total of 100 and deposits of 100, the result is 0, so
                    // the document passes.
                    if (Math.Abs(document.GetTotalGrossAmount()) - Math.Abs(depositPaymentsSum) < decimal.Zero)
                    {
                        validationResults.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                        "Sum of deposit payments exceeds total invoice amount (absolute value) for Slovenian fiscalisation."));
                    }
                }
            }

            return validationResults;
        }

        /// <summary>
        /// The read-only wrapper stops callers from adding or removing rates in this shared list.
        /// Its four entries use identifications 1, 2, 3 and 5.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(
                new List<Vat>
                {
                    new Vat { VatIdentification = 1, VatPercent = 22m,            Caption = "Standard 22%",   Caption_EN = "22% Standard"},
                    new Vat { VatIdentification = 2, VatPercent = 9.5m,  Caption = "Reduced 9.5%",  Caption_EN = "9.5% Reduced"},
                    new Vat { VatIdentification = 3, VatPercent = 5.0m,             Caption = "Reduced 5%",    Caption_EN = "5% Reduced"},
                    new Vat { VatIdentification = 5, VatPercent = 0m,              Caption = "Zero 0%",       Caption_EN = "0% Zero"},
        });
    }
}
