/*
 * Checks a document against the Slovak fiscal rules and supplies fixed Slovak payment-type groups
 * and a VAT table. ValidateDocument runs header checks first. For every document type except
 * AuditLog it then checks each position's type, signs, voucher data and receipt references,
 * followed by the paragon and payment-receipt rules, collecting every failure instead of stopping
 * at the first. GetReferenceReceiptId picks the receipt id a position points at and feeds the
 * reference checks. The Slovak country properties decide which document types get the guid and
 * number checks.
 */
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace NorleZo.Fiscalisation.Implementation.Slovakia
{
    public static class SlovakiaValidation
    {
        /// <summary>
        /// Returns a new list on each call, so a caller may change it without affecting other
        /// callers. It holds fourteen payment types, none of which appear in GetNoCashPaymentTypes.
        /// </summary>
        public static List<PaymentType> GetCashPaymentTypes()
        {
            return new List<PaymentType>()
            {
                PaymentType.Cash,
                PaymentType.CreditCard,
                PaymentType.Deposit,
                PaymentType.EcCard,
                PaymentType.MultiPurposeVoucher,
                PaymentType.PaymentProvider,
                PaymentType.Cheque,
                PaymentType.CreditNote,
                PaymentType.Crypto,
                PaymentType.CustomerCard,
                PaymentType.Loyalty,
                PaymentType.MobilePhoneApps,
                PaymentType.NoCash,
                PaymentType.SinglePurposeVoucher,
            };
        }
        /// <summary>
        /// Also builds a new list per call; None and BankAccount are its two entries.
        /// </summary>
        public static List<PaymentType> GetNoCashPaymentTypes()
        {
            return new List<PaymentType>()
            {
                PaymentType.None,
                PaymentType.BankAccount,
            };
        }
        /// <summary>
        /// Nine rates keyed by VatIdentification 1 to 9. Only the first three have a nonzero
        /// percent (23, 19 and 5). The six 0% entries differ only by identification and caption, so
        /// a 0% rate alone does not pick one entry.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions
            = new ReadOnlyCollection<Vat>(new List<Vat>()
            {
                new Vat(){VatIdentification = 1, VatPercent = 23m, Caption = "Základná sadzba dane 23%", Caption_EN = "Basic rate 23%" },
                new Vat(){VatIdentification = 2, VatPercent = 19m, Caption = "Znížená sadzba dane 1 19%", Caption_EN = "Reduced rate 19%" },
                new Vat(){VatIdentification = 3, VatPercent = 5m, Caption = "Znížená sadzba dane 2 5%", Caption_EN = "Super reduced rate 5%" },
                new Vat(){VatIdentification = 4, VatPercent = 0m, Caption = "Oslobodenie od dane 0%", Caption_EN = "Exempt – reverse charge 0%" },
                new Vat(){VatIdentification = 5, VatPercent = 0m, Caption = "Oslobodenie od DPH 0%", Caption_EN = "VAT-exemption 0%" },
                new Vat(){VatIdentification = 6, VatPercent = 0m, Caption = "Osobitná úprava – cestovné kancelárie 0%", Caption_EN = "Special scheme – travel agencies 0%" },
                new Vat(){VatIdentification = 7, VatPercent = 0m, Caption = "Osobitná úprava – použitý tovar 0%", Caption_EN = "Special scheme – second-hand goods 0%" },
                new Vat(){VatIdentification = 8, VatPercent = 0m, Caption = "Osobitná úprava – umelecké diela 0%", Caption_EN = "Special scheme – works of art 0%" },
                new Vat(){VatIdentification = 9, VatPercent = 0m, Caption = "Osobitná úprava – zberateľské predmety / starožitnosti 0%", Caption_EN = "Special scheme – collectibles/antiques 0%" },
            });

        /// <summary>
        /// Throws on a null document; otherwise it runs every check and returns all errors found,
        /// with an empty list meaning the document is valid. Checks do not stop at the first
        /// failure, and some header errors repeat once per position.
        /// </summary>
        public static List<DocumentValidationError> ValidateDocument(Model.Document.Document document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            var errors = new List<DocumentValidationError>();

            // Only the document types listed as fiscal for Slovakia get the guid and document
            // number checks below.
            var fiscalCountryProperties = FiscalCountryPropertiesBase<SlovakiaFiscalisationRequiredAttribute>.GetFiscalCountryProperties(FiscalCountry.Slovakia);

            if (document.DocumentType.In(fiscalCountryProperties.FiscalDocumentTypes.ToArray()))
            {
                if (document.DocumentGuid == Guid.Empty)
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Document DocumentGuid must be set to a valid value."));
                }

                if (string.IsNullOrEmpty(document.DocumentNumber))
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Document 'DocumentNumber' must not be empty."));
                }
                else if (!Regex.IsMatch(document.DocumentNumber, @"^\d{1,20}$"))
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Document 'DocumentNumber' must be 1 to 20 characters long and may only exist of numbers and characters."));
                }
            }

            // Applies to every document type, not only fiscal ones; zero is allowed.
            if (document.FiscalDocumentNumber < 0)
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Fiscal document number must not be negative."));
            }

            // Audit logs skip all position checks. Any other document must have a non-null
            // Positions collection, because it is enumerated without a null check.
            if (document.DocumentType != DocumentType.AuditLog)
            {
                foreach (var position in document.Positions)
                {
                    // For PayIn, PayOut and Purchase, each non-booking position adds its own
                    // error. A set external document number is reported once per position, so
                    // three positions give three identical header errors.
                    if (document.DocumentType == DocumentType.PayIn || document.DocumentType == DocumentType.PayOut || document.DocumentType == DocumentType.Purchase)
                    {
                        if (position.Type != DocumentPositionType.Booking)
                        {
                            errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, $"Must not contain any position other than total booking position."));

                        }

                        if (!string.IsNullOrEmpty(document.ExternalDocumentNumber))
                        {
                            errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, $"External document number must not be set for document type '{document?.DocumentType}'."));
                        }
                    }

                    // Only positions that carry a business transaction type get the remaining
                    // checks; other positions are passed over.
                    if (position is IBusinessTransactionTypePosition businessTransactionPosition)
                    {
                        //Returns always need the original receipt id reference
                        if (businessTransactionPosition.BusinessTransactionType == BusinessTransactionType.Revenue &&
                            businessTransactionPosition.NetValue < 0 &&
                            businessTransactionPosition.TaxValue < 0 &&
                            businessTransactionPosition.GrossValue < 0 &&
                            businessTransactionPosition.PositionReference == null &&
                            document.DocumentReference == null)
                        {
                            // A return is recognized only when net, tax and gross are all
                            // negative. A negative revenue line with zero tax, such as net -10,
                            // tax 0 and gross -10, is not checked here.
                            errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "Returns need to include either a position reference or a document reference"));
                        }

                        if (businessTransactionPosition.BusinessTransactionType == BusinessTransactionType.DepositOnEmpties)
                        {
                            // Any single positive value fails. Zero values pass here but fail the
                            // strict negative test for deposit positions further down.
                            if (businessTransactionPosition.NetValue > 0 ||
                                businessTransactionPosition.TaxValue > 0 ||
                                businessTransactionPosition.GrossValue > 0)
                            {
                                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "Return deposit packaging does not allow positive net/gross/tax values"));
                            }
                        }

                        if (businessTransactionPosition.BusinessTransactionType == BusinessTransactionType.SinglePurposeVoucher
                            || businessTransactionPosition.BusinessTransactionType == BusinessTransactionType.MultiPurposeVoucher)
                        {
                            // The voucher id must be present under the SlovakiaConstants key and
                            // be non-empty. A missing dictionary, a missing key or an empty value
                            // each add the same error.
                            if (position.AdditionalFields == null ||
                                !position.AdditionalFields.ContainsKey(SlovakiaConstants.VoucherIdFieldName) ||
                                string.IsNullOrEmpty(position.AdditionalFields[SlovakiaConstants.VoucherIdFieldName]))
                            {
                                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, $"Single-purpose and multi-purpose vouchers need a {SlovakiaConstants.VoucherIdFieldName} (AdditionalFields[\"{SlovakiaConstants.VoucherIdFieldName}\"]."));
                            }

                            // The limit applies to the absolute gross value, so -10000001 fails as
                            // well, while exactly 10000000 passes.
                            if (Math.Abs(businessTransactionPosition.GrossValue) > 10000000)
                            {
                                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, $"The gross value is more than the maximal value of 10.000.000"));
                            }
                        }

                        if (businessTransactionPosition.BusinessTransactionType == BusinessTransactionType.SinglePurposeVoucher
                            && businessTransactionPosition.Type == DocumentPositionType.Booking)
                        {

                            // Net and gross must both be strictly below zero, and tax must be
                            // exactly zero. A booking with gross -5, tax 0 and net 0 fails the
                            // first test.
                            if (!(businessTransactionPosition.NetValue < 0 && businessTransactionPosition.GrossValue < 0))
                            {
                                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, $"The net and gross value must be negative for single purpose voucher booking positions"));
                            }

                            if (businessTransactionPosition.TaxValue != 0)
                            {
                                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, $"The tax value must be zero for single purpose voucher booking positions"));
                            }
                        }

                        // This sign rule applies to every business transaction position: flagged
                        // cancellations need net and gross strictly negative, and all others need
                        // both to be at least zero. Because single-purpose voucher bookings and
                        // deposit-on-empties positions must be negative, they pass only when
                        // flagged as cancellations.
                        if (businessTransactionPosition.CancellationPosition)
                        {
                            if (!(businessTransactionPosition.NetValue < 0 && businessTransactionPosition.GrossValue < 0))
                            {
                                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, $"The net and gross value must be negative if cancellation flag is set"));
                            }
                        }
                        else
                        {
                            if (!(businessTransactionPosition.NetValue >= 0 && businessTransactionPosition.GrossValue >= 0))
                            {
                                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, $"The net and gross value must be positive or zero if cancellation flag is not set"));
                            }
                        }

                        // Exactly one of three branches runs. Cancelled revenue must name a
                        // reference receipt, deposit on empties must be negative, and every other
                        // position must not name a reference receipt.
                        if (businessTransactionPosition.BusinessTransactionType == BusinessTransactionType.Revenue
                            && businessTransactionPosition.CancellationPosition)
                        {
                            if (string.IsNullOrEmpty(GetReferenceReceiptId(document, businessTransactionPosition)))
                            {
                                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "Reference receipt id must be set for revenue positions that are cancellation positions (= DocumentNumber at PositionReference or FiscalDocumentNumber at DocumentReference)"));
                            }
                        }
                        else if (businessTransactionPosition.BusinessTransactionType == BusinessTransactionType.DepositOnEmpties)
                        {
                            if (!(businessTransactionPosition.NetValue < 0 && businessTransactionPosition.GrossValue < 0))
                            {
                                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, $"The net and gross value must be negative for deposit on empties positions"));
                            }
                        }
                        else
                        {
                            // This branch covers revenue without the cancellation flag and all
                            // other transaction types. A plain sale in a document that has a
                            // DocumentReference can therefore fail here if that reference yields
                            // an id.
                            if (!string.IsNullOrEmpty(GetReferenceReceiptId(document, businessTransactionPosition)))
                            {
                                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "Reference receipt id must not be set unless for revenue positions that are cancellation positions or for deposit on empties positions (= DocumentNumber at PositionReference or FiscalDocumentNumber at DocumentReference)"));
                            }
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(document.ParagonNumber))
            {
                // Parsing as uint rejects negative values and anything above 4294967295: 42
                // passes, while -1, 4294967296 and 12a fail. An empty or null paragon number skips
                // this check.
                if (!uint.TryParse(document.ParagonNumber, out uint parsedNumber))
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Paragon number must not be a non-negative number."));
                }
            }

            // Only an explicit true triggers the rule, so paragon documents must be receipts while
            // unflagged documents of any type pass.
            if (document.ParagonDocument == true && document.DocumentType != DocumentType.Receipt)
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Paragons must always be registered with document type 'receipt'."));
            }

            // Payment receipts need an external document number, whereas the position loop above
            // requires PayIn, PayOut and Purchase documents to leave it empty.
            if (document.DocumentType == DocumentType.PaymentReceipt && string.IsNullOrEmpty(document.ExternalDocumentNumber))
            {
                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "External document number must be set for document type 'payment receipt'."));
            }

            return errors;
        }
        /// <summary>
        /// Prefers the DocumentNumber of the position's own reference and falls back to the
        /// document reference's FiscalDocumentNumber as text; it returns null when both are absent.
        /// An empty DocumentNumber is not null, so it is returned as is and the document reference
        /// is not consulted.
        /// </summary>
        public static string GetReferenceReceiptId(Model.Document.Document document, IBusinessTransactionTypePosition position)
        {
            return position.PositionReference?.DocumentNumber ?? document?.DocumentReference?.FiscalDocumentNumber.ToString();
        }
    }
}
