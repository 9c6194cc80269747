/*
 * Builds the Lithuanian end-of-day fiscal document from a day-closing document and the stored
 * state of the last recorded document, which supplies counters, grand totals and the previous
 * hash. The package header comes from iEkaUtilityService and the document header from
 * GetNextDocumentHeader. Daily data, cash balance, counters and tax data follow. Sales per VAT
 * rate, discounts, cash operations and payments are added only when an earlier day exists. Amounts
 * pass through _RoundIeka and times through _RemoveTicks. Sales totals must exist before the
 * discount block reads them, and the payment total is taken before rounding lines are appended.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Lithuania.Model;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using Document = NorleZo.Fiscalisation.Model.Document.Document;
using NorleZo.Fiscalisation.Storage.DocumentStorage;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    public sealed partial class TrustedFiscalModuleLithuania : TrustedFiscalModuleImplementationBase<ClientConfigurationLithuania, LithuaniaFiscalisationRequiredAttribute, LithuaniaFiscalProperties>, IDisposable
    {
        /// <summary>
        /// Static, so all input comes through the parameters. stickDocumentInfo holds the counters,
        /// totals and hash of the last recorded document. The cancelled count and amount arrive
        /// already summed. trustedFiscalModule may be null, in which case no VAT change history is
        /// read.
        /// </summary>
        public static FiscalDayDocument CreateFiscalDayDocument(FiscalClient client, ClientConfigurationLithuania clientConfig, Document document, SmDocumentInfoBase stickDocumentInfo, int cancelledDocumentsCount, decimal cancelledDocumentsAmount, TrustedFiscalModule trustedFiscalModule, ILogger logger)
        {
            // The day counts as the first one when the stored day number is zero.
            var isFirstDay = stickDocumentInfo.FiscalDayNumber == 0;

            // Only the definition with VatIdentification 1 that is valid on the book date is used.
            // It supplies the rate for a zero sales line.
            var currentVatDefinition = LithuaniaValidation.SupportedVatDefinitions.FirstOrDefault(f => f.VatIdentification == 1
                                                                            && document.BookDate >= f.ValidFrom.Date
                                                                            && document.BookDate <= f.ValidTo.Date
                                                                            );

            // The package header depends only on the client and its configuration, not on the
            // document.
            var fiscalDay = new FiscalDayDocument
            {
                packageHeader = iEkaUtilityService.GetIekaPackageHeader(client, clientConfig)
            };

            // The location id is the terminal's AddressId as text. If clientConfig or its terminal
            // parameter is null, the ?. chain passes null instead of throwing.
            fiscalDay.documentHeader = GetNextDocumentHeader(document, stickDocumentInfo, clientConfig?.LithuaniaTerminalParameter?.AddressId.ToString(), clientConfig, logger);

            // On the first day there is no previous closing, so the period starts one hour before
            // the book date. Otherwise it starts one second after the last recorded document, so
            // that moment is not counted in two periods.
            DateTime periodStartDateTime = isFirstDay ? document.BookDate.LocalDateTime.AddHours(-1) : stickDocumentInfo.DateTime.AddSeconds(1);
            // Clamp the start so it is never later than the period end. This can happen when the
            // last recorded document time is at or after the book date.
            if (periodStartDateTime > document.BookDate.LocalDateTime)
                periodStartDateTime = document.BookDate.LocalDateTime;

            // The period ends at the book date. Receipt and other-document quantities are the
            // stored base counters of the last recorded document, not counts taken from this
            // document.
            fiscalDay.fiscalDay = new Model.FiscalDay
            {
                dailyData = new Model.DailyData
                {
                    periodStartDateTime = _RemoveTicks(periodStartDateTime),
                    periodEndDateTime = _RemoveTicks(document.BookDate.LocalDateTime),
                    receiptQuantity = stickDocumentInfo.BaseFiscalDocumentNo,
                    otherDocumentsQuantity = stickDocumentInfo.BaseNonFiscalDocumentNo,
                    canceledReceiptsDocumentsAmount = _RoundIeka(cancelledDocumentsAmount),
                    canceledReceiptsDocumentsQuantity = cancelledDocumentsCount,
                },
            };

            // Only this document's cash payments are summed, and a negative result becomes 0.
            var cashAmount = _GetCashAmount(document.Payments);

            // PayIn lines give the insertion amount and count, and PayOut lines give the
            // withdrawal amount as an absolute value. For example, PayOut lines of -20 and -5 give
            // 25.00 and a quantity of 2. A null position list yields 0 for all four values.
            fiscalDay.fiscalDay.cashBalanceDetails = new[] {
                new CashBalanceDetail {
                    // Falls back to EUR when the register has no currency.
                    cashCurrency = client?.CashRegister?.CurrencyIsoCode ?? "EUR",
                    cashAmount = _RoundIeka(cashAmount),
                    insertionOperationCashAmount = _RoundIeka((document.GetBookingPositions()?.Where(w => w.BusinessTransactionType == BusinessTransactionType.PayIn).Sum(p => p.GrossValue)).GetValueOrDefault()),
                    insertionOperationCashQuantity = document.GetBookingPositions()?.Count(w => w.BusinessTransactionType == BusinessTransactionType.PayIn) ?? 0,
                    withdrawalOperationCashAmount = _RoundIeka(Math.Abs((document.GetBookingPositions()?.Where(w => w.BusinessTransactionType == BusinessTransactionType.PayOut).Sum(p => p.GrossValue)).GetValueOrDefault())),
                    withdrawalOperationCashQuantity = document.GetBookingPositions()?.Count(w => w.BusinessTransactionType == BusinessTransactionType.PayOut) ?? 0,
                }
            };

            // Grand totals are copied from the stored state and rounded, with nothing from this
            // document added.
            fiscalDay.fiscalDay.counters = new Counters
            {
                GTSales = _RoundIeka(stickDocumentInfo.GtSalesAmount),
                GTSalesTaxAmount = _RoundIeka(stickDocumentInfo.GtSalesTaxAmount)
            };

            // These stay null and 0 unless set below. A date that is still null when the tax data
            // is built throws InvalidOperationException.
            DateTime? lastTaxChangeDateTime = null;
            int taxChangeNumber = 0;

            // With a module, both the date and the count come from its VAT change history for the
            // book date.
            if (trustedFiscalModule != null)
            {
                // SpecifyKind relabels the returned time as local without shifting the clock
                // value.
                var vatLastRateChange = trustedFiscalModule.GetLastVatRateChangeAt(document.BookDate, true);
                // If the module reports no rate change, the date stays null and the tax data step
                // below throws.
                if (vatLastRateChange.HasValue)
                    lastTaxChangeDateTime = DateTime.SpecifyKind(vatLastRateChange.Value.DateTime, DateTimeKind.Local);

                // The number of rate changes is later sent as text, so 2 becomes "2".
                taxChangeNumber = trustedFiscalModule.CountVatRateChanges(document.BookDate, true);
            }
            else
            {
                // Without a module there is no change history. The date falls back to the period's
                // reference time and the change number stays 0.
                DateTime date = (stickDocumentInfo.FiscalDayNumber == 0) ? document.BookDate.LocalDateTime.AddHours(-1) : stickDocumentInfo.DateTime;
                // Unlike the period start, the later-day case uses the stored time without adding
                // one second. The time of day is dropped below anyway.
                lastTaxChangeDateTime = date;
            }

            // Only the calendar date is kept, so the time of the rate change is dropped.
            lastTaxChangeDateTime = lastTaxChangeDateTime?.Date;

            // The tax table lists every definition valid on the book date, whatever its
            // VatIdentification. Rates are written with the invariant culture, so 21.5 is sent as
            // "21.5" with a point.
            fiscalDay.fiscalDay.fiscalDayTaxData = new FiscalDayTaxData
            {
                lastTaxChangeDateTime = _RemoveTicks(lastTaxChangeDateTime ?? throw new InvalidOperationException("tax change number and last tax change date cannot be determined from supported vat definitions")),
                taxChangeNumber = taxChangeNumber.ToString(),
                fiscalDayTaxTables = LithuaniaValidation.SupportedVatDefinitions
                    .Where(f => document.BookDate >= f.ValidFrom.Date
                                && document.BookDate <= f.ValidTo.Date
                                )
                    .Select(supportedVat => new FiscalDayTaxTable
                    {
                        taxDescription = supportedVat.Caption,
                        taxRate = supportedVat.VatPercent.ToString(CultureInfo.InvariantCulture)
                    })
                    .ToArray()
            };

            // The first day carries no amounts, discounts, cash operations or payments, only
            // header, counters, cash balance and tax data.
            if (!isFirstDay)
            {
                // Sales lines are PositionBooking lines whose caption does not start with
                // "Returns", plus TippingSales lines, grouped by rate text. Tax is taken out of
                // the gross value: gross 121.00 at rate 21 gives 121 × 21 / 121 = 21.00. With no
                // such lines, DefaultIfEmpty supplies one zero line with rate "0".
                fiscalDay.fiscalDay.documentFiscalAmounts = new DocumentFiscalAmounts
                {
                    salesOperationData = new SalesOperationData
                    {
                        totalSalesAmount = _RoundIeka(stickDocumentInfo.SalesAmount),
                        totalSalesTaxAmount = _RoundIeka(stickDocumentInfo.SalesTaxAmount),
                        salesOperationTaxDetails = document.GetBookingPositions().Where(w => (w.BusinessTransactionType == BusinessTransactionType.PositionBooking && !w.Caption.StartsWith("Returns")) || w.BusinessTransactionType == BusinessTransactionType.TippingSales)
                            .Select(pos => new
                            {
                                pos.GrossValue,
                                pos.TaxValue,
                                VatPercent = pos.VatPercent.ToString(CultureInfo.InvariantCulture)
                            }
                            )
                            .GroupBy(x => new { x.VatPercent })
                            .Select(g => new SalesOperationTaxLine
                            {
                                salesAmountAfterTax = _RoundIeka(g.Sum(x => x.GrossValue)),
                                taxAmount = _RoundIeka(g.Sum(x => x.GrossValue) * decimal.Parse(g.Key.VatPercent, CultureInfo.InvariantCulture) / (100 + decimal.Parse(g.Key.VatPercent, CultureInfo.InvariantCulture))),
                                taxRate = g.Key.VatPercent
                            })
                            .DefaultIfEmpty(new SalesOperationTaxLine
                            {
                                salesAmountAfterTax = 0,
                                taxAmount = decimal.Zero,
                                taxRate = "0"
                            })
                            .ToArray()
                    },
                };

                decimal discountTotalAmount = 0;
                decimal additionsTotalAmount = 0;
                int discountsNumber = 0;
                int additionsNumber = 0;
                // A missing or unparsable field leaves its value at zero, so these lookups never
                // throw.
                if (document.AdditionalFields.TryGetValue("DayDiscountsAmount", out var discountTotalAmountString))
                    _ = decimal.TryParse(discountTotalAmountString, NumberStyles.Number, CultureInfo.InvariantCulture, out discountTotalAmount);

                // Like the discount amount, this uses NumberStyles.Number with the invariant
                // culture. So "1,234.50" reads as 1234.50, and a comma decimal such as "12,50"
                // reads as 1250.
                if (document.AdditionalFields.TryGetValue("DaySurchargesAmount", out var additionsTotalAmountString))
                    _ = decimal.TryParse(additionsTotalAmountString, NumberStyles.Number, CultureInfo.InvariantCulture, out additionsTotalAmount);

                // Counts are parsed with the current culture, while amounts use the invariant
                // culture.
                if (document.AdditionalFields.TryGetValue("DayDiscountsNumber", out var discountsNumberString))
                    _ = int.TryParse(discountsNumberString, out discountsNumber);

                if (document.AdditionalFields.TryGetValue("DaySurchargesNumber", out var additionsNumberString))
                    _ = int.TryParse(additionsNumberString, out additionsNumber);

                // Discounts and surcharges are reported only when at least one count is non-zero.
                // Amounts with zero counts are dropped.
                if (discountsNumber + additionsNumber != 0)
                {
                    // The pre-discount total adds discounts back and takes surcharges off the
                    // rounded sales total. For example, sales of 100.00, discounts of 5.00 and
                    // surcharges of 2.00 give 103.00.
                    fiscalDay.fiscalDay.documentFiscalAmounts.discountsAdditions = new DiscountsAdditions()
                    {
                        totalSalesAmountWithoutDiscountAddition = _RoundIeka(fiscalDay.fiscalDay.documentFiscalAmounts.salesOperationData.totalSalesAmount + discountTotalAmount - additionsTotalAmount),
                    };

                    // Each side is filled, and its Specified flags set, only when its own count is
                    // non-zero. A discount amount with a zero discount count is therefore not
                    // sent.
                    if (discountsNumber != 0)
                    {
                        fiscalDay.fiscalDay.documentFiscalAmounts.discountsAdditions.totalSalesDiscountQuantity = discountsNumber;
                        fiscalDay.fiscalDay.documentFiscalAmounts.discountsAdditions.totalSalesDiscountQuantitySpecified = true;

                        fiscalDay.fiscalDay.documentFiscalAmounts.discountsAdditions.totalSalesDiscountAmount = _RoundIeka(discountTotalAmount);
                        fiscalDay.fiscalDay.documentFiscalAmounts.discountsAdditions.totalSalesDiscountAmountSpecified = true;
                    }

                    if (additionsNumber != 0)
                    {
                        // Quantity and amount are set together, so neither is sent without the
                        // other.
                        fiscalDay.fiscalDay.documentFiscalAmounts.discountsAdditions.totalSalesAdditionQuantity = additionsNumber;
                        fiscalDay.fiscalDay.documentFiscalAmounts.discountsAdditions.totalSalesAdditionQuantitySpecified = true;

                        fiscalDay.fiscalDay.documentFiscalAmounts.discountsAdditions.totalSalesAdditionAmount = _RoundIeka(additionsTotalAmount);
                        fiscalDay.fiscalDay.documentFiscalAmounts.discountsAdditions.totalSalesAdditionAmountSpecified = true;
                    }
                }

                // && binds tighter than ||, so the negative-value test applies only to Withdrawal.
                // Positive withdrawals are not listed here.
                var otherCashCollectionOperations = document.GetBookingPositions().Where(w =>
                    (w.BusinessTransactionType == BusinessTransactionType.Sales && !w.Caption.StartsWith("Returns"))
                    || w.BusinessTransactionType == BusinessTransactionType.Insert
                    || w.BusinessTransactionType == BusinessTransactionType.DownPayment
                    || w.BusinessTransactionType == BusinessTransactionType.TippingRefund
                    || w.BusinessTransactionType == BusinessTransactionType.Withdrawal && w.GrossValue < 0
                );


                // With no matching positions the whole element is null, not an empty array.
                fiscalDay.fiscalDay.otherCashCollectionOperations = (otherCashCollectionOperations != null && otherCashCollectionOperations.Any() ? otherCashCollectionOperations.Select(p => new OtherCashCollectionOperation
                {
                    collectionDirection = p.GrossValue < 0 ? Direction.OUT : Direction.IN,
                    collectionType = p.BusinessTransactionType switch
                    {
                        var v when v == BusinessTransactionType.TippingRefund => "2",
                        var v when v == BusinessTransactionType.Withdrawal && p.GrossValue < 0 => "2",
                        var v when v == BusinessTransactionType.Insert => "1",
                        var v when v == BusinessTransactionType.DownPayment => "1",
                        _ => "4"
                    },
                    collectionAmount = _RoundIeka(Math.Abs(p.GrossValue))
                }).ToArray() : null);

                // An empty tax detail array is replaced by one zero line. Its rate comes from the
                // VatIdentification 1 definition selected at the start.
                if (fiscalDay.fiscalDay.documentFiscalAmounts.salesOperationData.salesOperationTaxDetails.Length == 0)
                {
                    fiscalDay.fiscalDay.documentFiscalAmounts.salesOperationData.salesOperationTaxDetails = new[]
                    {
                        new SalesOperationTaxLine
                        {
                            salesAmountAfterTax = _RoundIeka(decimal.Zero),
                            taxAmount = _RoundIeka(decimal.Zero),
                            taxRate = currentVatDefinition.VatPercent.ToString(CultureInfo.InvariantCulture)
                        }
                    };
                }

                // Payments are the positive amounts, leaving out cash payments whose identifier
                // equals "CashMovement", ignoring case. Non-cash payments are kept whatever their
                // identifier. With none left, one zero cash line of type "1" is sent.
                fiscalDay.fiscalDay.fiscalDayPayments = new FiscalDayPayments
                {
                    paymentDetails = document.Payments.Where(w => w.Amount > 0 && (w.PaymentType != PaymentType.Cash || !w.UniqueReadablePaymentIdentifier.Equals("CashMovement", StringComparison.CurrentCultureIgnoreCase))).Select(p =>
                    {
                        // Every detail gets a type and a national amount. The currency block only
                        // adds fields for non-EUR payments.
                        var payment = new PaymentDetail();

                        // For non-EUR payments, currency and rate are always sent. The foreign
                        // amount is sent only when it is non-zero.
                        if (p.CurrencyIsoCode != "EUR")
                        {
                            if (p.ForeignAmount != decimal.Zero)
                            {
                                payment.paidAmountPaymentCur = _RoundIeka(p.ForeignAmount);
                                payment.paidAmountPaymentCurSpecified = true;
                            }
                            payment.paymentCurrency = p.CurrencyIsoCode;
                            // The exchange rate is copied as given, without the two-decimal
                            // rounding applied to amounts.
                            payment.exchangeRate = p.ForeignAmountExchangeRate;
                            payment.exchangeRateSpecified = true;
                        }

                        // PaymentType must be set, since its Value is read. The code comes from
                        // LithuaniaValidation.GetPaymentType.
                        payment.paymentType = LithuaniaValidation.GetPaymentType(p.PaymentType.Value);
                        payment.paidAmountNatCur = _RoundIeka(p.Amount);
                        return payment;
                    }).DefaultIfEmpty(new PaymentDetail
                    {
                        paidAmountNatCur = _RoundIeka(decimal.Zero),
                        paymentType = "1"
                    }).ToArray(),

                    payoutDetails = document.Payments.Where(w => w.Amount < 0 && (w.PaymentType != PaymentType.Cash || !w.UniqueReadablePaymentIdentifier.Equals("CashMovement", StringComparison.CurrentCultureIgnoreCase))).Select(p =>
                    {
                        // Payouts follow the payment rules for negative amounts and send them as
                        // absolute values, so -10.00 becomes 10.00. With none, one zero cash
                        // payout of type "1" is sent.
                        var payment = new PayoutDetail();

                        if (p.CurrencyIsoCode != "EUR")
                        {
                            if (p.ForeignAmount != decimal.Zero)
                            {
                                payment.payoutAmountPaymentCur = _RoundIeka(p.ForeignAmount);
                                payment.payoutAmountPaymentCurSpecified = true;
                            }
                            payment.payoutCurrency = p.CurrencyIsoCode;
                            payment.exchangeRate = p.ForeignAmountExchangeRate;
                            payment.exchangeRateSpecified = true;
                        }

                        // Payout types use the same mapping as payments, so PaymentType must be
                        // set here too.
                        payment.payoutType = LithuaniaValidation.GetPaymentType(p.PaymentType.Value);
                        payment.payoutAmountNatCur = _RoundIeka(Math.Abs(p.Amount));

                        return payment;
                    }).DefaultIfEmpty(new PayoutDetail
                    {
                        payoutAmountNatCur = _RoundIeka(decimal.Zero),
                        payoutType = "1"
                    }).ToArray(),
                };

                // Computed from the already rounded detail lines. For example, 50.00 paid and
                // 10.00 paid out gives 40.00.
                fiscalDay.fiscalDay.fiscalDayPayments.totalAmountToPay = _RoundIeka(fiscalDay.fiscalDay.fiscalDayPayments.paymentDetails.Sum(p => p.paidAmountNatCur) - fiscalDay.fiscalDay.fiscalDayPayments.payoutDetails.Sum(p => p.payoutAmountNatCur));

                // Only the first Total position is checked for rounding. Without one, or with zero
                // rounding, the total stays the plain payments minus payouts.
                var roundingPosition = (DocumentPositionTotal)document.Positions.FirstOrDefault(p => p.Type == DocumentPositionType.Total);
                if (roundingPosition != null && roundingPosition.Rounding.HasValue && roundingPosition.Rounding.Value != 0)
                {
                    // Rounding is subtracted from the total. For example, with payments of 50.00,
                    // payouts of 10.00 and rounding of -0.02, the total is 40.00 + 0.02 = 40.02.
                    fiscalDay.fiscalDay.fiscalDayPayments.totalAmountToPay = _RoundIeka(fiscalDay.fiscalDay.fiscalDayPayments.totalAmountToPay + roundingPosition.Rounding.Value * (-1));

                    // Negative rounding is added as an extra payment of type 10 with its absolute
                    // value. Positive rounding is added as an extra payout of type 10. This keeps
                    // the detail lists in line with the adjusted total.
                    if (roundingPosition.Rounding.Value < 0)
                    {
                        // Arrays cannot grow, so the list is copied, extended and written back.
                        // With rounding of -0.02, the extra 0.02 payment makes payments of 50.02
                        // minus payouts of 10.00 equal the total of 40.02.
                        var paymentDetails = fiscalDay.fiscalDay.fiscalDayPayments.paymentDetails?.ToList() ?? new List<PaymentDetail>();
                        paymentDetails.Add(new PaymentDetail { paidAmountNatCur = _RoundIeka(Math.Abs(roundingPosition.Rounding.Value)), paymentType = 10.ToString() });
                        fiscalDay.fiscalDay.fiscalDayPayments.paymentDetails = paymentDetails.ToArray();
                    }
                    else
                    {
                        // With rounding of +0.03, the total becomes 40.00 - 0.03 = 39.97. The
                        // extra 0.03 payout makes payments of 50.00 minus payouts of 10.03 match
                        // it.
                        var payoutDetails = fiscalDay.fiscalDay.fiscalDayPayments.payoutDetails?.ToList() ?? new List<PayoutDetail>();
                        payoutDetails.Add(new PayoutDetail { payoutAmountNatCur = _RoundIeka(Math.Abs(roundingPosition.Rounding.Value)), payoutType = 10.ToString() });
                        fiscalDay.fiscalDay.fiscalDayPayments.payoutDetails = payoutDetails.ToArray();
                    }
                }

                // Special goods sales are added only when the day document carries that field.
                if (document.AdditionalFields.TryGetValue(DocumentStorageProviderBase.EndOfDayAdditionalFieldsCaptionSpecialGoodsSales, out var specialGoodsSales))
                {
                    // Runs last, after the payments are final, and receives the field's raw string
                    // value.
                    AddSpecialGoodsSales(fiscalDay, specialGoodsSales);
                }
            }

            return fiscalDay;
        }

    }
}
