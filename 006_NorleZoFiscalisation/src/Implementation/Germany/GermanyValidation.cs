/*
 * Validates German receipt positions and publishes the table of VAT rates the German
 * implementation accepts. ValidatePosition reports bad data by appending entries to a list the
 * caller owns rather than throwing, so one call can add several errors and warnings and the caller
 * decides what blocks a document. Which checks run depends on the position: item positions get
 * field checks, while other positions that carry a business transaction type are checked only for
 * whether that type is allowed on them. The small factory methods at the end give each entry its
 * error level, document section and a context string naming the position or payment.
 */
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
    public class GermanyValidation
    {
        private static readonly DateTime MaxDateEmpty = new(2199, 12, 31);
        /// <summary>
        /// Each row pairs a VatIdentification with a percentage. Identifications 1 and 2 have
        /// several rows whose ValidFrom and ValidTo windows give the rate in force over time, and a
        /// row without a bound is open on that side. Identifications 5, 6 and 7 all carry 0 percent
        /// and differ only by identification and caption. The collection is read-only, so rows
        /// can't be added or removed at runtime.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new(
            [
                // VatIdentification 1 = Regelbesteuerung 
                new() { VatIdentification = 1, VatPercent = 19, Caption = "Regelsteuersatz", ValidTo = new DateTimeOffset(2020, 6, 30, 0, 0, 0, TimeSpan.Zero) },                
                new() { VatIdentification = 1, VatPercent = 16, Caption = "Regelsteuersatz", ValidFrom = new DateTimeOffset(2020, 7, 1, 0, 0, 0, TimeSpan.Zero), ValidTo = new DateTimeOffset(2020, 12, 31, 0, 0, 0, TimeSpan.Zero) },
                new() { VatIdentification = 1, VatPercent = 19, Caption = "Regelsteuersatz", ValidFrom = new DateTimeOffset(2021, 1, 1, 0, 0, 0, TimeSpan.Zero) },                
                
                // VatIdentification 2 = Ermäßigte Besteuerung
                new() { VatIdentification = 2, VatPercent = 7, Caption = "Ermäßigter Steuersatz", ValidTo = new DateTimeOffset(2020, 6, 30, 0, 0, 0, TimeSpan.Zero) },
                new() { VatIdentification = 2, VatPercent = 5, Caption = "Ermäßigter Steuersatz", ValidFrom = new DateTimeOffset(2020, 7, 1, 0, 0, 0, TimeSpan.Zero), ValidTo = new DateTimeOffset(2021, 6, 30, 0, 0, 0, TimeSpan.Zero) },
                new() { VatIdentification = 2, VatPercent = 7, Caption = "Ermäßigter Steuersatz", ValidFrom = new DateTimeOffset(2021, 1, 1, 0, 0, 0, TimeSpan.Zero) },
                
                // VatIdentification 3 = Durchschnittssatzbesteuerung
                new() { VatIdentification = 3, VatPercent = 10.7M, Caption = "Durchschnittsatz (§ 24 Abs. 1 Nr. 3 UStG) übrige Fälle" },
                
                // VatIdentification 4 = Durchschnittssatzbesteuerung Land- und Forstwirtschaft
                new() { VatIdentification = 4, VatPercent = 5.5M, Caption = "Durchschnittsatz (§ 24 Abs. 1 Nr. 1 UStG)" },
                
                // VatIdentification 5 = Nicht Steuerbar
                new() { VatIdentification = 5, VatPercent = 0, Caption = "Nicht Steuerbar" },
                
                // VatIdentification 6 = Umsatzsteuerfrei
                new() { VatIdentification = 6, VatPercent = 0, Caption = "Umsatzsteuerfrei" },
                
                // 	VatIdentification 7 = UmsatzsteuerNichtErmittelbar
                new() { VatIdentification = 7, VatPercent = 0, Caption = "UmsatzsteuerNichtErmittelbar" },
            ]);

        /// <summary>
        /// Appends to errorList and never clears it, so the results for several positions can
        /// collect in one list; position must not be null. The branches are exclusive. An Item-type
        /// position gets only the item checks. The voucher checks run only for non-Item positions
        /// that implement IBusinessTransactionTypePosition and were not caught by the deposit
        /// check.
        /// </summary>
        public static void ValidatePosition(List<DocumentValidationError> errorList, DocumentPositionBase position)
        {
            if (position.Type == DocumentPositionType.Item)
            {
                // The cast relies on Type being Item only for DocumentPositionItem objects; any
                // other class reporting that Type would throw InvalidCastException here.
                var item = (DocumentPositionItem)position;
                if (String.IsNullOrEmpty(item.ItemCaption))
                {
                    errorList.Add(_GetPositionError("ItemCaption must be set", position.PositionNumber));
                }
                if (String.IsNullOrEmpty(item.ItemId))
                {
                    errorList.Add(_GetPositionError("ItemId must be set", position.PositionNumber));
                }
                // Only exactly zero is rejected; negative quantities pass this check.
                if (item.Quantity == 0)
                {
                    errorList.Add(_GetPositionError("Quantity can't be 0", position.PositionNumber));
                }
                // Items may carry only these six transaction types; any other value is an error
                // whose text names the offending type.
                if (!item.BusinessTransactionType.In(BusinessTransactionType.Revenue, BusinessTransactionType.Tip, BusinessTransactionType.CompanyTip,
                    BusinessTransactionType.DepositOnEmpties, BusinessTransactionType.MultiPurposeVoucher, BusinessTransactionType.SinglePurposeVoucher))
                {
                    errorList.Add(_GetPositionError($"Business transaction type {item.BusinessTransactionType} not allowed on " +
                                                    $"{nameof(DocumentPositionType.Item)}.", position.PositionNumber));
                }
                // The property pattern matches only a non-null string of length 0, so a null GTIN
                // passes and "" is rejected.
                if (item.GTIN is { Length: 0 })
                {
                    errorList.Add(_GetPositionError("GTIN of position must be null or have at least one character.", position.PositionNumber));
                }
                if (item.PositionReference is not null)
                {
                    // A reference is only meaningful on a cancellation position. There it must
                    // name the cancelled document by id and by book date; on any other item it
                    // only earns a warning.
                    if (item.CancellationPosition)
                    {
                        if (String.IsNullOrEmpty(item.PositionReference.DocumentId))
                        {
                            errorList.Add(_GetPositionError($"{nameof(item.PositionReference)}.{nameof(item.PositionReference.DocumentId)} must be set if " +
                                                            $"{nameof(item.CancellationPosition)} is true.", position.PositionNumber));
                        }

                        // Compares the book date with a freshly created default of its own runtime
                        // type, so a value left at its default (for a date struct, its minimum
                        // value) counts as not set.
                        if (item.PositionReference.DocumentBookDate.Equals(Activator.CreateInstance(item.PositionReference.DocumentBookDate.GetType())))
                        {
                            errorList.Add(_GetPositionError($"{nameof(item.PositionReference)}.{nameof(item.PositionReference.DocumentBookDate)} must be set if " +
                                                            $"{nameof(item.CancellationPosition)} is true.", position.PositionNumber));
                        }
                    }
                    else
                    {
                        // Reported at Warning level, so it adds no error-level entry for this
                        // position.
                        errorList.Add(_GetPositionWarning($"{nameof(item.PositionReference)} will be ignored because {nameof(item.CancellationPosition)}" +
                                                          " is false.", position.PositionNumber));
                    }
                }
                // Only an Id of exactly "" is rejected here; a null unit or a null Id passes.
                if (item.QuantityUnit is not null && item.QuantityUnit.Id == String.Empty)
                {
                    errorList.Add(_GetPositionError("Id of quantity unit must be null or string with 1 to 50 characters. Empty string not allowed.", item.PositionNumber));
                }
                // With the null-conditional operator a null ItemGroupId gives a null length and
                // the comparison is false, so only longer strings warn; e.g. 41 characters warns
                // and 40 does not. An over-long value is a warning, not an error.
                if (item.ItemGroupId?.Length > 40)
                {
                    errorList.Add(_GetPositionWarning($"{nameof(item.ItemGroupId)} will be shorten (maxlength = 40)", position.PositionNumber));
                }
                // Same rule for the caption, with a limit of 50 characters.
                if (item.ItemGroupCaption?.Length > 50)
                {
                    errorList.Add(_GetPositionWarning($"{nameof(item.ItemGroupCaption)} will be shorten (maxlength = 50)", position.PositionNumber));
                }
            }
            else if (position is IBusinessTransactionTypePosition { BusinessTransactionType: BusinessTransactionType.DepositOnEmpties } && position is not (DocumentPositionItem or DocumentPositionSubItem))
            {
                // Deposit on empties is reserved for the item and sub-item classes. Any other
                // position class implementing the interface with this type lands here, while
                // Item-type positions never reach this branch because the first branch took them.
                errorList.Add(_GetPositionError($"Business transaction type {nameof(BusinessTransactionType.DepositOnEmpties)} only allowed on {nameof(DocumentPositionType.Item)} or {nameof(DocumentPositionType.SubItem)}.", position.PositionNumber));
            }
            else if (position is IBusinessTransactionTypePosition btTypePosition)
            {
                // Item-type positions were handled above, so among the positions reaching this
                // check only Booking may carry a multi-purpose voucher.
                if (btTypePosition.BusinessTransactionType == BusinessTransactionType.MultiPurposeVoucher &&
                    !btTypePosition.Type.In(DocumentPositionType.Item, DocumentPositionType.Booking))
                {

                    errorList.Add(_GetPositionError($"Business transaction type {nameof(BusinessTransactionType.MultiPurposeVoucher)} only allowed on {nameof(DocumentPositionType.Item)} or {nameof(DocumentPositionType.Booking)}.", position.PositionNumber));
                }
                // Same rule for single-purpose vouchers; a position holds one transaction type, so
                // at most one of these two checks can fire.
                if (btTypePosition.BusinessTransactionType == BusinessTransactionType.SinglePurposeVoucher &&
                    !btTypePosition.Type.In(DocumentPositionType.Item, DocumentPositionType.Booking))
                {

                    errorList.Add(_GetPositionError($"Business transaction type {nameof(BusinessTransactionType.SinglePurposeVoucher)} only allowed on {nameof(DocumentPositionType.Item)} or {nameof(DocumentPositionType.Booking)}.", position.PositionNumber));
                }
            }
        }

        /// <summary>
        /// Header errors have no position or payment to point at, so their context string is empty.
        /// </summary>
        public static DocumentValidationError _GetHeaderError(string text)
        {
            return new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, text, "");
        }


        public static DocumentValidationError _GetPaymentError(string text, string caption, decimal amount)
        {
            // The amount uses format 0.## with the current culture's decimal separator: at most
            // two decimals and trailing zeros dropped, e.g. 12.50 gives "12.5", 3.456 gives "3.46"
            // and 10 gives "10".
            return new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, text, $"Caption: {caption}, Amount: {amount:0.##}");
        }

        /// <summary>
        /// The context text is "PositionNumber: n", e.g. "PositionNumber: 3", so each entry can be
        /// traced back to its position.
        /// </summary>
        public static DocumentValidationError _GetPositionError(string text, int positionNumber)
        {
            return new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, text, $"PositionNumber: {positionNumber}");
        }
        /// <summary>
        /// Same context text as the position error but at Warning level, for findings that don't
        /// invalidate the document.
        /// </summary>
        public static DocumentValidationError _GetPositionWarning(string text, int positionNumber)
        {
            return new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Position, text, $"PositionNumber: {positionNumber}");
        }
    }
}
