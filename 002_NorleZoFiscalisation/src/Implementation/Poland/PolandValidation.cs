/*
 * Static Polish reference data and document checks. It holds the four VAT rates, 23, 8, 5 and 0
 * percent, under identifications 1 to 4, and a map from each supported payment type to a small
 * integer group. ValidateDocument gathers errors into a list instead of throwing, so an empty
 * result means the document passed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Poland
{
    public class PolandValidation
    {
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(new List<Vat>
        {
            new Vat() { VatIdentification = 1, VatPercents = new List<decimal>() { 23 }, Caption = "Standard 23%" },
            new Vat() { VatIdentification = 2, VatPercents = new List<decimal>() { 8 }, Caption = "Reduced 8%" },
            new Vat() { VatIdentification = 3, VatPercents = new List<decimal>() { 5 }, Caption = "Reduced 5%" },
            new Vat() { VatIdentification = 4, VatPercents = new List<decimal>() { 0 }, Caption = "No 0%" },
        });
        
        /// <summary>
        /// Each supported payment type maps to 0, 1 or 2. Cash alone maps to 0, account-like types
        /// map to 1, and card, app and voucher types map to 2. The keys also form
        /// PolandFiscalProperties.SupportedPaymentTypes.
        /// </summary>
        public static ReadOnlyDictionary<PaymentType, int > SupportedPaymentsMapping = new ReadOnlyDictionary<PaymentType, int>(new Dictionary<PaymentType, int>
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
            { PaymentType.Check, 2 },
            { PaymentType.Loyalty, 2 },
            { PaymentType.CustomerCard, 2 },
            { PaymentType.MultiPurposeVoucher, 2 },
            { PaymentType.PaymentProvider, 2 },
            { PaymentType.SinglePurposeVoucher, 2 }
        });

        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            var result = new List<DocumentValidationError>();
            // A fresh properties instance is created on every call only to read its unsupported
            // lists.
            var poland = new PolandFiscalProperties();
            // The document must be non-null, since DocumentType is read without a check. Only
            // Invoice, MiscellaneousNonFiscal and PreliminaryReceipt add a header error here.
            if (document.DocumentType.In(poland.NotSupportedDocumentTypes)) result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, $"Document type '{document.DocumentType}' not supported.", ""));

            // A null payment collection is skipped without error; an empty one also yields no
            // payment errors.
            if (document.Payments != null)
            {
                foreach (var payment in document.Payments.Select(p => p.PaymentType))
                {
                    // One error is added per untyped payment, so a document with two payments
                    // lacking a type gets two identical payment errors.
                    if (!payment.HasValue)
                        result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, "Payment type must be set for each payment.", ""));
                    else
                    {
                        // The check uses only the NotSupportedPaymentTypes list;
                        // SupportedPaymentsMapping plays no part in it.
                        if (payment.Value.In(poland.NotSupportedPaymentTypes)) result.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, $"Payment type '{payment.Value}' not supported.", ""));
                    }
                }

            }
            return result;
        }
    }
}
