/*
 * Plain data holder for one closing event, with its report type and the company, store and
 * terminal it belongs to. Cash transactions, item groups and report elements carry a closing
 * identifier of the same kind.
 */
using NorleZo.Fiscalisation.Model.AuditLog;

namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    using System;

    public class SaftClosingEvent
    {
        public string ClosingIdentifier { get; set; }

        public Guid DocumentGuid { get; set; }

        public LogEntryType LogEntryType { get; set; }

        public string UserId { get; set; }

        public DateTimeOffset BookDate { get; set; }

        public SaftReportTypesEnum ReportType { get; set; }
        public string CompanyName { get; set; }

        public string CompanyIdentification { get; set; }

        public string StoreNumber { get; set; }

        public string TerminalNumber { get; set; }
    }
}
