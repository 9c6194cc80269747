/*
 * Checks a document against Romanian rules and holds the Romanian payment type codes and VAT
 * rates. ValidateDocument reads the unsupported document and payment type lists from a fresh
 * RomaniaFiscalProperties instance, then collects errors instead of throwing, so the caller gets
 * every problem in one pass. SupportedPaymentsMapping sorts each PaymentType into one of three
 * codes, 0, 1 or 2. SupportedVatDefinitions lists four rates with identifiers 1 to 4.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Romania
{
    /// <summary>
    /// Romanian validation rules
    /// </summary>
    public class RomaniaValidation
    {
        /// <summary>
        /// Validate document against country specific rules
        /// </summary>
        /// <param name="document">Document to validate</param>
        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            // An empty list on return means the document passed every check.
            var validationErrors = new List<DocumentValidationError>();

            // A new instance is made on each call, and only its NotSupportedDocumentTypes and
            // NotSupportedPaymentTypes lists are read.
            var fiscalProperties = new RomaniaFiscalProperties();

            // A rejected document type adds one header-level error. Validation still goes on, so
            // payment errors are reported as well.
            if (document.DocumentType.In(fiscalProperties.NotSupportedDocumentTypes))
                validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, $"Document type '{document.DocumentType}' not supported.", ""));

            // A null payment list is not an error and adds nothing, and neither does an empty
            // list.
            if (document.Payments != null)
            {
                // Checks run once per payment. For example, two payments with no type give two
                // identical errors.
                foreach (var paymentType in document.Payments.Select(f => f.PaymentType))
                {
                    // A payment with no type is reported here and is not also checked against the
                    // unsupported list.
                    if (!paymentType.HasValue)
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, "Payment type must be set for each payment.", ""));
                    else
                    {
                        // The message takes the name of the enum value, for example "Payment type
                        // 'Crypto' not supported." if Crypto were in the list.
                        if (paymentType.Value.In(fiscalProperties.NotSupportedPaymentTypes))
                            validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, $"Payment type '{paymentType}' not supported.", ""));
                    }
                }
            }

            // Header errors come first, then payment errors in the order of the payments.
            return validationErrors;
        }

        /// <summary>
        /// Mapping payment types
        /// </summary>
        public static ReadOnlyDictionary<PaymentType, int> SupportedPaymentsMapping = new ReadOnlyDictionary<PaymentType, int>(new Dictionary<PaymentType, int>() {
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
            { PaymentType.SinglePurposeVoucher, 2 },
        });

        /// <summary>
        /// Vat impementation for romania
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(new List<Vat> {
            new Vat() {VatIdentification = 1, VatPercents = new List<decimal> {19}, Caption = "Standard 19%"},
            new Vat() {VatIdentification = 2, VatPercents = new List<decimal> {9}, Caption = "Reduced 9%"},
            new Vat() {VatIdentification = 3, VatPercents = new List<decimal> {5}, Caption = "Reduced 5%"},
            new Vat() {VatIdentification = 4, VatPercents = new List<decimal> {0}, Caption = "No 0%"}});
    }
}
