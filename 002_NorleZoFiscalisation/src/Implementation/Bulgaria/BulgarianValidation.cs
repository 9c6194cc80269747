/*
 * Holds the Bulgarian document validation and the static tables it shares with
 * BulgarianFiscalProperties: the payment-type mapping, the VAT definitions and the return-reason
 * codes. ValidateDocument reads the unsupported lists from a new BulgarianFiscalProperties. It
 * then checks the document's header, positions, payments and return reference, and collects every
 * problem as a DocumentValidationError instead of stopping at the first one.
 * BulgarianFiscalProperties in turn takes its supported payment types and VAT definitions from the
 * tables here.
 */
namespace NorleZo.Fiscalisation.Implementation.Bulgaria
{
    using NorleZo.Common;
    using NorleZo.Common.Validation;
    using NorleZo.Fiscalisation.Model;
    using NorleZo.Fiscalisation.Model.Document;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class BulgarianValidation
    {
        /// <summary>
        /// Returns all errors found, and an empty list means the document passed. The checks are
        /// independent, so one document can yield several errors, and the document is only read,
        /// never changed.
        /// </summary>
        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            var validationErrors = new List<DocumentValidationError>();
            var supportedCapabilities = new BulgarianFiscalProperties();

            if (document.DocumentType.In(supportedCapabilities.NotSupportedDocumentTypes)) validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, string.Format("Document type '{0}' not supported.", document.DocumentType), ""));

            // Each booking position whose gross value is exactly 0 yields its own error,
            // identified by position number, e.g. 'PosNr: 3'.
            foreach (var position in document.GetBookingPositions())
            {
                if (position.GrossValue == 0) validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "Booking position may not have gross value equal 0.", string.Format("PosNr: {0}", position.PositionNumber)));
            }

            // A null Payments collection is skipped entirely, so a document without payments gets
            // no payment errors.
            if (document.Payments != null)
            {
                foreach (PaymentType? paymentType in document.Payments.Select(p => p.PaymentType))
                {
                    // PaymentType is nullable. A missing type is reported, and the
                    // unsupported-type check is skipped for that payment.
                    if (paymentType == null) validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, "Payment type must be set for each payment.", ""));
                    else
                    {
                        if (paymentType.Value.In(supportedCapabilities.NotSupportedPaymentTypes)) validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, string.Format("Payment type '{0}' not supported.", paymentType), ""));
                    }
                }
            }

            // End-of-day documents are exempt from the return-reference rules below.
            if (document.DocumentType.In(DocumentType.EndOfDay) == false)
            {
                // A document counts as a return if any item position has a negative quantity or
                // negative gross value, or any booking position has a negative net value. For
                // example, one item with Quantity -1 and no DocumentReference gives one header
                // error.
                if (document.GetItemPositions().Any(a => a.Quantity < 0 || a.GrossValue < 0) || document.GetBookingPositions().Any(a => a.NetValue < 0))
                {
                    if (document.DocumentReference == null) validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Document reference must be set when returning an item.", ""));
                    else
                    {
                        // With a reference present, each of the four fields is checked separately,
                        // so a reference with all of them empty or zero gives four errors.
                        if (string.IsNullOrEmpty(document.DocumentReference.DocumentNumber)) validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Document reference document number must be the fiscal receipt number of the official fiscal receipt. Format example: 'DT278425-0001-0000284'.", ""));
                        if (document.DocumentReference.FiscalDocumentNumber <= 0) validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Document reference fiscal document number must be set.", ""));
                        if (document.DocumentReference.ReturnReasonType == null) validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Document reference return reason type must be set.", ""));
                        if (string.IsNullOrEmpty(document.DocumentReference.ReturnReasonText)) validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Document reference return reason text must be set.", ""));
                    }
                }
            }

            return validationErrors;
        }

        /// <summary>
        /// The keys become BulgarianFiscalProperties.SupportedPaymentTypes. The values sort the
        /// types into three integer codes: Cash alone maps to 0, and every other type maps to 1 or
        /// 2. The ReadOnlyDictionary wrapper blocks changes to entries through this field.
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
            { PaymentType.Check, 2 },
            { PaymentType.Loyalty, 2 },
            { PaymentType.CustomerCard, 2 },
            { PaymentType.MultiPurposeVoucher, 2 },
            { PaymentType.PaymentProvider, 2 },
            { PaymentType.SinglePurposeVoucher, 2 }
        });

        /// <summary>
        /// Shared by BulgarianFiscalProperties.SupportedVatDefinitions and TaxFreeVat.
        /// Identifications 1 and 4 both carry 20% and differ only by caption. Identification 3 is
        /// the 0% entry that TaxFreeVat looks up by number, so renumbering it breaks that lookup.
        /// </summary>
        public static readonly ReadOnlyCollection<Model.Vat> SupportedVatDefinitions = new ReadOnlyCollection<Model.Vat>(
            new List<Model.Vat>()
            {
               new Model.Vat()
               {
                     VatIdentification = 1,
                     VatPercents = new List<decimal>() { 20 },
                     Caption = "Standard 20%"
                },
               new Model.Vat()
               {
                     VatIdentification = 2,
                     VatPercents = new List<decimal>() { 9 },
                     Caption = "Reduced 9%"
                },
               new Model.Vat()
               {
                     VatIdentification = 3,
                     VatPercents = new List<decimal>() { 0 },
                     Caption = "No 0%"
                },
               new Model.Vat()
               {
                     VatIdentification = 4,
                     VatPercents = new List<decimal>() { 20 },
                     Caption = "Standard 20% fuel "
                }
            });

        /// <summary>
        /// Maps return reason types to integer codes, and several reasons share a code: UserMistake
        /// and MasterDataWrong both give 0. A reason type not listed here has no code, so looking
        /// it up by indexer throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<ReturnReasonType, int> ReturnReasonTypeDictionary = new Dictionary<ReturnReasonType, int>()
        {
            { ReturnReasonType.UserMistake, 0 },
            { ReturnReasonType.MasterDataWrong, 0 },
            { ReturnReasonType.CustomerComplaint, 1},
            { ReturnReasonType.CustomerReturn, 1},
            { ReturnReasonType.CustomerDiscount, 2}
        };
    }
}
