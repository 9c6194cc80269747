/*
 * Builds the cash-register event list for the Danish SAF-T audit file. Plain audit-log entries
 * become simple events, while each cash check and each fiscal-day closing becomes an event that
 * carries a full X or Z report. The report sections are read from per-report dictionaries held in
 * fields of the class, keyed by cash-check or closing identifier. Before reading them, the method
 * pads those dictionaries with zero rows so that each report section has at least one entry.
 * Events come out in a fixed order: filtered audit entries in input order, then cash checks by
 * book date, then closings by book date.
 */
using System.Globalization;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Denmark.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    public partial class SaftGenerator
    {
        /// <summary>
        /// Returns the events as an array. The auditLogs parameter feeds only the simple events;
        /// the report counters for cash-box openings, price inquiries and receipt copies read the
        /// _auditLogEntries field instead. timeZoneInfo.Id must be resolvable by the system
        /// time-zone lookup, or the conversions below throw TimeZoneNotFoundException. As a side
        /// effect, the zero-row padding stays in the shared report dictionaries after the call
        /// returns.
        /// </summary>
        private auditfileCompanyLocationCashregisterEvent[] _GetAuditfileCompanyLocationCashregisterEvent(
            List<AuditLogEntry> auditLogs, TimeZoneInfo timeZoneInfo)
        {
            // Collects the three event groups in the order they are added, which is also their
            // order in the returned array.
            var companyLocationCashregisterEvents = new List<auditfileCompanyLocationCashregisterEvent>();

            #region AuditLogEntries

            // FiscalDayClosed and CashcheckReceipt entries are left out because those events are
            // produced below, with attached reports, from _closings and _cashchecks. Any type
            // missing from EventCodeMapping is dropped as well. Times are taken from
            // RecordDateTime unchanged, with no time-zone conversion, unlike the document-based
            // events. An entry without a document gets Guid.Empty as transID. A null or empty
            // message is replaced by the entry type's name, so eventText always has text.
            companyLocationCashregisterEvents.AddRange(auditLogs
                .Where(w => w.LogEntryType != LogEntryType.FiscalDayClosed
                            && w.LogEntryType != LogEntryType.CashcheckReceipt
                            && DenmarkValidation.EventCodeMapping.ContainsKey(w.LogEntryType))
                .Select(auditLogEntry => new auditfileCompanyLocationCashregisterEvent()
                {
                    eventID = auditLogEntry.RecordId.ToString(),
                    eventType = auditLogEntry.LogEntryType.ToString(),
                    transID = (auditLogEntry.DocumentGuid ?? Guid.Empty).ToString(),
                    empID = auditLogEntry.User?.Id,
                    eventDate = auditLogEntry.RecordDateTime,
                    eventTime = auditLogEntry.RecordDateTime,
                    eventText = string.IsNullOrEmpty(auditLogEntry.Message) || auditLogEntry.Message.Length < 1
                        ? auditLogEntry.LogEntryType.ToString()
                        : auditLogEntry.Message
                }));

            // Pads the report collections for every closing. Any key with no recorded rows gets
            // one zero row, so the Z report built later shows a section with a zero line rather
            // than nothing. Keys that already have data are left untouched, so repeating this adds
            // nothing.
            foreach (string key in _closings.Keys)
            {
                // Zero row under article group "00" with amount 0 and count 0.
                if (!_reportArtGroups.ContainsKey(key)) _AddReportElementValue(_reportArtGroups, key, "00", 0, 0);
                // Zero payment row of type "Cash" with amount 0 and count 0.
                if (!_reportPayments.ContainsKey(key)) _AddReportElementValue(_reportPayments, key, "Cash", 0, 0);
                // Employee rows are attributed to the first key of _employeeDictionary. When that
                // dictionary is empty, FirstOrDefault yields a default pair, and its default key
                // is used.
                if (!_reportEmpPayments.ContainsKey(key))
                    _AddReportElementValueEmployee(_reportEmpPayments, key,
                        _employeeDictionary.FirstOrDefault().Key, "Cash", 0, 0);
                // The code appends to the list that AddOnlyNew returns for this key; here that
                // list receives a single VAT line with rate, sales amount and VAT amount all 0.
                if (!_reportCashSaleVat.ContainsKey(key))
                    _reportCashSaleVat.AddOnlyNew(key, new List<auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat>()).Add(new
                        auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat
                        {
                            vatPerc = 0,
                            cashSaleAmnt = 0,
                            vatAmnt = 0
                        });
                // Employee article-group padding uses the same first employee key and group "00"
                // as the rows above.
                if (!_reportEmpArtGroups.ContainsKey(key))
                    _AddReportElementValueEmployee(_reportEmpArtGroups, key,
                        _employeeDictionary.FirstOrDefault().Key, "00", 0, 0);
            }

            // Applies the same padding to cash checks, except that payments go into
            // _reportPaymentsCashCheck. That dictionary holds DocumentPayment objects rather than
            // the aggregated key/amount/number rows used for closings.
            foreach (var kvpCashCheck in _cashchecks)
            {
                if (!_reportArtGroups.ContainsKey(kvpCashCheck.Key))
                    _AddReportElementValue(_reportArtGroups, kvpCashCheck.Key, "00", 0, 0);
                // A zero Cash DocumentPayment stands in when the cash check has no stored
                // payments, so its reportPayments section still has one line.
                if (!_reportPaymentsCashCheck.ContainsKey(kvpCashCheck.Key))
                    _reportPaymentsCashCheck.Add(kvpCashCheck.Key, new List<DocumentPayment>()
                        { new DocumentPayment(){PaymentType = PaymentType.Cash, Amount = 0.0m} });
                if (!_reportEmpPayments.ContainsKey(kvpCashCheck.Key))
                    _AddReportElementValueEmployee(_reportEmpPayments, kvpCashCheck.Key,
                        _employeeDictionary.FirstOrDefault().Key, "Cash", 0, 0);
                // Same single zero VAT line as the one added for closings.
                if (!_reportCashSaleVat.ContainsKey(kvpCashCheck.Key))
                    _reportCashSaleVat.AddOnlyNew(kvpCashCheck.Key, new List<auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat>()).Add(new
                        auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat
                        {
                            vatPerc = 0,
                            cashSaleAmnt = 0,
                            vatAmnt = 0
                        });
                // Cash-check keys reuse the same employee art-group dictionary as closings, so a
                // key already filled from either loop is not padded twice.
                if (!_reportEmpArtGroups.ContainsKey(kvpCashCheck.Key))
                    _AddReportElementValueEmployee(_reportEmpArtGroups, kvpCashCheck.Key,
                        _employeeDictionary.FirstOrDefault().Key, "00", 0, 0);
            }

            // Each cash check becomes a CashcheckReceipt event carrying an X report, emitted in
            // ascending book-date order. Sections are looked up by the cash-check key s.Key,
            // except the grand totals, which use ClosingIdentifier, the closing the check belongs
            // to. AddRange runs this projection only after both padding loops, so the lookups see
            // the zero rows.
            companyLocationCashregisterEvents.AddRange(_cashchecks
                .OrderBy(o => o.Value.Document.BookDate)
                .Select(s =>
                {
                    // The cash-box, price-inquiry and receipt-copy figures in the report below are
                    // not per key. They count the whole _auditLogEntries field, so every X and Z
                    // report in the file carries the same values; for example, three CashBoxOpened
                    // entries give "3" in each report.
                    var companyLocationCashregisterEvent = new auditfileCompanyLocationCashregisterEvent();
                    // Both eventID and transID are the document's GUID, so the event and its
                    // transaction share one identifier.
                    companyLocationCashregisterEvent.eventID = s.Value.Document.DocumentGuid.ToString();
                    companyLocationCashregisterEvent.eventType = LogEntryType.CashcheckReceipt.ToString();
                    companyLocationCashregisterEvent.transID = s.Value.Document.DocumentGuid.ToString();
                    companyLocationCashregisterEvent.empID = s.Value.Document.User?.Id;
                    // BookDate is converted to the clock time of the given zone, and the offset is
                    // dropped through .DateTime; eventDate and eventTime receive the same value.
                    companyLocationCashregisterEvent.eventDate =
                        TimeZoneInfo.ConvertTimeBySystemTimeZoneId(s.Value.Document.BookDate, timeZoneInfo.Id)
                            .DateTime;
                    companyLocationCashregisterEvent.eventTime =
                        TimeZoneInfo.ConvertTimeBySystemTimeZoneId(s.Value.Document.BookDate, timeZoneInfo.Id)
                            .DateTime;
                    // eventText embeds the cash-check key; for example, a key of 12 gives
                    // "CashCheck 12".
                    companyLocationCashregisterEvent.eventText = $"CashCheck {s.Key}";
                    // Total cash sale is the first payment's amount, so the document needs at
                    // least one payment or indexing throws. Each payment line counts "1" because
                    // it stands for one DocumentPayment. Sections read through ?. become null when
                    // the lookup yields null; the padding above adds entries for art groups,
                    // payments, employee rows and cash-sale VAT. Scalar counters fall back to 0
                    // via GetValueOrDefault. Credit sales keep only the first row. Credit memos
                    // are always zero. reportTrainingNum becomes "0" if the _reportTrainingNum
                    // field itself is null.
                    companyLocationCashregisterEvent.eventReport = new auditfileCompanyLocationCashregisterEventEventReport()
                    {
                        reportID = s.Key,
                        reportType = Reporttypestring.Xreport,
                        companyName = _fiscalClient.CompanyName,
                        companyIdent =
                            _fiscalClient.CompanyIdentification.FirstOrDefault(
                                f => f.Type == CompanyIdentification.IdentificationType.Vat)?.Identification ??
                            string.Empty,
                        reportDate = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(s.Value.Document.BookDate, timeZoneInfo.Id)
                            .DateTime,
                        reportTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(s.Value.Document.BookDate, timeZoneInfo.Id)
                            .DateTime,
                        registerID = TrustedFiscalModuleBase.GetUniqueCashRegisterId(_fiscalClient.StoreNumber,
                            _fiscalClient.TerminalNumber, '/'),
                        reportTotalCashSales = new auditfileCompanyLocationCashregisterEventEventReportReportTotalCashSales
                        {
                            totalCashSaleAmnt = s.Value.Document.Payments[0].Amount
                        },
                        reportArtGroups = _reportArtGroups.GetValue(s.Key)?.Select(u =>
                            new auditfileCompanyLocationCashregisterEventEventReportReportArtGroup()
                            {
                                artGroupID = u.Key,
                                artGroupAmnt = u.Amount,
                                artGroupNum = u.Number
                            }).ToArray(),
                        reportEmpArtGroups = _reportEmpArtGroups.GetValue(s.Key)?.Select(f =>
                            new auditfileCompanyLocationCashregisterEventEventReportReportEmpArtGroup()
                            {
                                empID = f.EmployeeKey,
                                artGroupID = f.Key,
                                artGroupAmnt = f.Amount,
                                artGroupNum = f.Number
                            }).ToArray(),
                        reportPayments = _reportPaymentsCashCheck.GetValue(s.Key)?.Select(v =>
                            new auditfileCompanyLocationCashregisterEventEventReportReportPayment()
                            {
                                paymentType = v.PaymentType.ToString(),
                                paymentAmnt = v.Amount,
                                paymentNum = "1"
                            }).ToArray(),
                        reportEmpPayments = _reportEmpPayments.GetValue(s.Key)?.Select(y =>
                            new auditfileCompanyLocationCashregisterEventEventReportReportEmpPayment()
                            {
                                paymentType = y.Key,
                                empID = y.EmployeeKey,
                                paymentAmnt = y.Amount,
                                paymentNum = y.Number.ToString(CultureInfo.InvariantCulture)
                            }).ToArray(),
                        reportCashSalesVat = _reportCashSaleVat.GetValue(s.Key)?.ToArray(),
                        reportCreditSales = _reportCreditSales.GetValue(s.Key)?.Select(bc =>
                                new auditfileCompanyLocationCashregisterEventEventReportReportCreditSales()
                                {
                                    creditSalesAmnt = bc.Amount,
                                    creditSalesNum = bc.Number.ToString(CultureInfo.InvariantCulture)
                                })
                            .FirstOrDefault(),
                        reportCreditMemos =
                            new auditfileCompanyLocationCashregisterEventEventReportReportCreditMemos()
                            {
                                creditMemosAmnt = 0m,
                                creditMemosNum = "0"
                            },
                        reportOpeningChangeFloat = _openingChange.GetValue(s.Key).GetValueOrDefault(),
                        reportEmpOpeningChangeFloats = _reportEmpOpeningChange.GetValue(s.Key)?.Select(dh =>
                            new auditfileCompanyLocationCashregisterEventEventReportReportEmpOpeningChangeFloat()
                            {
                                empID = dh.EmployeeKey,
                                openingChangeFloatAmnt = dh.Amount
                            }).ToArray(),
                        reportReceiptNum = _cashSalesReceiptNum.GetValue(s.Key).GetValueOrDefault().ToString(),
                        reportReceiptDeliveryNum = _reportReceiptDeliveryNum.GetValue(s.Key)
                            .GetValueOrDefault().ToString(),
                        reportReceiptDeliveryAmnt = _reportReceiptDeliveryAmount.GetValue(s.Key)
                            .GetValueOrDefault(),
                        reportReturnNum = _reportReturnNum.GetValue(s.Key).GetValueOrDefault().ToString(),
                        reportReturnAmnt = _reportReturnAmount.GetValue(s.Key).GetValueOrDefault(),
                        reportDiscountNum = _reportDiscountNum.GetValue(s.Key).GetValueOrDefault().ToString(),
                        reportDiscountAmnt = _reportDiscountAmount.GetValue(s.Key).GetValueOrDefault(),
                        reportReceiptProformaNum = _reportReceiptProformaNum.GetValue(s.Key).GetValueOrDefault()
                            .ToString(),
                        reportReceiptProformaAmnt =
                            _reportReceiptProformaAmount.GetValue(s.Key).GetValueOrDefault(),
                        reportVoidTransNum = _reportVoidTransNum.GetValue(s.Key).GetValueOrDefault().ToString(),
                        reportVoidTransAmnt = _reportVoidTransAmount.GetValue(s.Key).GetValueOrDefault(),
                        reportOpenCashBoxNum = _auditLogEntries
                            .Count(c => c.LogEntryType.In(LogEntryType.CashBoxOpened))
                            .ToString(),
                        reportPriceInquiries = _getReportPriceInquiries(_auditLogEntries
                            .Where(w => w.LogEntryType == LogEntryType.GetArticleInformation)
                            .GroupBy(g => g.Identifier).Select(em =>
                                new auditfileCompanyLocationCashregisterEventEventReportReportPriceInquiry()
                                {
                                    priceInquiryGroup = em.Key,
                                    priceInquiryAmnt = em.Sum(f => f.Amount.GetValueOrDefault()),
                                    priceInquiryNum = em.Count().ToString()
                                }).ToArray()),
                        reportReceiptCopyNum = _auditLogEntries
                            .Count(c => c.LogEntryType == LogEntryType.ReceiptCopy).ToString(),
                        reportReceiptCopyAmnt = _auditLogEntries
                            .Where(w => w.LogEntryType == LogEntryType.ReceiptCopy)
                            .Sum(copy => copy.Amount.GetValueOrDefault()),
                        reportPayIns = _reportPayIns.GetValue(s.Key)?.Select(payIn =>
                            new auditfileCompanyLocationCashregisterEventEventReportReportPayIn()
                            {
                                payInType = payIn.Key,
                                payInAmnt = payIn.Amount,
                                payInNum = payIn.Number.ToString(CultureInfo.InvariantCulture)
                            }).ToArray(),
                        reportPayOuts = _reportPayOuts.GetValue(s.Key)?.Select(mk =>
                            new auditfileCompanyLocationCashregisterEventEventReportReportPayOut()
                            {
                                payOutType = mk.Key,
                                payOutAmnt = mk.Amount,
                                payOutNum = mk.Number.ToString(CultureInfo.InvariantCulture)
                            }).ToArray(),
                        reportTip = new auditfileCompanyLocationCashregisterEventEventReportReportTip
                        {
                            tipAmnt = _reportTips.GetValue(s.Key)?.Sum(vl => vl.Amount) ?? 0,
                            tipNum = (_reportTips.GetValue(s.Key)?.Sum(vp => vp.Number)
                                .ToString(CultureInfo.InvariantCulture)) ?? "0"
                        },
                        reportTrainingAmnt = _reportTrainingAmount.GetValue(s.Key).GetValueOrDefault(),
                        reportTrainingNum = (_reportTrainingNum?.GetValue(s.Key).GetValueOrDefault().ToString()) ??
                                            "0",
                        reportOtherCorrs = new auditfileCompanyLocationCashregisterEventEventReportReportOtherCorr[]
                        {
                            new auditfileCompanyLocationCashregisterEventEventReportReportOtherCorr
                            {
                                // Other corrections are always a single placeholder row of type
                                // "NONE" with zero amount and count "0".
                                otherCorrAmnt = 0M, otherCorrType = "NONE", otherCorrNum = "0"
                            }
                        },
                        reportCorrLines = new[]
                        {
                            new auditfileCompanyLocationCashregisterEventEventReportReportCorrLine()
                            {
                                // Correction lines are likewise a single "NONE" row with zero
                                // amount and count.
                                corrLineAmnt = 0M, corrLineNum = "0", corrLineType = "NONE"
                            }
                        },
                        reportGrandTotalReturn = Math.Round(
                            _grandTotalReturns.GetValue(s.Value.ClosingIdentifier).GetValueOrDefault(), 2),
                        reportGrandTotalSales = Math.Round(
                            _grandTotalSales.GetValue(s.Value.ClosingIdentifier).GetValueOrDefault(), 2),
                        reportGrandTotalSalesNet = Math.Round(
                            _grandTotalSalesNet.GetValue(s.Value.ClosingIdentifier).GetValueOrDefault(), 2)
                    };
                    // Each cash check yields one event, returned with its X report attached.
                    return companyLocationCashregisterEvent;
                }));

            #endregion

            #region Closings

            // Each closing becomes a FiscalDayClosed event with a Z report, in ascending book-date
            // order, appended after all cash-check events. Here every section, grand totals
            // included, is keyed by the closing's own key.
            companyLocationCashregisterEvents.AddRange(_closings.OrderBy(o => o.Value.Document.BookDate).Select(s =>
            {
                // Unlike the X report, total cash sales come from _totalCashSales, and payments
                // come from the aggregated _reportPayments rows with their real counts. Price
                // inquiries are grouped by Identifier: two GetArticleInformation entries for one
                // identifier with amounts 5 and null give amount 5 and count "2". Tips sum all tip
                // rows, or show 0 and "0" when there are none, since ?. short-circuits the whole
                // Sum().ToString() chain. Grand totals round to two places, half to even: 10.005
                // gives 10.00, 10.015 gives 10.02.
                var report =
                    new auditfileCompanyLocationCashregisterEventEventReport()
                    {
                        reportID = s.Key,
                        reportType = Reporttypestring.Zreport,
                        companyName = _fiscalClient.CompanyName,
                        companyIdent = _fiscalClient.CompanyIdentification
                            .FirstOrDefault(f => f.Type == CompanyIdentification.IdentificationType.Vat)
                            ?.Identification ?? string.Empty,
                        reportDate = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(
                            s.Value.Document.BookDate, timeZoneInfo.Id).DateTime,
                        reportTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(
                            s.Value.Document.BookDate, timeZoneInfo.Id).DateTime,
                        registerID = TrustedFiscalModuleBase.GetUniqueCashRegisterId(_fiscalClient.StoreNumber,
                            _fiscalClient.TerminalNumber,
                            '/'),
                        reportTotalCashSales =
                            new auditfileCompanyLocationCashregisterEventEventReportReportTotalCashSales
                            {
                                totalCashSaleAmnt = _totalCashSales.GetValue(s.Key).GetValueOrDefault()
                            },
                        reportArtGroups = _reportArtGroups.GetValue(s.Key)?.Select(u =>
                            new auditfileCompanyLocationCashregisterEventEventReportReportArtGroup()
                            {
                                artGroupID = u.Key,
                                artGroupAmnt = u.Amount,
                                artGroupNum = u.Number
                            }).ToArray(),
                        reportEmpArtGroups = _reportEmpArtGroups.GetValue(s.Key)?.Select(f =>
                            new auditfileCompanyLocationCashregisterEventEventReportReportEmpArtGroup()
                            {
                                empID = f.EmployeeKey,
                                artGroupID = f.Key,
                                artGroupAmnt = f.Amount,
                                artGroupNum = f.Number
                            }).ToArray(),
                        reportPayments = _reportPayments.GetValue(s.Key)?.Select(v =>
                            new auditfileCompanyLocationCashregisterEventEventReportReportPayment()
                            {
                                paymentType = v.Key,
                                paymentAmnt = v.Amount,
                                paymentNum = v.Number.ToString(CultureInfo.InvariantCulture)
                            }).ToArray(),
                        reportEmpPayments = _reportEmpPayments.GetValue(s.Key)?.Select(y =>
                            new auditfileCompanyLocationCashregisterEventEventReportReportEmpPayment()
                            {
                                paymentType = y.Key,
                                empID = y.EmployeeKey,
                                paymentAmnt = y.Amount,
                                paymentNum = y.Number.ToString(CultureInfo.InvariantCulture)
                            }).ToArray(),
                        reportCashSalesVat = _reportCashSaleVat.GetValue(s.Key)?.ToArray(),
                        reportCreditSales = _reportCreditSales.GetValue(s.Key)?.Select(dh =>
                                new auditfileCompanyLocationCashregisterEventEventReportReportCreditSales()
                                {
                                    creditSalesAmnt = dh.Amount,
                                    creditSalesNum = dh.Number.ToString(CultureInfo.InvariantCulture)
                                })
                            .FirstOrDefault(),
                        reportCreditMemos =
                            new auditfileCompanyLocationCashregisterEventEventReportReportCreditMemos()
                            {
                                creditMemosAmnt = 0m,
                                creditMemosNum = "0"
                            },
                        reportOpeningChangeFloat = _openingChange.GetValue(s.Key).GetValueOrDefault(),
                        reportEmpOpeningChangeFloats = _reportEmpOpeningChange.GetValue(s.Key)?.Select(fv =>
                            new auditfileCompanyLocationCashregisterEventEventReportReportEmpOpeningChangeFloat()
                            {
                                empID = fv.EmployeeKey,
                                openingChangeFloatAmnt = fv.Amount
                            }).ToArray(),
                        reportReceiptNum = _cashSalesReceiptNum.GetValue(s.Key).GetValueOrDefault().ToString(),
                        reportReceiptDeliveryNum = _reportReceiptDeliveryNum.GetValue(s.Key)
                            .GetValueOrDefault().ToString(),
                        reportReceiptDeliveryAmnt = _reportReceiptDeliveryAmount.GetValue(s.Key)
                            .GetValueOrDefault(),
                        reportReturnNum = _reportReturnNum.GetValue(s.Key).GetValueOrDefault().ToString(),
                        reportReturnAmnt = _reportReturnAmount.GetValue(s.Key).GetValueOrDefault(),
                        reportDiscountNum = _reportDiscountNum.GetValue(s.Key).GetValueOrDefault().ToString(),
                        reportDiscountAmnt = _reportDiscountAmount.GetValue(s.Key).GetValueOrDefault(),
                        reportReceiptProformaNum = _reportReceiptProformaNum.GetValue(s.Key).GetValueOrDefault()
                            .ToString(),
                        reportReceiptProformaAmnt =
                            _reportReceiptProformaAmount.GetValue(s.Key).GetValueOrDefault(),
                        reportVoidTransNum = _reportVoidTransNum.GetValue(s.Key).GetValueOrDefault().ToString(),
                        reportVoidTransAmnt = _reportVoidTransAmount.GetValue(s.Key).GetValueOrDefault(),
                        reportOpenCashBoxNum =
                            _auditLogEntries.Count(c => c.LogEntryType.In(LogEntryType.CashBoxOpened)).ToString(),
                        reportPriceInquiries = _getReportPriceInquiries(_auditLogEntries
                            .Where(w => w.LogEntryType == LogEntryType.GetArticleInformation)
                            .GroupBy(g => g.Identifier).Select(id =>
                                new auditfileCompanyLocationCashregisterEventEventReportReportPriceInquiry()
                                {
                                    priceInquiryGroup = id.Key,
                                    priceInquiryAmnt = id.Sum(f => f.Amount.GetValueOrDefault()),
                                    priceInquiryNum = id.Count().ToString()
                                }).ToArray()),
                        reportReceiptCopyNum = _auditLogEntries
                            .Count(c => c.LogEntryType == LogEntryType.ReceiptCopy).ToString(),
                        reportReceiptCopyAmnt = _auditLogEntries
                            .Where(w => w.LogEntryType == LogEntryType.ReceiptCopy)
                            .Sum(copy => copy.Amount.GetValueOrDefault()),
                        reportPayIns = _reportPayIns.GetValue(s.Key)?.Select(mk =>
                            new auditfileCompanyLocationCashregisterEventEventReportReportPayIn()
                            {
                                payInType = mk.Key,
                                payInAmnt = mk.Amount,
                                payInNum = mk.Number.ToString(CultureInfo.InvariantCulture)
                            }).ToArray(),
                        reportPayOuts = _reportPayOuts.GetValue(s.Key)?.Select(vl =>
                            new auditfileCompanyLocationCashregisterEventEventReportReportPayOut()
                            {
                                payOutType = vl.Key,
                                payOutAmnt = vl.Amount,
                                payOutNum = vl.Number.ToString(CultureInfo.InvariantCulture)
                            }).ToArray(),
                        reportTip = new auditfileCompanyLocationCashregisterEventEventReportReportTip
                        {
                            tipAmnt = _reportTips.GetValue(s.Key)?.Sum(tip => tip.Amount) ?? 0,
                            tipNum = (_reportTips.GetValue(s.Key)?.Sum(tip => tip.Number)
                                .ToString(CultureInfo.InvariantCulture)) ?? "0"
                        },
                        reportTrainingAmnt = _reportTrainingAmount.GetValue(s.Key).GetValueOrDefault(),
                        reportTrainingNum = (_reportTrainingNum?.GetValue(s.Key).GetValueOrDefault().ToString()) ??
                                            "0",
                        reportOtherCorrs = new auditfileCompanyLocationCashregisterEventEventReportReportOtherCorr[]
                        {
                            new auditfileCompanyLocationCashregisterEventEventReportReportOtherCorr
                            {
                                // Same fixed "NONE" other-correction placeholder as in the X
                                // report.
                                otherCorrAmnt = 0M, otherCorrType = "NONE", otherCorrNum = "0"
                            }
                        },
                        reportCorrLines = new[]
                        {
                            new auditfileCompanyLocationCashregisterEventEventReportReportCorrLine()
                            {
                                // Same fixed "NONE" correction-line placeholder as in the X
                                // report.
                                corrLineAmnt = 0M, corrLineNum = "0", corrLineType = "NONE"
                            }
                        },
                        reportGrandTotalReturn =
                            Math.Round(_grandTotalReturns.GetValue(s.Key).GetValueOrDefault(), 2),
                        reportGrandTotalSales = Math.Round(_grandTotalSales.GetValue(s.Key).GetValueOrDefault(),
                            2),
                        reportGrandTotalSalesNet =
                            Math.Round(_grandTotalSalesNet.GetValue(s.Key).GetValueOrDefault(), 2)
                    };

                // The event wrapping the Z report again uses the document GUID for both eventID
                // and transID, and the zone-converted book date for both date and time. eventText
                // includes the closing key; for example, key 5 gives "Closing: 5".
                var companyLocationCashregisterEvent = new auditfileCompanyLocationCashregisterEvent()
                {
                    eventID = s.Value.Document.DocumentGuid.ToString(),
                    eventType = LogEntryType.FiscalDayClosed.ToString(),
                    transID = s.Value.Document.DocumentGuid.ToString(),
                    empID = s.Value.Document.User?.Id,
                    eventDate = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(s.Value.Document.BookDate, timeZoneInfo.Id)
                        .DateTime,
                    eventTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(s.Value.Document.BookDate, timeZoneInfo.Id)
                        .DateTime,
                    eventText = $"Closing: {s.Key}",
                    eventReport = report
                };

                // One event per closing, with its Z report attached.
                return companyLocationCashregisterEvent;
            }));

            #endregion

            // Copies the collected events into the array the caller receives. With no audit
            // entries, cash checks or closings, the result is an empty array.
            return companyLocationCashregisterEvents.ToArray();
        }
    }
}
