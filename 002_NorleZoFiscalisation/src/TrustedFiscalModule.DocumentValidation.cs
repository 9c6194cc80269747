/*
 * Validates a document before fiscal processing and returns every error and warning it finds,
 * while throwing for a few conditions that stop validation outright. The method first binds the
 * document to the fiscal client and may run automatic VAT calculation, so every later check sees
 * the updated values. It then adds findings from audit-log rules, the fiscal client check, the
 * document's own Validate, payment rules, the country module's ValidateDocument and country
 * properties such as document types, time zone, surcharges and training mode. After that it checks
 * VAT definitions by date for each position, then paragon fields and printer capabilities. Last,
 * it compares the book date with stored documents, logs the list and returns it.
 */
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation
{
    public sealed partial class TrustedFiscalModule : TrustedFiscalModuleBase, IDisposable
    {
        /// <summary>
        /// Full document validation.
        /// </summary>
        /// <param name="document"><see cref="Document"/></param>
        public List<DocumentValidationError> ValidateDocument(Document document, bool cancelledDocument = false, bool reprintDocument = false, ReprintType? reprintType = null)
        {
            // A null document throws at once, before any state on the document or client is
            // touched.
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            // Only cancelledDocument is written to the document; reprintDocument is only passed on
            // to the country module's ValidateDocument further down.
            if (cancelledDocument && reprintDocument)
            {
                throw new ArgumentException($"It is not allowed to use {nameof(cancelledDocument)} and {nameof(reprintDocument)} = true at the same call.");
            }

            // The flag is written onto the caller's document before any check runs, so the
            // document keeps it even if validation throws later.
            document.CancelledDocument = cancelledDocument;

            // An empty client id is a hard failure, not a validation entry, so the caller gets an
            // exception instead of a list.
            if (document.UniqueClientId == Guid.Empty)
                throw new InvalidOperationException("UniqueClientId may not be empty.");

            // The document must belong to this module's client; a mismatch throws rather than
            // being reported.
            if (document.UniqueClientId != Client.UniqueClientId)
                throw new InvalidOperationException("Unique clientId of document does not match fiscal client guid.");

            // The client is attached before the fiscal client and country module checks below,
            // which receive the document.
            document.FiscalClient = Client;

            // VAT is filled in before any VAT check, so the percentage and gross/net rules below
            // judge calculated values, not the raw input; audit logs are never recalculated.
            if(document.AutomaticVatCalculation != AutomaticVatCalculation.NoCalculation && document.DocumentType != DocumentType.AuditLog)
                _AutomaticVatCalculation(document);

            // Collects every non-fatal finding in the order the checks run; throwing paths further
            // down discard it.
            var validationErrors = new List<DocumentValidationError>();

            // An audit-log document carries no payments or positions; either one present gives an
            // error, and the audit-log rules run on top.
            if (document.DocumentType == DocumentType.AuditLog)
            {
                if (document.Payments != null && document.Payments.Count > 0)
                    validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, "AuditLog documents are not allowed to have payments", ""));

                if (document.Positions != null && document.Positions.Count > 0)
                    validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, "AuditLog documents are not allowed to have positions", ""));

                // The document is wrapped as an AuditLogEntry, and each result keeps its level,
                // text and source but is tagged DocumentLevel.Payment.
                validationErrors.AddRange(ValidateAuditLog(new AuditLogEntry(document))
                    .Select(v => new DocumentValidationError(v.ErrorLevel, DocumentLevel.Payment, v.ErrorText, v.ErrorSource)));
            }

            // Fiscal client findings are added for every document type, audit logs included.
            validationErrors.AddRange(_fiscalModule.ValidateFiscalClient(document));

            // The document's own structural checks; their results are appended unchanged.
            validationErrors.AddRange(document.Validate(false));

            // With SimpleCashPointClosing, each payment needs a PaymentType and a non-empty
            // UniqueReadablePaymentIdentifier; the serialized payment is the error source, so the
            // entry identifies which payment failed.
            if (Client.SimpleCashPointClosing && document.Payments != null)
            {
                // Check if PaymentType is set for all payments:
                validationErrors.AddRange(document.Payments.Where(w => !w.PaymentType.HasValue).Select(s => new DocumentValidationError(
                    ErrorLevel.Error, DocumentLevel.Payment, "Missing PaymentType.", JsonConvert.SerializeObject(s))));

                // Check if UniqueReadablePaymentIdentifier is set for all payments:
                validationErrors.AddRange(document.Payments.Where(w => String.IsNullOrEmpty(w.UniqueReadablePaymentIdentifier)).Select(s => new DocumentValidationError(
                    ErrorLevel.Error, DocumentLevel.Payment, "Missing UniqueReadablePaymentIdentifier.", JsonConvert.SerializeObject(s))));
            }

            // Country-specific payment checks are skipped entirely without fiscalisation.
            if (document.Payments != null && GetFiscalCountryProperties().FiscalCountry != FiscalCountry.NoFiscalisation)
            {
                // Supported payment types are read once and reused for every payment in the loop.
                var supportedPaymentTypes = GetFiscalCountryProperties().SupportedPaymentTypes;

                foreach (var payment in document.Payments)
                {
                    // A payment without a type gets this error. With SimpleCashPointClosing the
                    // same payment has already been reported once above, so it appears twice.
                    if (payment != null && payment.PaymentType == null)
                    {
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, "PaymentType must not be null.", ""));
                    }
                    else
                    {
                        // A type outside the country's supported list is an error, except on
                        // String documents, which may carry any type.
                        if (payment != null && !supportedPaymentTypes.Contains(payment.PaymentType.Value) && document.DocumentType != DocumentType.String)
                            validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, $"{nameof(DocumentPayment.PaymentType)} {payment.PaymentType} not supported for this country.", JsonConvert.SerializeObject(payment.PaymentType)));

                        // Storno, Storno1 and StringCancelling documents skip the overpayment rule
                        // completely.
                        if (document.DocumentType != DocumentType.Storno &&
                            document.DocumentType != DocumentType.Storno1 &&
                            document.DocumentType != DocumentType.StringCancelling)
                        {
                            // The overpayment rule applies only to payment types the country lists
                            // in OverpaymentNotAllowed.
                            if (GetFiscalCountryProperties().OverpaymentNotAllowed.Contains(payment.PaymentType.Value))
                            {
                                // The gross total is taken before any payment is compared with it.
                                var documentTotalGross = document.GetTotalGrossAmount();
                                // Rounding is summed only from DocumentPositionTotal positions.
                                var roundingDifference = document.Positions.Where(w => w is DocumentPositionTotal)?.Cast<DocumentPositionTotal>()?.Sum(s => s.Rounding);
                                // Gross plus rounding is the amount payments are measured against;
                                // if the combined value is null, it becomes 0. Example: total
                                // 10.02 with rounding -0.02 gives 10.00.
                                var documentGross = (documentTotalGross + roundingDifference).GetValueOrDefault();

                                // The sign is flipped for negative documents so one comparison
                                // covers sales and refunds. Example: gross -20 and payment -25
                                // become 25 > 20, an overpayment; payment -15 becomes 15 > 20,
                                // which passes.
                                var multiplier = documentGross < 0 ? -1 : 1;

                                // The first test is whether this single payment alone exceeds the
                                // document amount.
                                if (payment.Amount * multiplier > documentGross * multiplier)
                                {
                                    // String and Final documents tolerate one large payment if the
                                    // sum of all payments stays within the gross. Example: gross
                                    // 20 with payments 30 and -10 sums to 20, so no error; any
                                    // other document type fails on the 30 alone.
                                    if ((document.DocumentType != DocumentType.String && document.DocumentType != DocumentType.Final) ||
                                        document.Payments.Sum(s => s.Amount * multiplier) > documentGross * multiplier)
                                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment,
                                            $"Overpayment for {nameof(DocumentPayment.PaymentType)} {payment.PaymentType} not allowed in this country.", JsonConvert.SerializeObject(payment.PaymentType)));
                                }
                            }
                        }
                    }

                    // Card data print:
                    if (payment != null && payment.CardData != null && _fiscalModule?.CountryProperties.PrinterSupportsPrintCardData != null && _fiscalModule?.CountryProperties.PrinterSupportsPrintCardData == false)
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Payment, "Print of card data is not supported in this country.", ""));
                }
            }

            // Country-module document validation runs for every country, including no fiscalisation.
            validationErrors.AddRange(_fiscalModule.ValidateDocument(document, reprintDocument));
            // Business transaction types are gathered from every position that has one; audit logs
            // give an empty list because they have no positions.
            var positions = document.DocumentType != DocumentType.AuditLog ?
                    new List<BusinessTransactionType>(document.Positions.Where(w => w is IBusinessTransactionTypePosition).Cast<IBusinessTransactionTypePosition>().Select(s => s.BusinessTransactionType)) :
                    new List<BusinessTransactionType>();

            // The country checks that follow run only when country properties exist and
            // fiscalisation is active.
            if (_fiscalModule?.CountryProperties != null && _fiscalModule.CountryProperties.FiscalCountry != FiscalCountry.NoFiscalisation)
            {
                // The document type must appear in the country's SupportedDocumentTypes.
                if (!document.DocumentType.In(_fiscalModule.CountryProperties.SupportedDocumentTypes))
                    validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, $"Document type {document.DocumentType} not supported.", ""));

                // Intersect returns distinct values, so each unsupported type is reported once,
                // however many positions use it.
                validationErrors.AddRange(positions.Intersect(_fiscalModule?.CountryProperties.NotSupportedBusinessTransactionTypes)
                    .Select(s => new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, $"Business transaction type '{s}' not supported.", "")));

                if (document.DocumentType != DocumentType.AuditLog)
                {
                    // Without surcharges, a discount's absolute value may not exceed its absolute
                    // base. Absolute values make the sign irrelevant: base 10 with value -12 is an
                    // error, and value -8 passes.
                    if (!_fiscalModule.CountryProperties.SurchargesPossible)
                    {
                        foreach (var position in document.Positions)
                        {
                            if (position is IDiscountablePosition discount && Math.Abs(discount.Value) > Math.Abs(discount.BaseValue))
                                validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "Surcharges are not possible, Basevalue is greater value.", $"PosNr.: {position.PositionNumber}"));
                        }
                    }
                }

                // RequiredTimeZone holds a system time zone id; FindSystemTimeZoneById throws if
                // the id is unknown on this machine.
                if (!String.IsNullOrEmpty(_fiscalModule.CountryProperties.RequiredTimeZone))
                {
                    // The resolved zone is used both for the clock comparison and for the three
                    // date offset checks below.
                    var requiredTimeZone = TimeZoneInfo.FindSystemTimeZoneById(_fiscalModule.CountryProperties.RequiredTimeZone);
                    // Local wall time is converted into the required zone, and only the hour and
                    // minute are compared.
                    var now = DateTime.Now;
                    var convertedTime = TimeZoneInfo.ConvertTime(now, requiredTimeZone);

                    // A difference means the machine runs in another zone. Example: local 10:00
                    // converts to 11:00 in a zone one hour ahead, so an error. .NET caches the
                    // local zone per process, so a changed setting may not show until restart.
                    if (convertedTime.Hour != now.Hour || convertedTime.Minute != now.Minute)
                    {
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position,
                            $"Time zone on local client must be set to '{_fiscalModule.CountryProperties.RequiredTimeZone}'. (consider restart after change)", ""));
                    }
                    // Only an explicit false adds an error; any other result is accepted.
                    if (IsOffsetValidForTimeZone(document?.CreateDate, requiredTimeZone) == false)
                    {
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position,
                            $"Create date must be in time zone '{_fiscalModule.CountryProperties.RequiredTimeZone}'.", ""));
                    }

                    // The book date gets the same offset check as the create date.
                    if (IsOffsetValidForTimeZone(document?.BookDate, requiredTimeZone) == false)
                    {
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position,
                            $"Book date must be in time zone '{_fiscalModule.CountryProperties.RequiredTimeZone}'.", ""));
                    }

                    // A missing user passes a null date to the offset check.
                    if (IsOffsetValidForTimeZone(document?.User?.DateOfEntry, requiredTimeZone) == false)
                    {
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position,
                            $"User date of entry must be in time zone '{_fiscalModule.CountryProperties.RequiredTimeZone}'.", ""));
                    }
                }

                // Training documents are rejected when the country disallows training mode.
                if (!_fiscalModule.CountryProperties.TrainingModeAllowed && document.IsTraining)
                    validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "Training receipt not allowed in this country.", ""));
            }

            // A document reference needs a real book date, because cancellation VAT checks below
            // read it.
            if (document.DocumentReference != null)
            {
                // DateTimeOffset.MinValue marks the reference book date as not set.
                if (document.DocumentReference.DocumentBookDate == DateTimeOffset.MinValue)
                    validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Document reference document book date must be set.", ""));
            }

            // By default VAT definitions are matched against the wall-clock book date; DateTime
            // drops the offset.
            DateTime validationDate = document.BookDate.DateTime;

            // Create Vat validation date if needed the book date of the original document.
            if (document.CancellationDocument && document.DocumentReference != null)
            {
                // A cancellation document is checked against the VAT rules that applied to the
                // original document's book date. If that date is unset, it falls back to the
                // document's own book date.
                validationDate = document.DocumentReference.DocumentBookDate == DateTimeOffset.MinValue ? document.BookDate.DateTime : document.DocumentReference.DocumentBookDate.DateTime;
            }

            // VAT and position checks are skipped for audit logs, which have no positions.
            if (document.DocumentType != DocumentType.AuditLog)
            {
                // Check VAT type/percentage combination
                foreach (var position in document.Positions)
                {
                    // Only positions with a business transaction type carry VAT fields, so other
                    // positions skip this block.
                    if (position is IBusinessTransactionTypePosition vatPosition)
                    {
                        // Only DocumentPositionItem can request sub-item VAT calculation; every
                        // other position counts as false.
                        var useSubItemVatCalculation = (position as DocumentPositionItem)?.UseSubItemVatCalculation ?? false;

                        // VAT identification 0 means no VAT, so percent and tax must be 0 and
                        // gross must equal net. The three checks are skipped when sub-items carry
                        // the VAT.
                        if (vatPosition.VatIdentification == 0 && vatPosition.VatPercent != 0 && !useSubItemVatCalculation)
                            validationErrors.Add(_GetPositionValidationError("Vat identification with value 0 cannot have vat percent with value not 0.", position.PositionNumber));

                        // Any tax value on identification 0 is an error unless sub-items carry the
                        // VAT.
                        if (vatPosition.VatIdentification == 0 && vatPosition.TaxValue != 0 && !useSubItemVatCalculation)
                            validationErrors.Add(_GetPositionValidationError("Vat identification with value 0 cannot have tax value with value not 0.", position.PositionNumber));

                        // With identification 0, gross and net must be equal unless sub-items
                        // carry the VAT.
                        if (vatPosition.VatIdentification == 0 && vatPosition.GrossValue != vatPosition.NetValue && !useSubItemVatCalculation)
                            validationErrors.Add(_GetPositionValidationError("Vat identification with value 0 cannot have net value with another value then gross value.", position.PositionNumber));

                        // Checks against the country's VAT definitions run only when fiscalisation
                        // is active.
                        if (_fiscalModule.CountryProperties.FiscalCountry != FiscalCountry.NoFiscalisation)
                        {
                            // The identification must appear in at least one supported definition,
                            // on any date, to reach the date-based checks.
                            if (GetFiscalCountryProperties().SupportedVatDefinitions.Count(c => c.VatIdentification == vatPosition.VatIdentification) > 0)
                            {
                                // Each position starts from the document's validation date, using
                                // only the date part.
                                var dateToValidate = validationDate.Date;

                                // A cancellation position that refers to another document is
                                // checked against that document's book date instead.
                                if (position.CancellationPosition && position.PositionReference != null)
                                {
                                    // If the referenced book date is unset, the document's own
                                    // book date is used.
                                    dateToValidate = position.PositionReference.DocumentBookDate == DateTimeOffset.MinValue ? document.BookDate.DateTime : position.PositionReference.DocumentBookDate.Date;
                                }

                                // A definition counts only if the date lies in its range; both
                                // ends are inclusive and only dates are compared, so a definition
                                // still applies on its ValidTo day.
                                var validVatDefinitions = GetFiscalCountryProperties().SupportedVatDefinitions
                                    .Where(f =>
                                        f.VatIdentification == vatPosition.VatIdentification
                                        && dateToValidate.Date >= f.ValidFrom.Date
                                        && dateToValidate.Date <= f.ValidTo.Date)
                                    .ToList();

                                // Definitions exist for this identification on this date, so the
                                // percentages are checked next.
                                if (validVatDefinitions.Count > 0)
                                {
                                    // There is an error only when not every matching definition
                                    // skips percentage validation and none matches both VatPercent
                                    // and VatPercent2. Example: definitions 19/0 and 7/0 with a
                                    // position at 16/0 gives an error listing both.
                                    if (!validVatDefinitions.All(v => v.SkipVatPercentageValidation) && !validVatDefinitions.Any(v =>
                                        v.VatPercent == vatPosition.VatPercent
                                        && v.VatPercent2 == vatPosition.VatPercent2))
                                    {
                                        // The message lists every definition valid on the date, so
                                        // the caller can see the accepted percentages.
                                        validationErrors.Add(_GetPositionValidationError($"VatIdentification with number {vatPosition.VatIdentification} has incorrect percentage of {vatPosition.VatPercent} and percentage2 {vatPosition.VatPercent2:0.00}. Correct percentage are {string.Join(",", validVatDefinitions.Select(d => d.ToString()))}", position.PositionNumber));
                                    }
                                }
                                else
                                {
                                    // The identification exists but no definition covers this
                                    // date; the list is empty here, so the listed correct
                                    // percentages are always empty.
                                    validationErrors.Add(_GetPositionValidationError($"Vat identification with number {vatPosition.VatIdentification} and percentage {vatPosition.VatPercent:0.00} and percentage2 {vatPosition.VatPercent2:0.00} is not supported at date {dateToValidate}. Correct percentage are ({string.Join(",", validVatDefinitions.Select(d => d.ToString()))})", position.PositionNumber));
                                }

                                // A zero percent allows no tax, whatever the identification,
                                // unless sub-items carry the VAT.
                                if (vatPosition.VatPercent == 0 && vatPosition.TaxValue != 0 && !useSubItemVatCalculation)
                                    validationErrors.Add(_GetPositionValidationError("Vat having VatPercent with value 0 cannot have tax value with value not 0.", position.PositionNumber));

                                // A zero percent requires gross to equal net unless sub-items
                                // carry the VAT.
                                if (vatPosition.VatPercent == 0 && vatPosition.GrossValue != vatPosition.NetValue && !useSubItemVatCalculation)
                                    validationErrors.Add(_GetPositionValidationError("Vat is 0 percent, thus net value cannot differ from gross value.", position.PositionNumber));
                            }
                            else if (vatPosition.VatIdentification == 0 && useSubItemVatCalculation)
                            {
                                // Identification 0 is accepted with sub-item calculation, but only
                                // if the item really has sub-items.
                                var documentItem = vatPosition as DocumentPositionItem;
                                // Both a null and an empty sub-item list give the error.
                                if (documentItem != null && (documentItem.SubItems == null || documentItem.SubItems.Count == 0))
                                    validationErrors.Add(_GetPositionValidationError($"Vat identification with number {vatPosition.VatIdentification} is not supported, when subItemCalculation is used without subItems.", position.PositionNumber));
                            }
                            else
                            {
                                // Any other identification missing from the country's definitions
                                // is rejected.
                                validationErrors.Add(_GetPositionValidationError($"Vat identification with number {vatPosition.VatIdentification} is not supported.", position.PositionNumber));
                            }
                        }

                        // Revenue on a Booking position is allowed only on String, Final and
                        // Paragon documents. This check runs even without fiscalisation.
                        if(vatPosition.BusinessTransactionType == BusinessTransactionType.Revenue && position is DocumentPositionBooking && document.DocumentType != DocumentType.String
                           && document.DocumentType != DocumentType.Final && document.DocumentType != DocumentType.Paragon)
                            validationErrors.Add(_GetPositionValidationError("BusinessTransactionType Revenue is not allowed DocumentPositionType Booking.", position.PositionNumber));
                    }

                    // This applies to every position, not only VAT positions: a position reference
                    // must carry a set book date.
                    if (position.PositionReference != null)
                    {
                        // MinValue again means the referenced book date was never set.
                        if (position.PositionReference.DocumentBookDate == DateTimeOffset.MinValue)
                            validationErrors.Add(_GetPositionValidationError($"Position reference document book date of position with number '{position.PositionNumber}' must be set.", position.PositionNumber));
                    }

                    // The barcode warning fires only when the printer capability is explicitly
                    // false; null means unknown and gives no warning.
                    if (_fiscalModule?.CountryProperties.PrinterSupportsBarcode != null && _fiscalModule?.CountryProperties.PrinterSupportsBarcode == false &&
                        position is DocumentPositionText s && !String.IsNullOrEmpty(s.Barcode))
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Position, "Print of barcodes is not supported in this country.", ""));

                    // Item type classification findings are added to the same list for each
                    // position.
                    ValidateItemTypeClassification(position, validationErrors);
                }
            }

            // Support of ParagonFlag:
            if (document.ParagonDocument == true && String.IsNullOrEmpty(document.ParagonNumber))
                validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Paragon number must be set because paragon document flag is set.", ""));
            // The paragon flag and the paragon number must come together. The flag is compared
            // with true, so a null flag counts as not set.
            if (document.ParagonDocument != true && !String.IsNullOrEmpty(document.ParagonNumber))
                validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Paragon number must not be set because paragon document flag is set.", ""));

            // The paragon issue date follows the same pairing rule with the flag as the paragon
            // number.
            if (document.ParagonDocument == true && document.ParagonIssueDate == null)
                validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Paragon issue date must be set because paragon document flag is not set.", ""));
            // An issue date without a true paragon flag is an error.
            if (document.ParagonDocument != true && document.ParagonIssueDate != null)
                validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Paragon issue date must not be set because paragon document flag is not set.", ""));

            // Header/Footer printing:
            if (GetFiscalCountryProperties().PrinterSupportsAdditionalHeader.HasValue &&
                    GetFiscalCountryProperties().PrinterSupportsAdditionalHeader == false && document.AdditionalHeader != null &&
                    document.AdditionalHeader.Count > 0)
                validationErrors.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Document, "AdditionalHeader is not supported in this country.", ""));
            // The header and footer checks give warnings only when the capability is explicitly
            // false and lines are present; an empty list passes.
            if (GetFiscalCountryProperties().PrinterSupportsAdditionalFooter.HasValue &&
                    GetFiscalCountryProperties().PrinterSupportsAdditionalFooter == false && document.AdditionalFooter != null &&
                    document.AdditionalFooter.Count > 0)
                validationErrors.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Document, "AdditionalFooter is not supported in this country.", ""));

            // Coupon warnings are considered only when a coupon is attached.
            if (document.Coupon != null)
            {
                // Coupon data gives a warning only if the printer explicitly lacks coupon support.
                if (GetFiscalCountryProperties().PrinterSupportsCouponData.HasValue &&
                    GetFiscalCountryProperties().PrinterSupportsCouponData == false)
                {
                    validationErrors.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Document, "DocumentCoupon is not supported in this country.", ""));
                }

                // The graphic warning is separate, so a printer that supports coupons but not
                // graphics still gives a warning.
                if (GetFiscalCountryProperties().PrinterSupportsCouponDataGraphic.HasValue &&
                    GetFiscalCountryProperties().PrinterSupportsCouponDataGraphic == false &&
                    document.Coupon.Graphic != null)
                {
                    validationErrors.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Document, "Coupon graphic is not supported in this country.", ""));
                }
            }

            // Check document BookDate sorting
            if (GetFiscalCountryProperties().DokumentBookDateMustBeAscending == DokumentBookDateMustBeAscendingType.PerDocumentType)
            {
                // The current document must be equal (no training document) or greater than the last stored document with the same document type.
                var lastBookDate = FiscalStorageProvider.DocumentStorageProvider.GetLastBookDateForDocumentType(document.DocumentType);

                // If no earlier document of this type is stored, any book date is accepted.
                if (lastBookDate != null)
                {
                    // The full DateTimeOffset is compared, and an equal book date passes. A
                    // violation throws, so errors gathered so far are neither logged nor returned.
                    if (document.BookDate < lastBookDate)
                        throw new InvalidOperationException($"Book date of current document is smaller than book date of previous document with document type \"{document.DocumentType}\". ({document.BookDate} < {lastBookDate})");
                }
            }
            else if (GetFiscalCountryProperties().DokumentBookDateMustBeAscending == DokumentBookDateMustBeAscendingType.IgnoreTime)
            {
                // IgnoreTime compares with the last stored document of any type.
                var lastDocument = FiscalStorageProvider.DocumentStorageProvider.GetLastDocument(true);

                // With no stored document, the check passes.
                if (lastDocument != null)
                {
                    // Only calendar dates are compared, so an earlier time on the same day passes,
                    // while the previous day throws.
                    if (document.BookDate.Date < lastDocument.BookDate.Date)
                        throw new InvalidOperationException($"Book date of current document is smaller than book date of previous document. ({document.BookDate.Date} < {lastDocument.BookDate.Date})");
                }
            }
            else if (GetFiscalCountryProperties().DokumentBookDateMustBeAscending == DokumentBookDateMustBeAscendingType.AllFiscalDocuments)
            {
                // AllFiscalDocuments compares with the latest book date across all fiscal document
                // types.
                var lastBookDate = _GetLastBookDateForAnyFiscalDocumentType();

                // A null result means no earlier fiscal document exists, so nothing is compared.
                if (lastBookDate != null)
                {
                    // An equal book date passes, and an earlier one throws.
                    if (document.BookDate < lastBookDate)
                        throw new InvalidOperationException($"Book date of current document is smaller than book date of previous fiscal document. ({document.BookDate} < {lastBookDate})");
                }
            }

            // Errors and warnings are logged together under "Document"; an empty list means no
            // check found anything, and the caller decides by ErrorLevel.
            FiscalModuleManagement.LogErrorList(_logger, validationErrors, "Document");

            // The same list is returned to the caller after logging.
            return validationErrors;
        }
    }
}
