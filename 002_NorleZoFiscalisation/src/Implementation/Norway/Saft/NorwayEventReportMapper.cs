/*
 * Builds the Norwegian SAF-T cash-register event entries for X and Z closing reports from an
 * aggregated SaftDocument, plus helpers that turn a stored document into a closing event and its
 * grand totals. MapClosingEvents sorts the closings by book date and walks them, passing each one
 * the book date of the last earlier non-X closing as the start of its audit-log period. Each event
 * carries a report whose figures come from cash transactions, lines, payments, item groups and
 * report elements of the same closing identifier booked up to the report time. Empty-run and
 * duplicate-print figures come from audit-log entries in the period instead. Sections with no data
 * get a single zero placeholder row, so each list in a report has at least one entry.
 */
using System.Linq;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Norway.Saft.Model;
using NorleZo.Fiscalisation.Implementation.Saft.Models;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Norway.Saft
{
    internal static class NorwayEventReportMapper
    {
        /// <summary>
        /// Formats the GUID as 32 hex digits without hyphens ("N" format) and adds the "X-" prefix.
        /// </summary>
        internal static string XReportId(System.Guid documentGuid)
        {
            return "X-" + documentGuid.ToString("N");
        }
        /// <summary>
        /// Sets LogEntryType to GrandZTotal while ReportType is XReport; MapClosingEvent relies on
        /// ReportType to tell X from Z. Company identification is the first entry of type ID, or an
        /// empty string when there is none, and UserId is null when the document has no user.
        /// </summary>
        internal static SaftClosingEvent CreateXReportClosingEvent(StoredDocument storedDocument, FiscalClient fiscalClient)
        {
            return new SaftClosingEvent
            {
                ClosingIdentifier = storedDocument.ClosingIdentifier,
                DocumentGuid = storedDocument.Document.DocumentGuid,
                BookDate = storedDocument.Document.BookDate,
                CompanyIdentification = fiscalClient.CompanyIdentification.FirstOrDefault(f => f.Type == CompanyIdentification.IdentificationType.ID)?.Identification ?? string.Empty,
                CompanyName = fiscalClient.CompanyName,
                LogEntryType = LogEntryType.GrandZTotal,
                ReportType = SaftReportTypesEnum.XReport,
                StoreNumber = fiscalClient.StoreNumber,
                TerminalNumber = fiscalClient.TerminalNumber,
                UserId = storedDocument.Document.User?.Id
            };
        }
        /// <summary>
        /// Each total is read on its own, so a missing field leaves only that total null, and the
        /// report later prints it as 0.
        /// </summary>
        internal static SaftGrandTotal CreateReportGrandTotal(StoredDocument storedDocument)
        {
            return new SaftGrandTotal
            {
                Sales = GrandTotalField(storedDocument, "GrandTotalSales"),
                Returns = GrandTotalField(storedDocument, "GrandTotalReturn"),
                SalesNet = GrandTotalField(storedDocument, "GrandTotalSalesNet")
            };
        }
        private static decimal? GrandTotalField(StoredDocument storedDocument, string fieldName)
        {
            string serialized;
            // When the key is missing, TryGetValue leaves serialized null, which the next line
            // treats the same as a blank value.
            storedDocument.Document.AdditionalFields.TryGetValue(fieldName, out serialized);
            // The stored string is parsed as JSON into a decimal, e.g. "1250.50" gives 1250.50m;
            // null or whitespace gives null rather than 0.
            return string.IsNullOrWhiteSpace(serialized) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<decimal>(serialized);
        }
        public static auditfileCompanyLocationCashregisterEvent[] MapClosingEvents(SaftDocument doc, System.TimeZoneInfo timeZoneInfo)
        {
            // Returns null rather than an empty array when there are no closings.
            if (doc.ClosingsEvents == null || doc.ClosingsEvents.Count == 0)
                return null;

            var events = new System.Collections.Generic.List<auditfileCompanyLocationCashregisterEvent>();
            // Null for the first closing, so its audit-log figures have no lower bound and include
            // every earlier matching entry.
            System.DateTimeOffset? previousBookDate = null;
            // Example: Z at 10:00, X at 12:00, Z at 18:00 gives period starts null, 10:00 and
            // 10:00, because the X report leaves previousBookDate unchanged. Closings with equal
            // book dates keep the dictionary's enumeration order.
            foreach (var item in doc.ClosingsEvents.OrderBy(kvp => kvp.Value.BookDate))
            {
                events.Add(MapClosingEvent(doc, item.Key, item.Value, timeZoneInfo, previousBookDate));
                // an X-report does not move the start of the period the next report covers
                if (item.Value.ReportType != SaftReportTypesEnum.XReport)
                    previousBookDate = item.Value.BookDate;
            }
            return events.ToArray();
        }
        private static auditfileCompanyLocationCashregisterEvent MapClosingEvent(SaftDocument doc, string reportId, SaftClosingEvent closing, System.TimeZoneInfo timeZoneInfo,
            System.DateTimeOffset? periodStart)
        {
            // Date and time fields use the wall-clock time in the given zone, not the stored
            // offset.
            var local = NorwaySaftMapper.ToLocalWallClock(closing.BookDate, timeZoneInfo);
            var isXReport = closing.ReportType == SaftReportTypesEnum.XReport;
            // eventID and transID are both the closing's GUID in "N" format. X reports take the
            // event code of GrandZTotal and Z reports that of Z, and the employee ID is truncated
            // to 35 characters.
            return new auditfileCompanyLocationCashregisterEvent
            {
                eventID = closing.DocumentGuid.ToString("N"),
                eventType = NorwaySaftMapper.EventTypeBasicId(NorwayEventMapping.GetSaftEventCode(isXReport ? LogEntryType.GrandZTotal : LogEntryType.Z)),
                transID = closing.DocumentGuid.ToString("N"),
                empID = NorwaySaftMapper.Truncate(closing.UserId, 35),
                eventDate = local.Date,
                eventTime = NorwaySaftMapper.SaftTime(local),
                eventText = (isXReport ? "X" : "Z") + " report: " + reportId,
                eventReport = MapEventReport(doc, reportId, closing, local, periodStart)
            };
        }
        /// <summary>
        /// Figures from transactions, item groups and report elements are selected by closing
        /// identifier and book date up to the report time. Empty-run and duplicate-print figures
        /// are instead selected from the audit log over the period (periodStart, BookDate].
        /// </summary>
        private static auditfileCompanyLocationCashregisterEventEventReport MapEventReport(SaftDocument doc, string reportId, SaftClosingEvent closing,
            System.DateTime local, System.DateTimeOffset? periodStart)
        {
            var closingId = closing.ClosingIdentifier;
            // This bound lets an X report taken mid-closing count only what was booked before it.
            var reportedAt = closing.BookDate;

            // Only non-training normal sales count as receipts; the same list feeds the cash
            // total, payments and VAT.
            var transactions = doc.CashTransactions.Values
                .Where(t => t.ClosingIdentifier == closingId && !t.IsTraining && t.DocumentType == DocumentType.NormalSale && t.BookDate <= reportedAt)
                .ToList();
            // The register ID joins store and terminal number with '/'.
            var cashRegisterId = TrustedFiscalModuleBase.GetUniqueCashRegisterId(closing.StoreNumber, closing.TerminalNumber, '/');
            // A missing entry leaves grandTotal null, and the three grand totals below then print
            // as 0.
            doc.GrandTotalSales.TryGetValue(reportId, out var grandTotal);
            var receiptNum = transactions.Count;
            // Credit sales are selected by HasCreditSale regardless of document type, so they can
            // include transactions that are not in the receipt list.
            var creditSales = doc.CashTransactions.Values
                .Where(t => t.ClosingIdentifier == closingId && !t.IsTraining && t.HasCreditSale && t.BookDate <= reportedAt)
                .ToList();
            return new auditfileCompanyLocationCashregisterEventEventReport
            {
                reportID = reportId,
                reportType = closing.ReportType == SaftReportTypesEnum.XReport
                    ? auditfileCompanyLocationCashregisterEventEventReportReportType.X
                    : auditfileCompanyLocationCashregisterEventEventReportReportType.Z,
                companyName = closing.CompanyName,
                companyIdent = closing.CompanyIdentification,
                reportDate = local.Date,
                reportTime = NorwaySaftMapper.SaftTime(local),
                registerID = cashRegisterId,
                reportTotalCashSales = new auditfileCompanyLocationCashregisterEventEventReportReportTotalCashSales
                {
                    totalCashSaleAmnt = NorwaySaftMapper.Amnt(transactions.Sum(t => t.TotalGrossAmount))
                },
                reportArtGroups = MapArtGroups(doc, closingId, reportedAt),
                reportPayments = MapPayments(doc, transactions),
                reportCashSalesVat = MapCashSalesVat(doc, transactions),
                reportOpeningChangeFloat = ReportElementAmount(doc, closingId, SaftReportElementTypesEnum.OpeningBalance, reportedAt),
                reportTip = new auditfileCompanyLocationCashregisterEventEventReportReportTip
                {
                    tipNum = ReportElementCount(doc, closingId, SaftReportElementTypesEnum.Tip, reportedAt),
                    tipAmnt = ReportElementAmount(doc, closingId, SaftReportElementTypesEnum.Tip, reportedAt)
                },
                reportReceiptNum = receiptNum.ToString(System.Globalization.CultureInfo.InvariantCulture),
                reportOpenCashBoxNum = AuditLogCount(doc, LogEntryType.EmptyRun, periodStart, closing.BookDate),
                reportReceiptCopyNum = AuditLogCount(doc, LogEntryType.DuplicatePrinting, periodStart, closing.BookDate),
                reportReceiptCopyAmnt = AuditLogAmount(doc, LogEntryType.DuplicatePrinting, periodStart, closing.BookDate),
                reportReceiptProformaNum = ReportElementCount(doc, closingId, SaftReportElementTypesEnum.Proforma, reportedAt),
                reportReceiptProformaAmnt = ReportElementAmount(doc, closingId, SaftReportElementTypesEnum.Proforma, reportedAt),
                reportReturnNum = ReportElementCount(doc, closingId, SaftReportElementTypesEnum.Return, reportedAt),
                reportReturnAmnt = ReportElementAmount(doc, closingId, SaftReportElementTypesEnum.Return, reportedAt),
                reportDiscountNum = ReportElementCount(doc, closingId, SaftReportElementTypesEnum.Discount, reportedAt),
                reportDiscountAmnt = ReportElementAmount(doc, closingId, SaftReportElementTypesEnum.Discount, reportedAt),
                reportVoidTransNum = ReportElementCount(doc, closingId, SaftReportElementTypesEnum.Cancellation, reportedAt),
                reportVoidTransAmnt = ReportElementAmount(doc, closingId, SaftReportElementTypesEnum.Cancellation, reportedAt),
                reportReceiptDeliveryNum = ReportElementCount(doc, closingId, SaftReportElementTypesEnum.DeliveryNote, reportedAt),
                reportReceiptDeliveryAmnt = ReportElementAmount(doc, closingId, SaftReportElementTypesEnum.DeliveryNote, reportedAt),
                reportTrainingNum = ReportElementCount(doc, closingId, SaftReportElementTypesEnum.Training, reportedAt),
                reportTrainingAmnt = ReportElementAmount(doc, closingId, SaftReportElementTypesEnum.Training, reportedAt),
                reportCorrLines = new[]
                {
                    new auditfileCompanyLocationCashregisterEventEventReportReportCorrLine
                    {
                        // Correction lines, price inquiries and other corrections are always one
                        // "NONE" row with count 0 and amount 0, and credit memos are always 0.
                        corrLineType = "NONE", corrLineNum = "0", corrLineAmnt = 0m
                    }
                },
                reportPriceInquiries = new[]
                {
                    new auditfileCompanyLocationCashregisterEventEventReportReportPriceInquiry
                    {
                        priceInquiryGroup = "NONE", priceInquiryNum = "0", priceInquiryAmnt = 0m
                    }
                },
                reportOtherCorrs = new[]
                {
                    new auditfileCompanyLocationCashregisterEventEventReportReportOtherCorr
                    {
                        otherCorrType = "NONE", otherCorrNum = "0", otherCorrAmnt = 0m
                    }
                },
                reportCreditSales = new auditfileCompanyLocationCashregisterEventEventReportReportCreditSales
                {
                    creditSalesNum = creditSales.Count.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    creditSalesAmnt = NorwaySaftMapper.Amnt(creditSales.Sum(t => t.TotalGrossAmount))
                },
                reportCreditMemos = new auditfileCompanyLocationCashregisterEventEventReportReportCreditMemos
                {
                    creditMemosNum = "0", creditMemosAmnt = 0m
                },
                reportGrandTotalSales = NorwaySaftMapper.Amnt(grandTotal?.Sales ?? 0),
                reportGrandTotalReturn = NorwaySaftMapper.Amnt(grandTotal?.Returns ?? 0),
                reportGrandTotalSalesNet = NorwaySaftMapper.Amnt(grandTotal?.SalesNet ?? 0)
            };
        }
        /// <summary>
        /// Keeps normal-sale groups booked up to the report and groups them by ID truncated to 35
        /// characters, so IDs sharing the first 35 characters merge into one row. An empty key
        /// becomes "00". DefaultIfEmpty adds a zero "00" row when the filter removes every group.
        /// </summary>
        private static auditfileCompanyLocationCashregisterEventEventReportReportArtGroup[] MapArtGroups(SaftDocument doc,
            string closingId, System.DateTimeOffset reportedAt)
        {
            if (doc.ItemGroups.TryGetValue(closingId, out var itemGroups) && itemGroups.Count > 0)
                return itemGroups
                    .Where(g => g.DocumentType == DocumentType.NormalSale && g.BookDate <= reportedAt)
                    .GroupBy(g => NorwaySaftMapper.Truncate(g.ItemGroupId, 35))
                    .Select(grp => new auditfileCompanyLocationCashregisterEventEventReportReportArtGroup
                    {
                        artGroupID = string.IsNullOrEmpty(grp.Key) ? "00" : grp.Key,
                        artGroupNum = grp.Count(),
                        artGroupAmnt = NorwaySaftMapper.Amnt(grp.Sum(g => g.GrossAmount))
                    })
                    .DefaultIfEmpty(DefaultArtGroup())
                    .ToArray();
            // Reached when the closing has no item-group list or an empty one.
            return new[] { DefaultArtGroup() };
        }
        private static auditfileCompanyLocationCashregisterEventEventReportReportArtGroup DefaultArtGroup()
        {
            return new auditfileCompanyLocationCashregisterEventEventReportReportArtGroup
            {
                artGroupID = "00", artGroupNum = 0, artGroupAmnt = 0m
            };
        }
        /// <summary>
        /// Payments are taken from the transactions' GUIDs, collected in a hash set for lookup, and
        /// grouped by mapped payment code. A payment with no type, or one missing from the mapping,
        /// falls under "12999". Example: payments of 100 and 50 mapping to the same code give one
        /// row with num "2" and the Amnt of 150.
        /// </summary>
        private static auditfileCompanyLocationCashregisterEventEventReportReportPayment[] MapPayments(SaftDocument doc, System.Collections.Generic.List<SaftCashTransaction> transactions)
        {
            var guids = new System.Collections.Generic.HashSet<System.Guid>(transactions.Select(t => t.DocumentGuid));
            var reportPayments = doc.CashTransactionsPayments
                .Where(kvp => guids.Contains(kvp.Key))
                .SelectMany(kvp => kvp.Value)
                .GroupBy(p => NorwaySaftMapper.PaymentTypeBasicId(p.PaymentType.HasValue &&
                    NorwayValidation.PaymentTypeMapping.TryGetValue(p.PaymentType.Value, out var no) ? no : "12999"))
                .Select(grp => new auditfileCompanyLocationCashregisterEventEventReportReportPayment
                {
                    paymentType = grp.Key,
                    paymentNum = grp.Count().ToString(System.Globalization.CultureInfo.InvariantCulture),
                    paymentAmnt = NorwaySaftMapper.Amnt(grp.Sum(p => p.Amount))
                })
                .ToArray();
            if (reportPayments.Length == 0)
                return new[]
                {
                    new auditfileCompanyLocationCashregisterEventEventReportReportPayment
                    {
                        // With no payments, one zero row under code "12001" is returned.
                        paymentType = NorwaySaftMapper.PaymentTypeBasicId("12001"),
                        paymentNum = "0",
                        paymentAmnt = 0m
                    }
                };
            return reportPayments;
        }
        /// <summary>
        /// Lines without VAT are skipped, and the rest are grouped by VAT identification. vatPerc
        /// comes from the first line of each group, so lines in one group are taken to share a
        /// percentage. Net and tax values are summed per group.
        /// </summary>
        private static auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat[] MapCashSalesVat(SaftDocument doc,
            System.Collections.Generic.List<SaftCashTransaction> transactions)
        {
            var vats = transactions
                .Where(t => doc.CashTransactionLines.ContainsKey(t.DocumentGuid))
                .SelectMany(t => doc.CashTransactionLines[t.DocumentGuid])
                .Where(l => l.Vat != null)
                .GroupBy(l => l.Vat.VatIdentification)
                .Select(grp =>
                {
                    // The tax sum is rounded once and reused for both the amount and its sign:
                    // -12.5 gives D, while zero or positive gives C.
                    var taxAmount = NorwaySaftMapper.Amnt(grp.Sum(l => l.Vat.TaxValue));
                    return new auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat
                    {
                        vatCode = grp.Key.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        vatPerc = grp.First().Vat.VatPercent,
                        cashSaleAmnt = NorwaySaftMapper.Amnt(grp.Sum(l => l.Vat.NetValue)),
                        vatAmnt = taxAmount,
                        vatAmntTp = taxAmount < 0 ? Debitcredittype.D : Debitcredittype.C
                    };
                })
                .ToArray();
            if (vats.Length == 0)
                return new[]
                {
                    new auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat
                    {
                        // With no VAT lines, a single zero row under code 5 is returned.
                        vatCode = 5.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        vatPerc = 0m,
                        cashSaleAmnt = 0m,
                        vatAmnt = 0m,
                        vatAmntTp = Debitcredittype.C
                    }
                };
            return vats;
        }
        private static string ReportElementCount(SaftDocument doc, string closingId, SaftReportElementTypesEnum type, System.DateTimeOffset reportedAt)
        {
            // A missing or null element list gives "0"; the count is formatted with invariant
            // culture.
            var count = doc.ReportElements.TryGetValue(closingId, out var elements) && elements != null ? elements.Count(e => e.ElementType == type && WasRegisteredBy(e, reportedAt)) : 0;
            return count.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        private static decimal ReportElementAmount(SaftDocument doc, string closingId, SaftReportElementTypesEnum type, System.DateTimeOffset reportedAt)
        {
            // Elements without a Value are left out of the amount but still counted by
            // ReportElementCount, so a count can exceed the number of summed values.
            if (doc.ReportElements.TryGetValue(closingId, out var elements) && elements != null)
                return NorwaySaftMapper.Amnt(elements
                    .Where(e =>
                    {
                        // Filters on type, presence of a value and entry time together, so an
                        // element must pass all three to be summed.
                        return e.ElementType == type && e.Value.HasValue && WasRegisteredBy(e, reportedAt);
                    })
                    .Sum(e => e.Value.Value));
            return 0m;
        }
        private static bool WasRegisteredBy(SaftReportElement element, System.DateTimeOffset reportedAt)
        {
            // An element without a system entry date counts for every report of its closing.
            return element.SystemEntryDate.HasValue ? element.SystemEntryDate.Value <= reportedAt : true;
        }
        private static string AuditLogCount(SaftDocument doc, LogEntryType type, System.DateTimeOffset? periodStart, System.DateTimeOffset reportedAt)
        {
            return InPeriod(doc, type, periodStart, reportedAt).Count().ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        private static decimal AuditLogAmount(SaftDocument doc, LogEntryType type, System.DateTimeOffset? periodStart, System.DateTimeOffset reportedAt)
        {
            // Entries without an amount are skipped in the sum but still counted by AuditLogCount.
            return NorwaySaftMapper.Amnt(InPeriod(doc, type, periodStart, reportedAt).Where(e => e.Amount != null).Sum(e => e.Amount.Value));
        }
        /// <summary>
        /// The period is open at the start and closed at the end, so an entry recorded exactly at a
        /// previous report's book date belongs to that earlier report. The query is lazy, and each
        /// caller enumerates it again.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<SaftAuditLogEntry> InPeriod(SaftDocument doc, LogEntryType type,
            System.DateTimeOffset? periodStart, System.DateTimeOffset reportedAt)
        {
            return doc.AuditLogEntries.Where(e =>
            {
                // RecordDateTime is marked as local, so the DateTimeOffset gets the machine's
                // local offset, not that of the time zone passed to MapClosingEvents. The
                // comparisons then compare UTC instants.
                var recordedAt = new System.DateTimeOffset(System.DateTime.SpecifyKind(e.RecordDateTime, System.DateTimeKind.Local));
                return e.LogEntryType == type
                    && (periodStart == null || recordedAt > periodStart.Value)
                    && recordedAt <= reportedAt;
            });
        }
    }
}
