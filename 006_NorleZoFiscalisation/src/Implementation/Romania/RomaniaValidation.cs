/*
 * Provides Romania's VAT rate table, a mapping from payment types to small integers, and
 * per-document validation. ValidateDocument returns errors as a list instead of throwing, and an
 * empty list means the document passed. The document and payment type lists it checks come from a
 * fresh RomaniaFiscalProperties instance. The VAT table is also exposed through that class's
 * SupportedVatDefinitions and TaxFreeVat.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Romania
{
    public class RomaniaValidation
    {
        /// <summary>
        /// Ids 1 to 3 each have two entries. The first ends with ValidTo and the second starts with
        /// ValidFrom exactly one millisecond later, so one rate per id applies at any instant. For
        /// example, id 1 is 19 before the switch and 21 after it. Id 4 has no bounds and stays at
        /// 0.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new List<Vat>
        {
            new Vat
            {
                VatIdentification = 1,
                VatPercent = 19,
                Caption = "Standard 19%",
                ValidTo = new DateTimeOffset(2025,7, 24 , 23, 59, 59, 999 ,TimeSpan.Zero)
            },
            new Vat
            {
                VatIdentification = 1,
                VatPercent = 21,
                Caption = "Standard 21%",
                ValidFrom = new DateTimeOffset(2025,7, 25 , 0, 0, 0, 0 ,TimeSpan.Zero)
            },
            new Vat
            {
                VatIdentification = 2,
                VatPercent = 9,
                Caption = "Reduced 9%",
                ValidTo = new DateTimeOffset(2025,7, 24 , 23, 59, 59, 999 ,TimeSpan.Zero)
            },
            new Vat
            {
                VatIdentification = 2,
                VatPercent = 11,
                Caption = "Reduced 11%",
                ValidFrom = new DateTimeOffset(2025,7, 25 , 0, 0, 0, 0 ,TimeSpan.Zero)
            },
            new Vat
            {
                VatIdentification = 3,
                VatPercent = 5,
                Caption = "Reduced 5%",
                ValidTo = new DateTimeOffset(2025,7, 24 , 23, 59, 59, 999 ,TimeSpan.Zero)
            },
            new Vat
            {
                VatIdentification = 3,
                VatPercent = 11,
                Caption = "Reduced 11%",
                ValidFrom = new DateTimeOffset(2025,7, 25 , 0, 0, 0, 0 ,TimeSpan.Zero)
            },
            new Vat
            {
                VatIdentification = 4,
                VatPercent = 0M,
                Caption = "No 0%"
            }
        }.AsReadOnly();

        /// <summary>
        /// Each payment type maps to 0, 1 or 2. Cash is the only type mapped to 0, several non-card
        /// types map to 1, and card, voucher and app payments map to 2.
        /// </summary>
        public static ReadOnlyDictionary<PaymentType, int> SupportedPaymentsMapping = new ReadOnlyDictionary<PaymentType, int>(
            new Dictionary<PaymentType, int>
            {
                { PaymentType.Cash, 0},
                { PaymentType.BankAccount, 1},
                { PaymentType.NoCash, 1},
                { PaymentType.Deposit, 1 },
                { PaymentType.CreditNote, 1},
                { PaymentType.None, 1},
                { PaymentType.CreditCard, 2},
                { PaymentType.EcCard, 2},
                { PaymentType.Crypto, 2},
                { PaymentType.MobilePhoneApps, 2},
                { PaymentType.Cheque, 2},
                { PaymentType.Loyalty, 2},
                { PaymentType.CustomerCard, 2},
                { PaymentType.MultiPurposeVoucher, 2},
                { PaymentType.PaymentProvider, 2 },
                { PaymentType.SinglePurposeVoucher, 2},
            });

        public static List<DocumentValidationError> ValidateDocument(Model.Document.Document document)
        {
            var result = new List<DocumentValidationError>();
            // A new properties instance is created per call just to read its type lists.
            var fiscalProperties = new RomaniaFiscalProperties();

            if (document.DocumentType.In(fiscalProperties.NotSupportedDocumentTypes))
            {
                result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                    $"Document type '{document.DocumentType}' not supported.", ""));
            }

            if (document.Payments != null)
            {
                // A null PaymentType adds one error per payment. Two unset payments therefore
                // produce two errors.
                foreach (var type in document.Payments.Select(p => p.PaymentType))
                {
                    if (type == null)
                    {
                        result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment,
                            "Payment type must be set for each payment.", ""));
                    }
                    else if (type.Value.In(fiscalProperties.NotSupportedPaymentTypes))
                    {
                        result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment,
                            $"Payment type '{type}' not supported.", ""));
                    }
                }
            }

            // Only fiscal document types get the position check below.
            if (document.DocumentType.In(fiscalProperties.FiscalDocumentTypes))
            {
                var positions = document.GetItemPositions();

                // If GetItemPositions returns null, the `?? []` fallback yields an empty sequence.
                // A position whose QuantityUnit is null is skipped, because `?.Id` gives null,
                // which never equals "-".
                foreach (var item in positions?
                                         .Where(w => w.QuantityUnit?.Id == "-")
                                         .Select(s => new DocumentValidationError(ErrorLevel.Error,
                                             DocumentLevel.Position, "QuantityUnit '-' is not allowed.",
                                             $"PositionNumber: {s.PositionNumber}")) ??
                                     [])
                {
                    result.Add(item);
                }
            }

            return result;
        }
    }
}
