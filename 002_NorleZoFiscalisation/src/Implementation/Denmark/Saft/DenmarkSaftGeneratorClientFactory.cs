/*
 * Builds the Danish SAF-T stream generator from a client factory parameter. It combines document
 * and audit log repositories over the client's storage, the shared data extractor, a
 * DenmarkSaftMapper in the parameter's time zone, a writer and a workflow manager. All parts are
 * bounded by the same FromDate and ToDate. Only the two closing-identifier workflows and the XML
 * and zipped XML writers are listed as allowed.
 */
using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Implementation.Denmark.Model;
using NorleZo.Fiscalisation.Implementation.Saft;
using NorleZo.Fiscalisation.Implementation.Saft.Implementation;
using NorleZo.Fiscalisation.Implementation.Saft.Implementation.Client;
using NorleZo.Fiscalisation.Implementation.Saft.Models;

namespace NorleZo.Fiscalisation.Implementation.Denmark.Saft
{
    /// <summary>
    /// Denmark SAF-T generator client factory: documents and audit log of the client storage, the
    /// common data extractor and <see cref="DenmarkSaftMapper"/>, split by closing.
    /// </summary>
    internal class DenmarkSaftGeneratorClientFactory : BaseSaftGeneratorFactory<auditfile>, ISaftStreamGeneratorFactory<SaftStreamClientFactoryParameter>
    {
        /// <summary>
        /// A single shared instance; the private constructor keeps it the only one.
        /// </summary>
        public static DenmarkSaftGeneratorClientFactory Instance { get; } = new DenmarkSaftGeneratorClientFactory();

        private DenmarkSaftGeneratorClientFactory() { }

        /// <summary>
        /// Each access builds a new set, so a caller cannot change the allowed values seen by a
        /// later call.
        /// </summary>
        protected override HashSet<SaftWorkflowManagerTypesEnum> AllowedWorkflowManagerTypes => new HashSet<SaftWorkflowManagerTypesEnum>
        {
            SaftWorkflowManagerTypesEnum.ByClosingIdentifier_ExportPerClose,
            SaftWorkflowManagerTypesEnum.ByClosingIdentifier_NoExportPerClose
        };

        /// <summary>
        /// The zipped writer is the one ExportSaft picks when one file per closing is wanted.
        /// </summary>
        protected override HashSet<SaftWriterTypesEnum> AllowedWriterTypes => new HashSet<SaftWriterTypesEnum>
        {
            SaftWriterTypesEnum.Xml,
            SaftWriterTypesEnum.XmlZip
        };

        /// <summary>
        /// A null parameter throws before any part is built. The writer receives the writer type,
        /// encoding and identification string; the workflow manager receives the workflow type and
        /// the period bounds.
        /// </summary>
        public ISaftStreamGenerator CreateStreamGenerator(SaftStreamClientFactoryParameter parameter)
        {
            if (parameter == null)
                throw new ArgumentNullException(nameof(parameter));

            return new SaftStreamGenerator<auditfile>(CreateDocumentRepository(parameter), CreateLogRepository(parameter), CreateDataExtractor(parameter),
                new DenmarkSaftMapper(parameter.TimeZoneInfo), CreateWriter(parameter.WriterType, parameter.Encoding, parameter.IdentificationString),
                CreateWorkflowManager(parameter.SaftWorkflowManagerType, parameter.FromDate, parameter.ToDate));
        }

        /// <summary>
        /// The extractor gets the same FromDate and ToDate as both repositories and the workflow
        /// manager, so every part works on one time window.
        /// </summary>
        private static ISaftDataExtractor CreateDataExtractor(SaftCollectionClientFactoryParameter parameter) => new BaseSaftDataExtractor(parameter.FiscalClient, parameter.UserId, false, parameter.ExportRawData, parameter.CertificatePem, parameter.FromDate, parameter.ToDate, SaftDataExtractionTypesEnum.Undefined);
        private static ISaftDocumentRepository CreateDocumentRepository(SaftCollectionClientFactoryParameter parameter) => new ClientSaftDocumentRepository(parameter.DocumentStorageProvider, parameter.FromDate, parameter.ToDate);
        private static ISaftAuditLogRepository CreateLogRepository(SaftCollectionClientFactoryParameter parameter) => new ClientSaftAuditLogRepository(parameter.AuditLogStorageProvider, parameter.FromDate, parameter.ToDate);
    }
}
