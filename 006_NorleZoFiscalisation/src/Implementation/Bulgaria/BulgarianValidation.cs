/*
 * Checks a document against Bulgarian rules and gathers every problem as an error instead of
 * stopping at the first one. The checks run one after another and do not depend on each other:
 * unsupported document type, zero-value booking positions, payment types, the '-' quantity unit on
 * fiscal documents, and the reference data required for returns. Supported and fiscal types come
 * from a BulgarianFiscalProperties instance, not from the static tables declared here.
 * ValidateDocument itself does not read those tables.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Bulgaria;

public class BulgarianValidation
{
    /// <summary>
    /// Sorts each payment type into one of three codes: cash is 0, the transfer-like types and None
    /// are 1, and the card, electronic and voucher types are 2. Several types share a code, so a
    /// code cannot be mapped back to a single type.
    /// </summary>
    public static ReadOnlyDictionary<PaymentType, int> SupportedPaymentsMapping = new (new Dictionary<PaymentType, int>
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
    });

    /// <summary>
    /// VAT IDs 1 and 4 both carry 20%, so a lookup by percent alone is ambiguous and has to use
    /// VatIdentification.
    /// </summary>
    public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new(new List<Vat>
    {
        new()
        {
            VatIdentification = 1,
            VatPercent = 20,
            Caption = "Standard 20%"
        },
        new()
        {

            VatIdentification = 2,
            VatPercent = 9,
            Caption = "Reduced 9%"
        },
        new()
        {
            VatIdentification = 3,
            VatPercent = 0,
            Caption = "No 0%"
        },
        new()
        {
            VatIdentification = 4,
            VatPercent = 20,
            Caption = "Standard 20% fuel "
        }

    });

    /// <summary>
    /// Complaints and customer returns map to 1 and a customer discount maps to 2. Every other
    /// reason maps to 0.
    /// </summary>
    public static readonly Dictionary<ReturnReasonType, int> ReturnReasonTypeDictionary = new()
    {
        { ReturnReasonType.UserMistake, 0 },
        { ReturnReasonType.MasterDataWrong, 0 },
        { ReturnReasonType.CustomerComplaint, 1 },
        { ReturnReasonType.CustomerReturn, 1 },
        { ReturnReasonType.CustomerDiscount, 2 },
        { ReturnReasonType.ItemNotInStock, 0 },
        { ReturnReasonType.CustomerDataWrong, 0 },
        { ReturnReasonType.TechnicalMysteryShopping, 0 },
    };

    /// <summary>
    /// An empty result means the document passed. The document is dereferenced directly, so it must
    /// not be null.
    /// </summary>
    public static List<DocumentValidationError> ValidateDocument(Model.Document.Document document)
    {
        var validationErrors = new List<DocumentValidationError>();
        var bulgarian = new BulgarianFiscalProperties();

        if (document.DocumentType.In(bulgarian.NotSupportedDocumentTypes))
        {
            validationErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Header, $"Document type '{document.DocumentType}' not supported."));
        }

        // Audit logs skip the zero-value check. Every other document type fails on any booking
        // position whose gross value is exactly 0, while negative values still pass.
        if (document.DocumentType != DocumentType.AuditLog)
        {
            foreach (var position in document.GetBookingPositions())
            {
                if (position.GrossValue == decimal.Zero)
                {
                    validationErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "Booking position may not have gross value equal 0.", $"PosNr: {position.PositionNumber}"));
                }
            }
        }
        
        // A null payment list is skipped, and an empty list produces no errors.
        if (document.Payments != null)
        {
            foreach (PaymentType? payment in document.Payments.Select(p => p.PaymentType))
            {
                // One error is added for each payment without a type, so two untyped payments give
                // two identical messages.
                if (!payment.HasValue)
                {
                    validationErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Payment, "Payment type must be set for each payment."));
                }
                else if (payment.Value.In(bulgarian.NotSupportedPaymentTypes))
                {
                    validationErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Payment, $"Payment type '{payment}' not supported."));
                }
            }
        }

        if (document.DocumentType.In(bulgarian.FiscalDocumentTypes))
        {
            var items = document.GetItemPositions();
            // GetItemPositions may return null here, and the null-conditional together with '??
            // []' treat that as having no items. A null QuantityUnit gives a null Id, which never
            // matches '-'.
            var validations = items
                ?.Where(w => w.QuantityUnit?.Id == "-")
                .Select(s => new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position, "QuantityUnit '-' is not allowed.", $"PositionNumber: {s.PositionNumber}"));

            foreach (var validation in validations ?? [])
            {
                validationErrors.Add(validation);
            }
        }

        // A document counts as a return when a cancellation item has a negative quantity or gross
        // value, or a cancellation booking has a negative net value. For example, a cancellation
        // item with quantity -1 requires a reference, while a negative item that is not a
        // cancellation does not.
        if (!document.DocumentType.In(DocumentType.EndOfDay))
        {
            if (document.GetItemPositions().Any(a => a.CancellationPosition && (a.Quantity < decimal.Zero || a.GrossValue < decimal.Zero)) ||
                document.GetBookingPositions().Any(a => a.CancellationPosition && a.NetValue < decimal.Zero))
            {
                if (document.DocumentReference == null)
                {
                    validationErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Header, "Document reference must be set when returning an item."));
                }
                else
                {
                    // The Document reference document number must be the fiscal receipt number of the official fiscal receipt (in the 'DT278425-0001-0000284' format)
                    if (string.IsNullOrEmpty(document.DocumentReference.DocumentNumber))
                    {
                        validationErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Header, "Document reference document number must be the fiscal receipt number of the official fiscal receipt. Format example: 'DT278425-0001-0000284'."));
                    }

                    // Zero and negative numbers both count as unset. Each reference field is
                    // checked on its own, so every missing field is reported.
                    if (document.DocumentReference.FiscalDocumentNumber <= 0)
                    {
                        validationErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Header, "Document reference fiscal document number must be set."));
                    }

                    if (document.DocumentReference.ReturnReasonType == null)
                    {
                        validationErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Header, "Document reference return reason type must be set."));
                    }

                    if (string.IsNullOrEmpty(document.DocumentReference.ReturnReasonText))
                    {
                        validationErrors.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Header, "Document reference return reason text must be set."));
                    }
                }
            }
        }

        return validationErrors;
    }
}
