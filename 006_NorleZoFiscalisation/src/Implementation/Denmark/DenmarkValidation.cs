/*
 * Holds Denmark-specific rules and lookup tables for fiscal documents. ValidateDocument checks a
 * document's header and positions and collects every problem as a DocumentValidationError rather
 * than stopping at the first, so the caller receives the full list, which is empty when the
 * document passes. The static tables translate internal values into Danish codes: audit-log entry
 * types to event codes, numeric line types to position kinds and business transaction types, and
 * payment types to payment codes. The VAT definitions fix the two rates that the deposit rule
 * depends on.
 */
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Fiscalisation.Implementation.Shared;

namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    public class DenmarkValidation
    {
        /// <summary>
        /// Checks run in a fixed order (user, partner, then deposit positions), and each failing
        /// check appends its own error, so a user missing both names yields two header errors.
        /// </summary>
        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            var validationErrors = new List<DocumentValidationError>();

            // Header

            if (document.User is not null)
            {
                if (string.IsNullOrEmpty(document.User.FirstName))
                {
                    validationErrors.Add(new DocumentValidationError(ErrorLevel.Error,
                                                             DocumentLevel.Header,
                                                             "First name of user must be set."));
                }
                if (string.IsNullOrEmpty(document.User.LastName))
                {
                    validationErrors.Add(new DocumentValidationError(ErrorLevel.Error,
                                                             DocumentLevel.Header,
                                                             "Last name of user must be set."));
                }
                if (string.IsNullOrEmpty(document.User.Id))
                {
                    validationErrors.Add(new DocumentValidationError(ErrorLevel.Error,
                                                             DocumentLevel.Header,
                                                             "Id of user must be set."));
                }
                if (document.User.DateOfEntry is null)
                {
                    validationErrors.Add(new DocumentValidationError(ErrorLevel.Error,
                                                             DocumentLevel.Header,
                                                             "Date of entry of user must be set."));
                }
            }
            else
            {
                validationErrors.Add(new DocumentValidationError(ErrorLevel.Error,
                                                         DocumentLevel.Header,
                                                         "User must be set of document."));
            }

            // The partner is optional: a null partner adds no error, unlike a null user.
            if (document.Partner is not null)
            {
                // An empty ID is reported only as missing, and the length check runs only for
                // non-empty IDs, so each ID yields at most one error; for example, a 37-character
                // ID gives one length error.
                if (string.IsNullOrEmpty(document.Partner.Id))
                {
                    validationErrors.Add(new DocumentValidationError(ErrorLevel.Error,
                                                             DocumentLevel.Header,
                                                             "ID of Partner must be set."));
                }
                else if (document.Partner.Id.Length > 36)
                {
                    validationErrors.Add(new DocumentValidationError(ErrorLevel.Error,
                                                           DocumentLevel.Header,
                                                           "Partner ID must not contain more than 36 characters."));
                }

                // A null or empty caption is allowed; only a caption of 101 or more characters
                // fails.
                if (!string.IsNullOrEmpty(document.Partner.Caption) && document.Partner.Caption.Length > 100)
                {
                    validationErrors.Add(new DocumentValidationError(ErrorLevel.Error,
                                                         DocumentLevel.Header,
                                                         "Partner caption must not contain more than 100 characters."));
                }
            }

            // Deposit-on-empties positions must carry VAT identification 2, which is the 0 % rate
            // in SupportedVatDefinitions. A null position list is treated as empty, so documents
            // without such positions pass.
            if ((document.GetBusinessTransactionTypePositions(BusinessTransactionType.DepositOnEmpties) ?? []).Any(a => a.VatIdentification != 2))
            {
                // Adds one error per offending position, tagged with its position number. For
                // example, positions 3 (identification 1) and 5 (identification 2) yield a single
                // error with the detail "Pos: 3".
                validationErrors.AddRange((document.GetBusinessTransactionTypePositions(BusinessTransactionType.DepositOnEmpties) ?? [])
                    .Where(w => w.VatIdentification != 2)
                    .Select(s => new DocumentValidationError(ErrorLevel.Error,
                                            DocumentLevel.Position,
                                            "Position with business transaction type DepositOnEmpties must not have tax value",
                                            $"Pos: {s.PositionNumber}")));
            }

            return validationErrors;
        }

        /// <summary>
        /// Maps audit-log entry types to Danish event codes. Every code carries the 13 prefix,
        /// 13020 and 13025 are not assigned, and Other falls back to 13999; entry types not listed
        /// have no code in this table.
        /// </summary>
        public static Dictionary<LogEntryType, string> EventCodeMapping = new()
        {
            { LogEntryType.ApplicationStart, "13001" },
            { LogEntryType.ApplicationShutDown, "13002" },
            { LogEntryType.UserLogin, "13003" },
            { LogEntryType.UserLogout, "13004" },
            { LogEntryType.DrawerOpen, "13005" },
            { LogEntryType.DrawerClose, "13006" },
            { LogEntryType.ApplicationUpdate, "13007" },
            { LogEntryType.FiscalReportClosingDay, "13008" },
            { LogEntryType.FiscalPeriodClosingDay, "13009" },
            { LogEntryType.DocumentSuspend, "13010" },
            { LogEntryType.DocumentResume, "13011" },
            { LogEntryType.DocumentTypeSales, "13012" },
            { LogEntryType.DocumentTypeReturn, "13013" },
            { LogEntryType.DocumentReprintOther, "13014" },
            { LogEntryType.DocumentTypeProforma, "13015" },
            { LogEntryType.DocumentTypeDelivery, "13016" },
            { LogEntryType.DocumentTypeTraining, "13017" },
            { LogEntryType.DocumentTypeOther, "13018" },
            { LogEntryType.DocumentTypeWithDrawal, "13019" },
            { LogEntryType.MasterDataItemPriceChange, "13021" },
            { LogEntryType.MasterDataItemPriceLookup, "13022" },
            { LogEntryType.DocumentTrainingModeOn, "13023" },
            { LogEntryType.DocumentTrainingModeOff, "13024" },
            { LogEntryType.ApplicationEmergencyModeOn, "13026" },
            { LogEntryType.ApplicationEmergencyModeOff, "13027" },
            { LogEntryType.DocumentTypeVoid, "13028" },
            { LogEntryType.Other, "13999" }
        };

        /// <summary>
        /// Maps numeric line-type codes to a position kind and a business transaction type. The
        /// hundreds select the kind (0 item, 100 sub-item, 200 text, 300 booking, 900 subtotal,
        /// 1000 total), and the units select the transaction type, so 101 is a sub-item deposit on
        /// empties. Text, subtotal and total lines carry no transaction type.
        /// </summary>
        public static Dictionary<int, (DocumentPositionType DocumentPositionType, BusinessTransactionType? BusinessTransactionType)> LineTypeMapping = new()
        {
            { 0, (DocumentPositionType.Item, BusinessTransactionType.Revenue) },
            { 1, (DocumentPositionType.Item, BusinessTransactionType.DepositOnEmpties) },

            { 100, (DocumentPositionType.SubItem, BusinessTransactionType.Revenue) },
            { 101, (DocumentPositionType.SubItem, BusinessTransactionType.DepositOnEmpties) },

            { 200, (DocumentPositionType.Text, null) },

            { 300, (DocumentPositionType.Booking, BusinessTransactionType.MultiPurposeVoucher) },
            { 301, (DocumentPositionType.Booking, BusinessTransactionType.SinglePurposeVoucher) },
            { 302, (DocumentPositionType.Booking, BusinessTransactionType.MoneyTransfer) },
            { 303, (DocumentPositionType.Booking, BusinessTransactionType.PayIn) },
            { 304, (DocumentPositionType.Booking, BusinessTransactionType.PayOut) },
            { 305, (DocumentPositionType.Booking, BusinessTransactionType.CashDifference) },
            { 306, (DocumentPositionType.Booking, BusinessTransactionType.Deposit) },
            { 307, (DocumentPositionType.Booking, BusinessTransactionType.DepositOnEmpties) },
            { 308, (DocumentPositionType.Booking, BusinessTransactionType.Tip) },
            { 309, (DocumentPositionType.Booking, BusinessTransactionType.CompanyTip) },

            { 900, (DocumentPositionType.SubTotal, null) },
            { 1000, (DocumentPositionType.Total, null) },
        };

        /// <summary>
        /// Maps payment types to Danish payment codes with the 12 prefix. The mapping is
        /// many-to-one: both voucher kinds share 12005, and NoCash, Deposit, None and
        /// PaymentProvider all map to 12999, so a code cannot be turned back into a single payment
        /// type.
        /// </summary>
        public static Dictionary<PaymentType, string> PaymentTypeMapping = new()
        {
            { PaymentType.Cash, "12001" },
            { PaymentType.EcCard, "12002" },
            { PaymentType.CreditCard, "12003" },
            { PaymentType.MultiPurposeVoucher, "12005" },
            { PaymentType.SinglePurposeVoucher, "12005" },
            { PaymentType.CustomerCard, "12006" },
            { PaymentType.Loyalty, "12007" },
            { PaymentType.Cheque, "12009" },
            { PaymentType.CreditNote, "12010" },
            { PaymentType.MobilePhoneApps, "12011" },
            { PaymentType.BankAccount, "12004" },
            { PaymentType.NoCash, "12999" },
            { PaymentType.Deposit, "12999" },
            { PaymentType.None, "12999" },
            { PaymentType.PaymentProvider, "12999" },
        };

        /// <summary>
        /// Lists the only two VAT rates offered for Denmark, in a read-only collection:
        /// identification 1 at 25 % and identification 2 at 0 %. ValidateDocument relies on
        /// identification 2 being the zero rate for deposit positions.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new(
        [
                new() {
                    VatIdentification = 1,
                    VatPercent = 25,
                    Caption = "Momssats 25 %",
                },
                new() {
                    VatIdentification = 2,
                    VatPercent = 0,
                    Caption = "Momssats 0 %",
                }
        ]);

        /// <summary>
        /// Keyed by the same VAT identifications as SupportedVatDefinitions. The wrapper is built
        /// over an inline dictionary that nothing else references, so no code can add or change
        /// entries.
        /// </summary>
        public static readonly ReadOnlyDictionary<int, int> StandardVatCodeDictionary = new(new Dictionary<int, int>
        {
            { 1, 1 }, // standard rate 25 %
            { 2, 0 }, // 0 %
        });
    }
}
