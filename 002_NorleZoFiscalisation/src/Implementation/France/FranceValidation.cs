/*
 * Checks documents against French rules and lists the VAT rates that are supported there.
 * ValidateDocument collects fatal errors in three steps. Invoices must carry a service period,
 * payment terms with a late-payment penalty rate, and a full partner record. Standard documents
 * with a partner get the same partner check when BooleanExtension.Xor reports true. Booking
 * positions that record a cash difference must give a reason in AdditionalFields.
 * _CheckInvoicePartnerFields is the shared partner check and runs only after the caller has made
 * sure Partner is not null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.France
{
    public class FranceValidation
    {
        /// <summary>
        /// Holds 17 fixed VAT definitions in three groups of identifications: 1–5 without a region,
        /// 10–15 for Corsica and 20–25 for overseas departments. Each has a single percentage.
        /// Rates repeat across groups, for example 20% under 1 and 10, so only the identification
        /// tells them apart. The ReadOnlyCollection stops callers from adding or removing entries.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(new List<Vat>
        {
            new Vat
            {
                VatIdentification = 1, 
                VatPercents = new List<decimal> {20m},
                Caption = "Taux normal de TVA 20%",
                Caption_EN = "20% Standard"
            }, 
            new Vat
            {
                VatIdentification = 2, 
                VatPercents = new List<decimal>{10m},
                Caption = "Taux intermédiaire de TVA 10%",
                Caption_EN = "10% Reduced"
            },
            new Vat
            {
                VatIdentification = 3, 
                VatPercents = new List<decimal>{5.5m},
                Caption = "Taux réduit de TVA 5.5%",
                Caption_EN = "5.5% Reduced"
            },
            new Vat
            {
                VatIdentification = 4, 
                VatPercents = new List<decimal> {2.1m},
                Caption = "Taux particulier de TVA 2.1%",
                Caption_EN = "2.1% Reduced"
            }, 
            new Vat
            {
                VatIdentification = 5, 
                VatPercents = new List<decimal> {0m},
                Caption = "Taux zéro 0%",
                Caption_EN = "0% Zero"
            }, 
            new Vat 
            {
                VatIdentification = 10, 
                VatPercents = new List<decimal> {20m},
                Caption = "Taux normal de TVA (Corse) 20%",
                Caption_EN = "20% Standard (Corsica)"
            }, 
            new Vat
            {
                VatIdentification = 11, 
                VatPercents = new List<decimal> {10m},
                Caption = "Taux réduit de TVA (Corse) 10%",
                Caption_EN = "10% Reduced (Corsica)"
            }, 
            new Vat
            {
                VatIdentification = 12, 
                VatPercents = new List<decimal> {5.5m},
                Caption = "Taux réduit de TVA (Corse) 5.5%",
                Caption_EN = "5.5% Reduced (Corsica)"
            }, 
            new Vat
            {
                VatIdentification = 13, 
                VatPercents = new List<decimal> {2.1m},
                Caption = "Taux particulier de TVA (Corse) 2.1%",
                Caption_EN = "2.1% Reduced (Corsica)"
            }, 
            new Vat
            {
                VatIdentification = 14, 
                VatPercents = new List<decimal> {0.9m},
                Caption = "Taux particulier de TVA (Corse) 0%",
                Caption_EN = "0.9% Reduced (Corsica)"
            }, 
            new Vat
            {
                VatIdentification = 15, 
                VatPercents = new List<decimal> {0m},
                Caption = "Taux zéro (Corse) 0%",
                Caption_EN = "0% Zero (Corsica)"
            }, 
            new Vat
            {
                VatIdentification = 20, 
                VatPercents = new List<decimal> {8.5m},
                Caption = "Taux normal de TVA (DOM) 8.5%",
                Caption_EN = "8.5% Standard (Overseas department)"
            }, 
            new Vat
            {
                VatIdentification = 21, 
                VatPercents = new List<decimal> {5.5m},
                Caption = "Taux réduit de TVA (DOM) 5.5%",
                Caption_EN = "5.5% Reduced (Overseas departement)"
            },
            new Vat
            {
                VatIdentification = 22, 
                VatPercents = new List<decimal> {2.1m},
                Caption = "Taux réduit de TVA (DOM) 2.1%",
                Caption_EN = "2.1% Reduced (Overseas departement)"
            }, 
            new Vat
            {
                VatIdentification = 23, 
                VatPercents = new List<decimal> {1.75m},
                Caption = "Taux particulier de TVA (DOM) 1.75%",
                Caption_EN = "1.75% Reduced (Overseas departement)"
            }, 
            new Vat
            {
                VatIdentification = 24, 
                VatPercents = new List<decimal> {1.05m},
                Caption = "Taux particulier de TVA (DOM) 1.05%",
                Caption_EN = "1.05% Reduced (Overseas departement)"
            },
            new Vat
            {
                VatIdentification = 25, 
                VatPercents = new List<decimal> {0m},
                Caption = "Taux zéro (DOM) 0%",
                Caption_EN = "0% Zero (Overseas departement)"
            }
        });

        /// <summary>
        /// Runs every rule and keeps collecting, so one document can give several errors. An empty
        /// list means it passed. All errors are Fatal.
        /// </summary>
        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            List<DocumentValidationError> errorList = new List<DocumentValidationError>();

            if (document.DocumentType == DocumentType.Invoice)
            {
                // Only a document with neither date set fails. Setting just the start or just the
                // end is enough.
                if (!document.ServicePeriodStart.HasValue && !document.ServicePeriodEnd.HasValue)
                    errorList.Add(
                        new DocumentValidationError(ErrorLevel.Fatal, DocumentLevel.Header,
                            "Fields ServicePeriodStart and ServicePeriodEnd must be set if document type is invoice."));

                // The penalty rate is checked only when PaymentTerms exists, so a missing
                // PaymentTerms gives one error, not two.
                if (document.PaymentTerms == null)
                    errorList.Add(
                        new DocumentValidationError(ErrorLevel.Fatal, DocumentLevel.Header,
                            "Field PaymentTerms must be set if document type is invoice."));
                else
                {
                    if (!document.PaymentTerms.LatePaymentPenaltyRate.HasValue)
                        errorList.Add(
                            new DocumentValidationError(ErrorLevel.Fatal, DocumentLevel.Header,
                                "Field LatePaymentPenaltyRate must be set if document type is invoice."));
                }

                // A missing partner gives one general error instead of the six field errors, which
                // would need Partner to be set.
                if (document.Partner == null)
                    errorList.Add(new DocumentValidationError(ErrorLevel.Fatal, DocumentLevel.Header,
                        "Missing partner / customer information."));
                else
                {
                    _CheckInvoicePartnerFields(errorList, document);
                }
            }

            // Standard documents without a partner are not checked at all. The partner check runs
            // only when BooleanExtension.Xor returns true for the caption-empty flag against the
            // five address-field flags.
            if (document.DocumentType == DocumentType.Standard)
            {
                if (document.Partner != null)
                {
                    if (BooleanExtension.Xor(string.IsNullOrEmpty(document.Partner.Caption), new[]
                        {
                            string.IsNullOrEmpty(document.Partner.Street),
                            string.IsNullOrEmpty(document.Partner.StreetNumber),
                            string.IsNullOrEmpty(document.Partner.PostalCode),
                            string.IsNullOrEmpty(document.Partner.City),
                            string.IsNullOrEmpty(document.Partner.CountryCode)
                        }))
                    {
                        _CheckInvoicePartnerFields(errorList, document);
                    }
                }
            }

            // Matches the exact runtime type DocumentPositionBooking, so subclasses of it are
            // skipped.
            var cashDifferencePositions = document.Positions.Where(w => w.GetType() == typeof(DocumentPositionBooking))
                .Cast<DocumentPositionBooking>();
            foreach (DocumentPositionBooking cashDifference in cashDifferencePositions)
            {
                // The checks run in order and stop at the first failure, so the "Reason" indexer
                // is reached only when the dictionary exists and holds the key. An empty reason
                // string fails just like a missing one.
                if (cashDifference.BusinessTransactionType == BusinessTransactionType.CashDifference &&
                    (cashDifference.AdditionalFields == null ||
                     !cashDifference.AdditionalFields.ContainsKey("Reason") ||
                     string.IsNullOrEmpty(cashDifference.AdditionalFields["Reason"])))
                {
                    // One error is added for each failing cash-difference position, and the
                    // message does not name the position.
                    errorList.Add(
                        new DocumentValidationError(ErrorLevel.Fatal,
                            DocumentLevel.Position, "Reason for cash difference is mandatory in france (AdditionalFields[\"Reason\"]."));
                }
            }

            return errorList;
        }

        /// <summary>
        /// Adds one separate error for each empty field among Caption, Street, StreetNumber,
        /// PostalCode, City and CountryCode, so a partner with no data gives six errors. It reads
        /// document.Partner without a null check, so callers must pass a document whose Partner is
        /// set.
        /// </summary>
        private static void _CheckInvoicePartnerFields(List<DocumentValidationError> errorList, Document document)
        {
            if (string.IsNullOrEmpty(document.Partner.Caption))
                errorList.Add(new DocumentValidationError(ErrorLevel.Fatal, DocumentLevel.Header,
                    "Missing partner / customer information: Caption."));
            if (string.IsNullOrEmpty(document.Partner.Street))
                errorList.Add(new DocumentValidationError(ErrorLevel.Fatal, DocumentLevel.Header,
                    "Missing partner / customer information: Street."));
            if (string.IsNullOrEmpty(document.Partner.StreetNumber))
                errorList.Add(new DocumentValidationError(ErrorLevel.Fatal, DocumentLevel.Header,
                    "Missing partner / customer information: StreetNumber."));
            if (string.IsNullOrEmpty(document.Partner.PostalCode))
                errorList.Add(new DocumentValidationError(ErrorLevel.Fatal, DocumentLevel.Header,
                    "Missing partner / customer information: PostalCode."));
            if (string.IsNullOrEmpty(document.Partner.City))
                errorList.Add(new DocumentValidationError(ErrorLevel.Fatal, DocumentLevel.Header,
                    "Missing partner / customer information: City."));
            if (string.IsNullOrEmpty(document.Partner.CountryCode))
                errorList.Add(new DocumentValidationError(ErrorLevel.Fatal, DocumentLevel.Header,
                    "Missing partner / customer information: CountryCode."));
        }
    }
}
