/*
 * Checks a document against Slovenian rules and defines the VAT rates the Slovenian module
 * accepts. ValidateDocument reports rule breaks by collecting each one as a
 * DocumentValidationError, so an empty list means the document passed. Beyond the guid check, it
 * examines only receipts and invoices. SupportedVatDefinitions is one static read-only collection
 * that SlovenienFiscalProperties hands out directly and searches for its tax-free rate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Slovenia
{
    /// <summary>
    /// Marker type with no members; SlovenienFiscalProperties passes it as the required-attribute
    /// type parameter of its base class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SloveniaFiscalisationRequiredAttribute : RequiredAttribute
    {
    }

    public static class SloveniaValidation
    {
        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            var result = new List<DocumentValidationError>();

            // Runs for every document type, before the type filter below.
            if (document.DocumentGuid == Guid.Empty)
                result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                    "Document guid must not be guid.empty.", ""));

            // Other document types get no further checks here.
            if (document.DocumentType.In(DocumentType.Receipt, DocumentType.Invoice))
            {
                // The null-conditional lets a missing User report the same error as an empty tax
                // number instead of throwing.
                if (string.IsNullOrEmpty(document.User?.TaxNumber))
                {
                    result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                        "Document.User.TaxNumber must be set for slovenian fiscalisation.", ""));
                }
                else
                {
                    var vat = 0;

                    // The parse check and the length check are independent: "abc" adds both
                    // errors, "123" adds only the length error, and "1234567a" adds only the
                    // digits error.
                    if (!int.TryParse(document.User.TaxNumber, out vat))
                        result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                            "User tax number must only contain numbers.", ""));

                    if (document.User.TaxNumber.Length != 8)
                        result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                            "User tax number must consist of 8 numbers.", ""));
                }

                if (!Common.Validation.NumberValidation.OnlyNumbers(document.DocumentNumber))
                    result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                        "Document number must only contain numbers.", ""));

                // A reference is optional, but once present all four of its fields are required.
                if (document.DocumentReference != null)
                {
                    if (string.IsNullOrEmpty(document.DocumentReference.StoreNumber))
                        result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                            "Store number of document reference must be set.", ""));

                    if (string.IsNullOrEmpty(document.DocumentReference.TerminalNumber))
                        result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                            "Terminal number of document reference must be set.", ""));

                    if (string.IsNullOrEmpty(document.DocumentReference.DocumentNumber))
                        result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                            "Document number of document reference must be set.", ""));

                    // MinValue and MaxValue stand for an unset book date, so either one counts as
                    // invalid.
                    if (document.DocumentReference.DocumentBookDate == DateTimeOffset.MinValue ||
                        document.DocumentReference.DocumentBookDate == DateTimeOffset.MaxValue)
                        result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                            "Document book date of document reference must be a valid date time.", ""));

                }

                // Position errors are tagged at header level; only the detail text "Position: n"
                // shows which position failed, and one position can add up to four errors.
                if (document.Positions.Any(a => a.PositionReference != null))
                {
                    foreach (var pos in document.Positions.Where(a => a.PositionReference != null))
                    {
                        if (string.IsNullOrEmpty(pos.PositionReference.StoreNumber))
                            result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                                "Store number of position reference must be set.",
                                $"Position: {pos.PositionNumber}"));

                        if (string.IsNullOrEmpty(pos.PositionReference.TerminalNumber))
                            result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                                "Terminal number of position reference must be set.",
                                $"Position: {pos.PositionNumber}"));

                        if (string.IsNullOrEmpty(pos.PositionReference.DocumentNumber))
                            result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                                "Document number of position reference must be set.",
                                $"Position: {pos.PositionNumber}"));

                        if (pos.PositionReference.DocumentBookDate == DateTimeOffset.MinValue ||
                            pos.PositionReference.DocumentBookDate == DateTimeOffset.MaxValue)
                            result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                                "Document book date of position reference must be a valid date time.",
                                $"Position: {pos.PositionNumber}"));

                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Identifications run 1, 2, 3 and 5, with no 4; TaxFreeVat finds its rate by
        /// identification 5, so that entry must stay. The collection blocks adding or removing
        /// entries, but every caller shares the same Vat objects.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(
            new List<Vat>
            {
                new Vat()
                {
                    VatIdentification = 1,
                    VatPercents = new List<decimal>() {22},
                    Caption = "Standard 22%",
                    Caption_EN = "22% Standard",
                },
                new Vat()
                {
                    VatIdentification = 2,
                    VatPercents = new List<decimal>() {9.5m},
                    Caption = "Reduced 9.5%",
                    Caption_EN = "9.5% Reduced",
                },
                new Vat()
                {
                    VatIdentification = 3,
                    VatPercents = new List<decimal>() {5},
                    Caption = "Reduced 5%",
                    Caption_EN = "5% Reduced",
                },
                new Vat()
                {
                    VatIdentification = 5,
                    VatPercents = new List<decimal>() {0},
                    Caption = "Zero 0%",
                    Caption_EN = "0% Zero",
                }
            });
    }
}
