/*
 * Builds the Lithuanian detailed and summary fiscal reports from stored Z-report documents, and
 * checks that the USB security stick firmware is supported on the current platform.
 * _GetFiscalDayDocuments picks the Z-reports that fall in a report-number or date range, scanning
 * the newest first and stopping once it passes the lower bound. Both report builders then fill the
 * common header through _MapHeader and turn each tax line into a VAT line through _MapVatDetail.
 * The fiscal and non-fiscal document counts in the header come from the end-of-day documents in
 * local storage, not from the Z-reports themselves.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorleZo.Fiscalisation.Implementation.Lithuania.Communication;
using NorleZo.Fiscalisation.Implementation.Lithuania.iEka;
using NorleZo.Fiscalisation.Implementation.Lithuania.Model;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using FiscalResponse = NorleZo.Fiscalisation.FiscalResponse;

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    public sealed partial class TrustedFiscalModuleLithuania
    {
        /// <summary>
        /// Throws InvalidOperationException when the proxy is null or reports no version. Otherwise
        /// it needs one SupportedHardware entry that matches the version, the security-stick type
        /// and the current platform all together, and throws NotImplementedException when there is
        /// none.
        /// </summary>
        private void _CheckSupportedFirmwareVersion(SmMethodCallProxy proxy)
        {
            var version = proxy?.GetFirmwareVersion();
            if (version == null)
            {
                throw new InvalidOperationException("Firmware version cannot be determined");
            }
            _logger.LogInformation($"USB Security stick version: {version}");
            var platformType = PlatformType.Undefined;
            platformType = Fiscalisation.PlatformTypeHelper.GetCurrentPlatformType();
 
            if (!CountryProperties.SupportedHardware.Any(h => h.Version == version && h.HardwareType == SupportedHardwareType.SecurityUsbStick && h.Platform.Contains(platformType)))
            {
                throw new NotImplementedException($"Firmware version {version} is not supported for OS: {platformType}");
            }
        }

        /// <summary>
        /// Adds one ZReportDetail per selected Z-report, in the order selection returns them
        /// (newest first). Each keeps its own VAT lines without merging them. An empty selection
        /// throws, so _MapHeader never runs Min/Max over an empty list.
        /// </summary>
        private LithuaniaFiscalReportDetailed _GetFiscalReportDetail(int? reportIdFrom = null, int? reportIdTo = null, DateTime? fromDate = null, DateTime? tillDate = null)
        {
            LithuaniaFiscalReportDetailed report = new LithuaniaFiscalReportDetailed();
            var fiscalDayDocuments = _GetFiscalDayDocuments(reportIdFrom, reportIdTo, fromDate, tillDate);
            if (fiscalDayDocuments.Count == 0)
            {
                throw new Exception("FiscalReportDetail: No reports found in given range!");
            }
            _MapHeader(report, fiscalDayDocuments);
            report.ZReportDetails = new List<LithuaniaFiscalReportZReportDetail>();
            foreach (var document in fiscalDayDocuments)
            {
                // Sales excluding VAT add up salesAmountAfterTax for the tax lines whose taxAmount
                // equals 0. For lines (100, tax 0) and (121, tax 21) the result is 100. A missing
                // or non-numeric taxChangeNumber counts as 1.
                var zReportDetail = new LithuaniaFiscalReportZReportDetail()
                {
                    AmountOfSalesExcludeVat = document.fiscalDay.documentFiscalAmounts?.salesOperationData?.salesOperationTaxDetails?.Sum(t => t.taxAmount == 0 ? t.salesAmountAfterTax : 0) ?? 0,
                    LastVatChange = document.fiscalDay.fiscalDayTaxData?.lastTaxChangeDateTime ?? DateTime.MinValue,
                    CountOfTaxRateChanges = int.TryParse(document.fiscalDay.fiscalDayTaxData?.taxChangeNumber, out int taxChanges) ? taxChanges : 1,
                };
                zReportDetail.VatDetails = new List<LithuaniaFiscalReportVatDetail>();
                // With no tax details, VatDetails stays an empty list rather than null.
                if (document.fiscalDay.documentFiscalAmounts?.salesOperationData?.salesOperationTaxDetails != null)
                {
                    foreach (var taxLine in document.fiscalDay.documentFiscalAmounts?.salesOperationData?.salesOperationTaxDetails)
                    {
                        zReportDetail.VatDetails.Add(_MapVatDetail(document, taxLine));
                    }
                }
                zReportDetail.FiscalDayDocument = document;
                report.ZReportDetails.Add(zReportDetail);
            }
            return report;
        }

        /// <summary>
        /// Aggregates all selected Z-reports into one summary. The tax-change date and count take
        /// the maximum across days, and the sales figures are summed.
        /// </summary>
        private LithuaniaFiscalReportSummary _GetFiscalReportSummary(int? reportIdFrom = null, int? reportIdTo = null, DateTime? fromDate = null, DateTime? tillDate = null)
        {
            LithuaniaFiscalReportSummary report = new LithuaniaFiscalReportSummary();
            var fiscalDayDocuments = _GetFiscalDayDocuments(reportIdFrom, reportIdTo, fromDate, tillDate);
            if (fiscalDayDocuments.Count == 0)
            {
                throw new Exception("FiscalReportSummary: No reports found in given range!");
            }
            _MapHeader(report, fiscalDayDocuments);
            // Counts the calendar days from the earliest to the latest report date, inclusive. For
            // reports on the 3rd and the 5th this gives 2 + 1 = 3, even when the 4th has no
            // report.
            report.AmountOfDays = (fiscalDayDocuments.Max(f => f.documentHeader.documentDateTime.Date) - fiscalDayDocuments.Min(f => f.documentHeader.documentDateTime.Date)).Days + 1;
            report.AmountOfZReports = fiscalDayDocuments.Count;
            report.VatDetails = _CreateVatDetailsList(fiscalDayDocuments);
            report.LastVatChange = fiscalDayDocuments.Max(f => f.fiscalDay.fiscalDayTaxData?.lastTaxChangeDateTime ?? DateTime.MinValue);
            report.CountOfTaxRateChanges = fiscalDayDocuments.Max(f => int.TryParse(f.fiscalDay.fiscalDayTaxData?.taxChangeNumber, out int taxChanges) ? taxChanges : 1);
            report.AmountOfSalesExcludeVat = fiscalDayDocuments.Sum(f => f.fiscalDay.documentFiscalAmounts?.salesOperationData?.salesOperationTaxDetails?.Sum(t => t.taxAmount == 0 ? t.salesAmountAfterTax : 0) ?? 0);
            return report;
        }

        /// <summary>
        /// Gathers every tax line from every day, then merges the lines that share both rate and
        /// code. For example, 21% lines of 121/21 and 242/42 become one line of 363/63. The same
        /// rate with different descriptions stays on separate lines, because the code comes from
        /// each day's tax table.
        /// </summary>
        private List<LithuaniaFiscalReportVatDetail> _CreateVatDetailsList(List<FiscalDayDocument> fiscalDayDocuments)
        {
            List<LithuaniaFiscalReportVatDetail> vatDetails = new List<LithuaniaFiscalReportVatDetail>();
            foreach (var document in fiscalDayDocuments)
            {
                if (document.fiscalDay.documentFiscalAmounts?.salesOperationData?.salesOperationTaxDetails != null)
                {
                    foreach (var taxLine in document.fiscalDay.documentFiscalAmounts.salesOperationData.salesOperationTaxDetails)
                    {
                        vatDetails.Add(_MapVatDetail(document, taxLine));
                    }
                }
            }

            var consolidatedVatDetails = vatDetails.GroupBy(v => new { v.VatRate, v.VatCode }).Select(g => new LithuaniaFiscalReportVatDetail
            {
                VatRate = g.Key.VatRate,
                VatCode = g.Key.VatCode,
                AmountOfSales = g.Sum(v => v.AmountOfSales),
                AmountOfVat = g.Sum(v => v.AmountOfVat),
            }).ToList();
            return consolidatedVatDetails;
        }

        /// <summary>
        /// Needs a complete, ordered number range or a complete, ordered date range. If neither
        /// holds, it throws before any storage access.
        /// </summary>
        private List<FiscalDayDocument> _GetFiscalDayDocuments(int? reportIdFrom, int? reportIdTo, DateTime? fromDate, DateTime? tillDate)
        {
            if (!(reportIdFrom.HasValue && reportIdTo.HasValue && reportIdFrom <= reportIdTo) && !(fromDate.HasValue && tillDate.HasValue && fromDate <= tillDate))
            {
                throw new ArgumentOutOfRangeException("From must be greater than to and both values have to be set!");
            }

            List<FiscalDayDocument> fiscalDayDocuments = new List<FiscalDayDocument>();
            // Includes queued, sent, successful and failed documents, so a Z-report counts
            // whatever its transmission outcome. Only the date bounds go to the query; the number
            // bounds are applied in the loop.
            var authorityDocumentStatus = AuthorityDocumentStatus.Queued | AuthorityDocumentStatus.Sent | AuthorityDocumentStatus.Success | AuthorityDocumentStatus.Error;
            var payloadIdAndDates = _authorityCommunication.GetDocumentIdentifierAndDates(authorityDocumentStatus, fromDate: fromDate, tillDate: tillDate);
            // Sorts descending by the second date of each entry. The early breaks below depend on
            // this order: once one document falls below a lower bound, all the following ones are
            // taken to be lower as well.
            foreach (var payloadIdAndDate in payloadIdAndDates.OrderByDescending(kvp => kvp.Value.Item2))
            {
                // Missing or empty content aborts the whole selection instead of skipping that
                // document.
                AuthorityCommunicationTransferData AuthorityCommunicationTransferData = _authorityCommunication.GetAuthorityDocumentContent(payloadIdAndDate.Key);
                if (AuthorityCommunicationTransferData == null || string.IsNullOrEmpty(AuthorityCommunicationTransferData.RawData))
                {
                    throw new InvalidOperationException("Failed to read AuthorityCommunicationTransferData.");
                }
                var iekaAuthorityCommunicationTransferData =
                    JsonConvert.DeserializeObject<IekaAuthorityCommunicationTransferData>(AuthorityCommunicationTransferData.RawData);            

                if (iekaAuthorityCommunicationTransferData == null)
                {
                    throw new InvalidOperationException("Failed to deserialize IekaAuthorityCommunicationTransferData.");
                }

                // Documents that are not Z-reports are ignored.
                if (iekaAuthorityCommunicationTransferData.IekaDocumentType == IekaDocumentType.ZReport)
                {
                    var fiscalDayDocument = ((JObject)(iekaAuthorityCommunicationTransferData.IekaDocument)).ToObject<FiscalDayDocument>();
                    if (fiscalDayDocument == null)
                    {
                        throw new InvalidOperationException("Failed to deserialize FiscalDayDocument.");
                    }
                    int? zNumber = fiscalDayDocument.documentHeader?.specificDocumentTypeNumber?.fiscalDayNumber;
                    DateTime? zNumberDate = fiscalDayDocument.documentHeader?.documentDateTime;

                    // A report above reportIdTo is skipped, but the scan goes on. A null number or
                    // a null upper bound lets the document through.
                    if (zNumber == null || reportIdTo == null || zNumber <= reportIdTo)
                    {
                        if (zNumber != null && reportIdFrom != null && zNumber < reportIdFrom)
                        {
                            // With reportIdFrom 5 and reportIdTo 7, scanning 9, 8, 7, 6, 5, 4
                            // skips 9 and 8, adds 7, 6 and 5, and stops at 4.
                            break;  //Exit foreach
                        }
                        // Same pattern for dates: documents after tillDate are skipped, and a
                        // document without a date passes this check.
                        if (tillDate == null || zNumberDate == null || (zNumberDate <= tillDate))
                        {
                            // The first document before fromDate ends the scan. A null document
                            // date never triggers this, because the comparison with null is false.
                            if (fromDate != null && zNumberDate < fromDate)
                            {
                                break;  //Exit foreach
                            }
                            fiscalDayDocuments.Add(fiscalDayDocument);
                        }
                    }
                }
            }
            return fiscalDayDocuments;
        }

        /// <summary>
        /// Fills the header fields shared by both report types. Legal persons get company name,
        /// address, VAT number and company code. Other clients get first name, last name and VAT
        /// number.
        /// </summary>
        private T _MapHeader<T>(T report, List<FiscalDayDocument> fiscalDayDocuments) where T : LithuaniaFiscalReportBase
        {
            if (FiscalClient.IsLegalPerson)
            {
                report.CompanyName = FiscalClient.CompanyName;
                report.AddressOfInstallation = String.Join(" ", FiscalClient.StoreAddress.PostalCode, FiscalClient.StoreAddress.City, FiscalClient.StoreAddress.FullStreet);
                report.CompanyVatNumber = FiscalClient.CompanyVatNumber;
                report.CompanyCode = FiscalClient.CompanyBusinessIdenticationNumber;
            }
            else
            {
                report.SelfEmployedName = FiscalClient.Firstname;
                report.SelfEmployedSureName = FiscalClient.Lastname;
                report.SelfEmployedVatNumber = FiscalClient.CompanyVatNumber;
            }

            report.NonFiscalSerialNumber = -1;
            report.ClosingReportNumber = -2;
            report.CommonDocumentNumber = String.Empty;
            // The number and date ranges come from the documents actually selected, not from the
            // requested bounds. A request for 1..10 when only reports 3..6 exist shows 3..6.
            report.ReportZNumberFrom = fiscalDayDocuments.Min(f => f.documentHeader.specificDocumentTypeNumber.fiscalDayNumber);
            report.ReportZNumberTo = fiscalDayDocuments.Max(f => f.documentHeader.specificDocumentTypeNumber.fiscalDayNumber);
            report.DateRangeFrom = fiscalDayDocuments.Min(f => f.documentHeader.documentDateTime);
            report.DateRangeTo = fiscalDayDocuments.Max(f => f.documentHeader.documentDateTime);
            // Grand totals are summed across all selected days, and a day without counters
            // contributes 0.
            report.GrandTotalOfSales = fiscalDayDocuments.Sum(f => f.fiscalDay.counters?.GTSales ?? 0);
            report.GrandTotalOfPurchases = fiscalDayDocuments.Sum(f => f.fiscalDay.counters?.GTBuying ?? 0);
            var storedDocuments = FiscalStorageProvider.DocumentStorageProvider.FetchStoredDocuments(report.DateRangeFrom.DateTime, report.DateRangeTo.DateTime).Where(e => e.Document.DocumentType == DocumentType.EndOfDay).ToList();
            // Keeps end-of-day documents booked between the first and last Z-report times. Before
            // the upper comparison, the BookDate has its milliseconds dropped: 12:00:00.700
            // becomes 12:00:00.000 and still matches a DateRangeTo of 12:00:00.000. The lower
            // bound is compared without this truncation.
            var storedDocumentsRanged = storedDocuments.Where(e => e.Document.BookDate >= report.DateRangeFrom && e.Document.BookDate.AddMilliseconds(-(e.Document.BookDate.Millisecond)) <= report.DateRangeTo).ToList();
            // Adds up each stored document's daily fiscal and non-fiscal counts, and a missing
            // FiscalResponse contributes 0.
            report.NumberOfFiscalDocuments = storedDocumentsRanged.Sum(p => p.FiscalResponse?.DayFiscalDocNr() ?? 0);
            report.NumberOfNonFiscalDocuments = storedDocumentsRanged.Sum(p => p.FiscalResponse?.DayNonFiscalDocNr() ?? 0);
            // The report timestamp is the generation time, not the time of any Z-report.
            report.DateTime = DateTimeOffset.Now;
            report.UniqueCashRegisterNumberIeka = ClientConfiguration.CashRegisterRegistrationNo;
            report.IdNumberOfSecurityModule = ClientConfiguration.SecurityModuleRegistrationNo;

            return report;
        }

        /// <summary>
        /// Takes VatCode from the first entry in that day's tax table whose rate matches the line,
        /// and falls back to a fixed text when the table or the entry is missing. A null taxAmount
        /// becomes 0 here.
        /// </summary>
        private LithuaniaFiscalReportVatDetail _MapVatDetail(FiscalDayDocument fiscalDayDocument, SalesOperationTaxLine taxLine)
        {
            var detail = new LithuaniaFiscalReportVatDetail()
            {
                VatRate = taxLine.taxRate,
                VatCode = fiscalDayDocument.fiscalDay.fiscalDayTaxData?.fiscalDayTaxTables?.FirstOrDefault(t => t.taxRate == taxLine.taxRate)?.taxDescription
                            ?? "Vat Code not available!",
                AmountOfSales = taxLine.salesAmountAfterTax,
                AmountOfVat = taxLine.taxAmount ?? 0,
            };
            return detail;
        }
    }
}
