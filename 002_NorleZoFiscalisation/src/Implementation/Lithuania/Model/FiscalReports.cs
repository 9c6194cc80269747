/*
 * Holds the data for Lithuanian fiscal reports. The base class carries the company or
 * self-employed identity, the report range and the grand totals. Two subclasses fix the report
 * title in their constructors: the detailed report adds one entry per Z report, and the summary
 * report adds VAT totals for the whole range. The VAT and Z-report detail classes hold the nested
 * rows.
 */
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.Model
{
    /// <summary>
    /// Both the company fields and the self-employed fields are present; nothing here checks which
    /// set is filled.
    /// </summary>
    public class LithuaniaFiscalReportBase
    {
        public String CompanyName { get; set; }

        public String AddressOfInstallation { get; set; }

        public String CompanyVatNumber { get; set; }

        public String CompanyCode { get; set; }

        public String SelfEmployedName { get; set; }

        public String SelfEmployedSureName { get; set; }

        public String SelfEmployedVatNumber { get; set; }

        public String TitleOfReport { get; set; } // SUMINĖ FISKALINĖ ATASKAITA or IŠSAMI FISKALINĖ ATASKAITA

        public int NonFiscalSerialNumber { get; set; }

        public int ClosingReportNumber { get; set; }

        public String CommonDocumentNumber { get; set; }

        /// <summary>
        /// The report time and range use DateTimeOffset, while LastVatChange in the detail classes
        /// uses DateTime without an offset.
        /// </summary>
        public DateTimeOffset DateTime { get; set; }

        public DateTimeOffset DateRangeFrom { get; set; }

        public DateTimeOffset DateRangeTo { get; set; }

        /// <summary>
        /// Bounds of the Z report numbers the report covers, stored separately from the date range.
        /// </summary>
        public int ReportZNumberFrom { get; set; }

        public int ReportZNumberTo { get; set; }

        public Decimal GrandTotalOfSales { get; set; }

        public Decimal GrandTotalOfPurchases { get; set; }

        public Int64 NumberOfFiscalDocuments { get; set; }

        public Int64 NumberOfNonFiscalDocuments { get; set; }
        
        public String UniqueCashRegisterNumberIeka { get; set; }

        public String IdNumberOfSecurityModule { get; set; }

    }

    public class LithuaniaFiscalReportDetailed : LithuaniaFiscalReportBase
    {
        /// <summary>
        /// The constructor sets the title, but TitleOfReport has a public setter, so a later
        /// assignment can replace it.
        /// </summary>
        public LithuaniaFiscalReportDetailed()
        {
            TitleOfReport = "IŠSAMI FISKALINĖ ATASKAITA";
        }

        /// <summary>
        /// The list is not created by the constructor, so it stays null until a caller assigns it.
        /// </summary>
        public List<LithuaniaFiscalReportZReportDetail> ZReportDetails { get; set; }

    }

    public class LithuaniaFiscalReportSummary : LithuaniaFiscalReportBase
    {
        /// <summary>
        /// Sets the summary title; VatDetails, like the detailed report's list, starts as null.
        /// </summary>
        public LithuaniaFiscalReportSummary()
        {
            TitleOfReport = "SUMINĖ FISKALINĖ ATASKAITA";
        }

        public Int32 AmountOfDays { get; set; }

        public Int32 AmountOfZReports { get; set; }

        public List<LithuaniaFiscalReportVatDetail> VatDetails { get; set; }

        public DateTime LastVatChange { get; set; }

        public Int32 CountOfTaxRateChanges { get; set; }
        
        public Decimal AmountOfSalesExcludeVat { get; set; }
    }

    /// <summary>
    /// VatRate and VatCode are strings, so rates are kept as text, not as numbers.
    /// </summary>
    public class LithuaniaFiscalReportVatDetail
    {
        public String VatRate { get; set; }

        public String VatCode { get; set; }

        public Decimal AmountOfSales { get; set; }

        public Decimal AmountOfVat { get; set; }
    }

    /// <summary>
    /// One row per Z report in the detailed report. It has its own VAT rows and tax-change data and
    /// links to the fiscal day document it came from.
    /// </summary>
    public class LithuaniaFiscalReportZReportDetail
    {
        public List<LithuaniaFiscalReportVatDetail> VatDetails { get; set; }

        public Decimal AmountOfSalesExcludeVat { get; set; }

        public DateTime LastVatChange { get; set; }

        public Int32 CountOfTaxRateChanges { get; set; }

        public FiscalDayDocument FiscalDayDocument { get; set; }
    }
}
