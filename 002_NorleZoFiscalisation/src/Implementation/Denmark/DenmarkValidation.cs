/*
 * Holds Denmark-specific rules and lookup tables for fiscal documents. ValidateDocument inspects a
 * document's payments, user and deposit positions, and returns every problem it finds as an error
 * entry instead of stopping at the first one. The static dictionaries translate internal log entry
 * types, line type numbers and payment types into numeric codes. The VAT tables define the two
 * accepted rates and the codes used for them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    /// <summary>
    /// Every member is static, so the class is used without creating an instance.
    /// </summary>
    public class DenmarkValidation
    {
        /// <summary>
        /// Runs the checks in a fixed order and appends their errors to one list, so a document
        /// with a missing user and a bad currency returns two or more entries; an empty list means
        /// the document passed.
        /// </summary>
        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            var errors = new List<DocumentValidationError>();

            // A null or empty payment list skips both payment checks entirely, so a document with
            // no payments raises no payment error here.
            if (document.Payments != null && document.Payments.Count > 0)
            {
                // Enum.TryParse matches the ISO code against the Currencycode member names with
                // exact case by default; a null, empty or unmatched code adds one error per
                // payment, carrying the rejected value.
                errors.AddRange(
                    document.Payments.Where(w => !Enum.TryParse(w.CurrencyIsoCode, out Model.Currencycode _)).
                    Select(s => new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, "Payment currency iso code not supported: '" + s.CurrencyIsoCode + "'")));

                // End-of-day documents are exempt from the terminal reference rule. For other
                // documents PaymentType is read with .Value, so each payment must have a type set,
                // or the Nullable access throws InvalidOperationException.
                if (document.DocumentType != DocumentType.EndOfDay)
                {
                    // Example: a CreditCard payment whose PaymentTerminalReferenceId is null or ""
                    // adds one error, while a Cash payment with no reference adds none.
                    errors.AddRange(
                    document.Payments.Where(w => w.PaymentType.Value.In(PaymentType.EcCard, PaymentType.CreditCard) && string.IsNullOrEmpty(w.PaymentTerminalReferenceId)).
                    Select(s => new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, "PaymentTerminalReferenceId must be set at payment type EcCash and CreditCard")));
                }
            }

            // Each missing user field adds its own header error, so a user lacking all four values
            // produces four entries; a null user produces only the single error in the else
            // branch.
            if (document.User != null)
            {
                if (string.IsNullOrEmpty(document.User.FirstName)) errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "First name of user must be set."));
                if (string.IsNullOrEmpty(document.User.LastName)) errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Last name of user must be set."));
                if (string.IsNullOrEmpty(document.User.Id)) errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Id of user must be set."));
                // DateOfEntry is nullable, so only an absent value fails, and any set date passes.
                if (!document.User.DateOfEntry.HasValue) errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "Date of entry of user must be set."));
            }
            else errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, "User must be set of document."));


            // Deposit-on-empties positions must use VAT identification 2, which
            // SupportedVatDefinitions defines as 0 percent. Example: a deposit position numbered 3
            // with VatIdentification 1 (25 percent) yields an error whose detail reads "Pos: 3".
            if (document.GetBusinessTransactionTypePositions(BusinessTransactionType.DepositOnEmpties).Any(a => a.VatIdentification != 2))
            {
                errors.AddRange(
                    document.GetBusinessTransactionTypePositions(BusinessTransactionType.DepositOnEmpties).Where(w => w.VatIdentification != 2).
                    Select(s => new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "Position with business transaction type DepositOnEmpties must not have tax value", $"Pos: {s.PositionNumber}")));
            }
            return errors;
        }

        /// <summary>
        /// Log entry types map to five-digit event codes in the 13xxx range; 13020 and 13025 are
        /// not assigned, and Other falls back to 13999. Indexing with a type that is absent from
        /// this table throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<LogEntryType, string> EventCodeMapping = new Dictionary<LogEntryType, string>()
        {
            {LogEntryType.ApplicationStart, "13001"},
            {LogEntryType.ApplicationShutDown, "13002"},
            {LogEntryType.UserLogin, "13003"},
            {LogEntryType.UserLogout, "13004"},
            {LogEntryType.DrawerOpen, "13005"},
            {LogEntryType.DrawerClose, "13006"},
            {LogEntryType.ApplicationUpdate, "13007"},
            {LogEntryType.FiscalReportClosingDay, "13008"},
            {LogEntryType.FiscalPeriodClosingDay, "13009"},
            {LogEntryType.DocumentSuspend, "13010"},
            {LogEntryType.DocumentResume, "13011"},
            {LogEntryType.DocumentTypeSales, "13012"},
            {LogEntryType.DocumentTypeReturn, "13013"},
            {LogEntryType.DocumentReprintOther, "13014"},
            {LogEntryType.DocumentTypeProforma, "13015"},
            {LogEntryType.DocumentTypeDelivery, "13016"},
            {LogEntryType.DocumentTypeTraining, "13017"},
            {LogEntryType.DocumentTypeOther, "13018"},
            {LogEntryType.DocumentTypeWithDrawal, "13019"},
            {LogEntryType.MasterDataItemPriceChange, "13021"},
            {LogEntryType.MasterDataItemPriceLookup, "13022"},
            {LogEntryType.DocumentTrainingModeOn, "13023"},
            {LogEntryType.DocumentTrainingModeOff, "13024"},
            {LogEntryType.ApplicationEmergencyModeOn, "13026"},
            {LogEntryType.ApplicationEmergencyModeOff, "13027"},
            {LogEntryType.DocumentTypeVoid, "13028"},
            {LogEntryType.Other, "13999"}
        };

        /// <summary>
        /// Keys are line type numbers grouped by hundreds: 0–1 items, 100–101 sub-items, 200 text,
        /// 300–309 bookings, 900 subtotal and 1000 total. The second value is null for lines that
        /// carry no business transaction, and DepositOnEmpties appears under three keys (1, 101 and
        /// 307), one for each position type.
        /// </summary>
        public static Dictionary<int, (DocumentPositionType, BusinessTransactionType?)> LineTypeMapping = new Dictionary<int, (DocumentPositionType, BusinessTransactionType?)>()
        {
            {0, (DocumentPositionType.Item, BusinessTransactionType.Revenue)},
            {1, (DocumentPositionType.Item, BusinessTransactionType.DepositOnEmpties)},
            {100, (DocumentPositionType.SubItem, BusinessTransactionType.Revenue)},
            {101, (DocumentPositionType.SubItem, BusinessTransactionType.DepositOnEmpties)},
            {200, (DocumentPositionType.Text, null)},
            {300, (DocumentPositionType.Booking, BusinessTransactionType.MultiPurposeVoucher) },
            {301, (DocumentPositionType.Booking, BusinessTransactionType.SinglePurposeVoucher) },
            {302, (DocumentPositionType.Booking, BusinessTransactionType.MoneyTransfer) },
            {303, (DocumentPositionType.Booking, BusinessTransactionType.PayIn) },
            {304, (DocumentPositionType.Booking, BusinessTransactionType.PayOut) },
            {305, (DocumentPositionType.Booking, BusinessTransactionType.CashDifference) },
            {306, (DocumentPositionType.Booking, BusinessTransactionType.Deposit) },
            {307, (DocumentPositionType.Booking, BusinessTransactionType.DepositOnEmpties) },
            {308, (DocumentPositionType.Booking, BusinessTransactionType.Tip) },
            {309, (DocumentPositionType.Booking, BusinessTransactionType.CompanyTip) },
            {900, (DocumentPositionType.SubTotal, null) },
            {1000, (DocumentPositionType.Total, null) }
        };

        /// <summary>
        /// Payment types map to 12xxx codes. MultiPurposeVoucher and SinglePurposeVoucher both give
        /// 12005, and NoCash, Deposit, None and PaymentProvider all collapse to 12999, so a code
        /// cannot be mapped back to a single payment type.
        /// </summary>
        public static Dictionary<PaymentType, string> PaymentTypeMapping = new Dictionary<PaymentType, string>()
        {
            { PaymentType.Cash, "12001" },
            { PaymentType.EcCard, "12002" },
            { PaymentType.CreditCard, "12003" },
            { PaymentType.MultiPurposeVoucher, "12005" },
            { PaymentType.SinglePurposeVoucher, "12005" },
            { PaymentType.CustomerCard, "12006" },
            { PaymentType.Loyalty, "12007" },
            { PaymentType.Check, "12009" },
            { PaymentType.CreditNote, "12010" },
            { PaymentType.MobilePhoneApps, "12011" },
            { PaymentType.BankAccount, "12004" },
            { PaymentType.NoCash, "12999" },
            { PaymentType.Deposit, "12999" },
            { PaymentType.None, "12999" },
            { PaymentType.PaymentProvider, "12999" }
        };

        /// <summary>
        /// Only these two rates are listed: identification 1 at 25 percent and identification 2 at
        /// 0 percent. The identifications are the keys of StandardVatCodeDictionary and include the
        /// value that ValidateDocument demands on deposit positions.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(
            new List<Vat>
            {
                new Vat
                {
                    // Identification 1 is sent to the service as code 1, but identification 2 is
                    // sent as code 0, so for the zero rate the input and output numbers differ.
                    VatIdentification = 1,
                    VatPercents = new List<decimal>()
                    {
                        25
                    },
                    Caption = "Momssats 25 %"
                },
                new Vat
                {
                    VatIdentification = 2,
                    VatPercents = new List<decimal>()
                    {
                        0
                    },
                    Caption = "Momssats 0 %"
                }
            });

        /// <summary>
        /// key is input from cash register, value is output to online fiscal service
        /// </summary>
        public static readonly ReadOnlyDictionary<int, int> StandardVatCodeDictionary = new ReadOnlyDictionary<int, int>(
            new Dictionary<int, int>()
            {
                {1, 1}, //25%
                {2, 0} //0%
            });
    }
}
