/*
 * Plain data holder for the header data of a SAF-T export: the cash register software, the company
 * and store with their addresses, the fiscal country and the reporting period. SaftDocument
 * creates one instance in its read-only GeneralInfo property, so callers fill in that object
 * rather than replace it.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Portugal;
using System;

namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    public class SaftGeneralInfo
    {
        public string CurrentUserId { get; set; }
        public Guid UniqueClientId { get; set; }
        public int FiscalYearStartMonth { get; set; }
        public string CashRegisterCurrencyIsoCode { get; set; }
        public string CashRegisterSoftwareBrand { get; set; }
        public string CashRegisterSoftwareVersion { get; set; }
        public string CashRegisterSoftwareSoftwareCompany { get; set; }
        public string CompanyName { get; set; }
        public string CompanyBusinessIdenticationNumber { get; set; }
        public string CompanyTaxNumber { get; set; }
        public string StoreNumber { get; set; }
        public string TerminalNumber { get; set; }
        public FiscalCountry FiscalCountry { get; set; }
        public PlatformType? PlatformType { get; set; }
        public bool IsInCloud { get; set; }
        /// <summary>
        /// Kept as a System.Version object rather than a string.
        /// </summary>
        public Version AssemblyVersion { get; set; }
        public SaftAddress CompanyAddress { get; set; }
        public SaftAddress StoreAddress { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }

        public string FiscalRegion { get; set; }
        /// <summary>
        /// ProgramType, SoftwareCertificateNumber and BusinessSector are nullable, so null marks a
        /// value that was not supplied.
        /// </summary>
        public ProgramType? ProgramType { get; set; }
        public int? SoftwareCertificateNumber { get; set; }
        public string NifSoftwareProducer { get; set; }
        public bool CashVatSchema { get; set; }

        public BusinessSector? BusinessSector { get; set; }
        public bool ExportRawData { get; set; }
    }
}
