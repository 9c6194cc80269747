/*
 * Bundles what a SAF-T collection client factory is given: the document and audit log storage
 * providers, the fiscal client, the date range and time zone, a certificate, and output options
 * such as raw export, workflow type and amount precision.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Storage.AuditLog;
using NorleZo.Fiscalisation.Storage.DocumentStorage;
using System;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    public class SaftCollectionClientFactoryParameter
    {
        public string UserId { get; set; }
        public IDocumentStorageProvider DocumentStorageProvider { get; set; }
        public AuditLogStorageProvider AuditLogStorageProvider { get; set; }
        public FiscalClient FiscalClient { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public string IdentificationString { get; set; }
        public TimeZoneInfo TimeZoneInfo { get; set; }
        public string CertificatePem { get; set; }
        public bool ExportRawData { get; set; }
        public SaftWorkflowManagerTypesEnum SaftWorkflowManagerType { get; set; }
        public int AmountDecimalPlaces { get; set; }
        /// <summary>
        /// Defaults to UTF-8 when the caller does not set it.
        /// </summary>
        public Encoding Encoding { get; set; } = Encoding.UTF8;
    }
}
