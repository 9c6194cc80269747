using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    /// <summary>
    /// All data collected for one export, grouped by document or master-data key.
    /// </summary>
    public class SaftDocument
    {
        /// <summary>
        /// Collections are get-only and created up front, so callers add entries and never hit
        /// null.
        /// </summary>
        public SaftGeneralInfo GeneralInfo { get; } = new SaftGeneralInfo();
        /// <summary>
        /// Grand totals keyed by a string key; each total keeps sales, net sales and returns.
        /// </summary>
        public Dictionary<string, SaftGrandTotal> GrandTotalSales { get; } = new Dictionary<string, SaftGrandTotal>();
        /// <summary>
        /// Key = DocumentIdentified. Closing Y/Z/PV
        /// <para>This contains Both Variable and Fiscal</para>
        /// </summary>
        public Dictionary<string, SaftClosingEvent> ClosingsEvents { get; } = new Dictionary<string, SaftClosingEvent>();
        public Dictionary<string, SaftArticle> Articles { get; } = new Dictionary<string, SaftArticle>();
        public Dictionary<string, SaftUser> Users { get; } = new Dictionary<string, SaftUser>();
        public Dictionary<string, SaftPartner> Partners { get; } = new Dictionary<string, SaftPartner>();
        /// <summary>
        /// Each key holds a list, because several entries can share one item group id.
        /// </summary>
        public Dictionary<string, List<SaftItemGroup>> ItemGroups { get; } = new Dictionary<string, List<SaftItemGroup>>();
        /// <summary>
        /// Key = Document Guid
        /// </summary>
        public Dictionary<Guid, SaftCashTransaction> CashTransactions { get; } = new Dictionary<Guid, SaftCashTransaction>();
        /// <summary>
        /// Key = Document Guid
        /// </summary>
        public Dictionary<Guid, List<SaftCashTransactionLine>> CashTransactionLines { get; } = new Dictionary<Guid, List<SaftCashTransactionLine>>();
        /// <summary>
        /// Rates for Sum by Net Value for every Tax Percent
        /// Key = Document Guid
        /// </summary>
        public Dictionary<Guid, List<SaftCashTransactionLineVat>> NetValuePossitionsCashTransactionsVat { get; } = new Dictionary<Guid, List<SaftCashTransactionLineVat>>();
        /// <summary>
        /// Rates for Sum by Gross Value For every Tax Percent
        /// Key contains Document Guid
        /// </summary>
        public Dictionary<Guid, List<SaftCashTransactionLineVat>> NoNetValuePositionsCashTransactionsVat { get; } = new Dictionary<Guid, List<SaftCashTransactionLineVat>>();
        /// <summary>
        /// Key contains Document Guid
        /// </summary>
        public Dictionary<Guid, List<SaftPayment>> CashTransactionsPayments { get; } = new Dictionary<Guid, List<SaftPayment>>();
        /// <summary>
        /// Additional fields from fiscal responses, keyed by Document Guid.
        /// </summary>
        public Dictionary<Guid, Dictionary<string, object>> ResponseAdditionalFields { get; } = new Dictionary<Guid, Dictionary<string, object>>();

        public Dictionary<string, List<SaftReportElement>> ReportElements { get; } = new Dictionary<string, List<SaftReportElement>>();
        /// <summary>
        /// Sets keep each VAT identification and book date only once, however many documents repeat
        /// them.
        /// </summary>
        public HashSet<int> VatIdentifications { get; } = new HashSet<int>();
        public HashSet<DateTimeOffset> BookDates { get; } = new HashSet<DateTimeOffset>();
        public List<SaftAuditLogEntry> AuditLogEntries { get; } = new List<SaftAuditLogEntry>();
    }
}
