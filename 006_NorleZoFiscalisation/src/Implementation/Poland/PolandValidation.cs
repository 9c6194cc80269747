/*
 * Holds Poland's static lookup tables and the document check run before fiscalisation.
 * SupportedPaymentsMapping groups payment types onto the codes 0, 1 and 2, and
 * SupportedVatDefinitions lists four fixed VAT rates, which PolandFiscalProperties also reads for
 * its VAT list and tax-free rate. ValidateDocument builds a fresh PolandFiscalProperties and
 * compares the document's type, payments, quantity units and position count against it. Errors are
 * collected rather than thrown, so a caller gets every problem at once, and an empty list means
 * the document passed.
 */
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Poland
{
    /// <summary>
    /// All members are static, so callers use them without creating an instance.
    /// </summary>
    public class PolandValidation
    {
        /// <summary>
        /// Mapping of the supported payment types.
        /// </summary>
        public static ReadOnlyDictionary<PaymentType, int> SupportedPaymentsMapping = new ReadOnlyDictionary<PaymentType, int>(new Dictionary<PaymentType, int>()
        {
            { PaymentType.Cash, 0 },
            { PaymentType.BankAccount, 1 },
            { PaymentType.NoCash, 1 },
            { PaymentType.Deposit, 1 },
            { PaymentType.CreditNote, 1 },
            { PaymentType.None, 1 },
            { PaymentType.CreditCard, 2 },
            { PaymentType.EcCard, 2 },
            { PaymentType.Crypto, 2 },
            { PaymentType.MobilePhoneApps, 2 },
            { PaymentType.Cheque, 2 },
            { PaymentType.Loyalty, 2 },
            { PaymentType.CustomerCard, 2 },
            { PaymentType.MultiPurposeVoucher, 2 },
            { PaymentType.PaymentProvider, 2 },
            { PaymentType.SinglePurposeVoucher, 2 },
        });

        /// <summary>
        /// Ids 1 to 4 match the keys of PolandFiscalProperties.TaxGroupMapping, which maps each id
        /// to itself, and TaxFreeVat selects id 4, the 0% entry.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(new List<Vat>()
        {
            new Vat()
            {
                VatIdentification = 1,
                VatPercent = 23,
                Caption = "Standard 23%"
            },
            new Vat()
            {
                VatIdentification =2,
                VatPercent = 8,
                Caption = "Reduced 8%"
            },
            new Vat()
            {
                VatIdentification = 3,
                VatPercent = 5,
                Caption = "Reduced 5%"
            },
            new Vat()
            {
                VatIdentification = 4,
                VatPercent = decimal.Zero,
                Caption = "No 0%"
            },
        });

        /// <summary>
        /// Validates a document before fiscalisation.
        /// </summary>
        /// <param name="document">The document to validate.</param>
        /// <returns>List of errors.</returns>
        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            List<DocumentValidationError> result = new List<DocumentValidationError>();

            // Its list properties create new lists on every access, so each In check below builds
            // its list again.
            PolandFiscalProperties fiscalProperties = new PolandFiscalProperties();

            //document type
            if (document.DocumentType.In(fiscalProperties.NotSupportedDocumentTypes))
                result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, $"Document type '{document.DocumentType}' not supported."));

            //payment types
            if (document.Payments != null)
            {
                // PaymentType is nullable, and each payment is checked on its own, so a document
                // with two unset payments gets two separate errors.
                foreach (PaymentType? paymentType in document.Payments.Select(p => p.PaymentType))
                {
                    if (!paymentType.HasValue)
                    {
                        result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, "Payment type must be set for each payment."));
                    }
                    else if (paymentType.Value.In(fiscalProperties.NotSupportedPaymentTypes))
                    {
                        // SinglePurposeVoucher is the only entry in NotSupportedPaymentTypes, so
                        // it is the only set type that reaches this branch.
                        result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, $"Payment type '{paymentType}' not supported."));
                    }
                }
            }

            //unit of measure "-"
            if (document.DocumentType.In(fiscalProperties.FiscalDocumentTypes))
            {
                // Runs only for fiscal document types such as receipts, pay-ins and end of day. If
                // GetItemPositions returns null, the fallback empty list makes the loop do
                // nothing. Each item whose unit id is "-" adds its own error with its position
                // number.
                foreach (DocumentValidationError positionError in document.GetItemPositions()?
                    .Where(w => w.QuantityUnit?.Id == "-")
                    .Select(s => new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, $"QuantityUnit '-' is not allowed.", $"PositionNumber: {s.PositionNumber}")) ?? new List<DocumentValidationError>())
                {
                    result.Add(positionError);
                }
            }

            // Counts the whole Positions list, not the filtered item positions used above, so 99
            // entries pass and 100 fail. A null list skips the check.
            if (document.Positions != null && document.Positions.Count > 99)
            {
                result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, $"Maximum number of positions is exceeded. Limit is 99 positions."));
            }

            return result;
        }
    }
}
