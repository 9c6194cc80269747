namespace NorleZo.Fiscalisation.Implementation.Canada.Model
{
    /// <summary>
    /// Define the User Report
    /// </summary>
    public class UserReportCanada
    {
        /// <summary>
        /// Business Identification Number. Mandatory
        /// </summary>
        public string BusinessIdentificationNumber { get; set; }
        /// <summary>
        /// Tax number.
        /// </summary>
        public string TaxNumber { get; set; }
        /// <summary>
        /// Company name.
        /// </summary>
        public string CompanyName { get; set; }
        /// <summary>
        /// Fiscal document number
        /// </summary>
        public string LastFiscalDocumentNumber { get; set; }
        /// <summary>
        /// Summary value of calculated sums of all shift fiscal document line subsumtotal, without checkout rounding.
        /// </summary>
        public string SumGrossValue { get; set; }
        /// <summary>
        /// The report creation datetime.
        /// </summary>
        public string BookDate { get; set; }
        /// <summary>
        /// The year.
        /// </summary>
        public string Year { get; set; }
        /// <summary>
        /// Number of transactions.
        /// </summary>
        public int CountTransactions { get; set; }
        /// <summary>
        /// Number of payment transactions.
        /// </summary>
        public int CountPaymentTransactions { get; set; }
        /// <summary>
        /// Total net value.
        /// </summary>
        public string TotalNetValue { get; set; }
        /// <summary>
        /// Total tax value.
        /// </summary>
        public string TotalTaxValue { get; set; }
        /// <summary>
        /// Second total tax value.
        /// </summary>
        public string TotalTaxValue2 { get; set; }
        /// <summary>
        /// Total gross value.
        /// </summary>
        public string TotalGrossValue { get; set; }
        /// <summary>
        /// Total amount of fiscal document checkout rounding differences.
        /// </summary>
        public string TotalAdjustedAmount { get; set; }
        /// <summary>
        /// Total gross value of all fiscal documents with checkout rounding.
        /// </summary>
        public string TotalGrossValueWithRounding { get; set; }
        /// <summary>
        /// Sequential number of multi SRS.
        /// </summary>
        public string MultiSrs { get; set; }
        /// <summary>
        /// Device id.
        /// </summary>
        public string DeviceId { get; set; }
        /// <summary>
        /// Sequential number of multi user.
        /// </summary>
        public string MultiUser { get; set; }
        /// <summary>
        /// Device identifier.
        /// </summary>
        public string DeviceIdentifier { get; set; }
        /// <summary>
        /// SRS identifier value defined by the tax inspector during its registration process in SRS.
        /// </summary>
        public string SrsIdentifier { get; set; }
        /// <summary>
        /// The fiscal software version.
        /// </summary>
        public string SrsVersion { get; set; }
        /// <summary>
        /// Last user login.
        /// </summary>
        public string LastUserLogin { get; set; }
        /// <summary>
        /// Shiftcloser creation date time.
        /// </summary>
        public string ReportCreatedAt { get; set; }
        /// <summary>
        /// Digital signature of client report data.
        /// </summary>
        public string DigitalSignature { get; set; }
        /// <summary>
        /// Last fiscal document fingerprint.
        /// </summary>
        public string Fingerprint { get; set; }
        /// <summary>
        /// Company address.
        /// </summary>
        public string CompanyAddress { get; set; }
    }
}
