/*
 * Builds Norwegian SAF-T generators from a parameter object, through one shared instance. The
 * stream and collection variants are assembled the same way. Each gets document and audit-log
 * repositories bounded by the parameter's from/to dates, a NorwaySaftDataExtractor, a
 * NorwaySaftMapper and a workflow manager. Only the stream variant also gets a writer, built from
 * the writer type, encoding and identification string. The two allowed-type sets override the base
 * factory's members.
 */
using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Implementation.Norway.Saft.Model;
using NorleZo.Fiscalisation.Implementation.Saft;
using NorleZo.Fiscalisation.Implementation.Saft.Implementation;
using NorleZo.Fiscalisation.Implementation.Saft.Implementation.Client;
using NorleZo.Fiscalisation.Implementation.Saft.Models;

namespace NorleZo.Fiscalisation.Implementation.Norway.Saft
{
    /// <summary>
    /// Norway-specific SAF-T XML generator client factory. Supports the
    /// export workflow types:
    ///   - ByClosingIdentifier_NoExportPerClose
    ///   - ByDate_Monthly
    /// The XmlZip and Xml writer types are allowed.
    /// </summary>
    internal class NorwaySaftGeneratorClientFactory : BaseSaftGeneratorFactory<auditfile>, ISaftStreamGeneratorFactory<SaftStreamClientFactoryParameter>, ISaftCollectionGeneratorFactory<SaftCollectionClientFactoryParameter, auditfile>
    {
        /// <summary>
        /// Built once when the type is initialised. The private constructor leaves Instance as the
        /// only way to reach the factory.
        /// </summary>
        private static readonly NorwaySaftGeneratorClientFactory _instance = new NorwaySaftGeneratorClientFactory();

        private NorwaySaftGeneratorClientFactory() { }

        public static NorwaySaftGeneratorClientFactory Instance => _instance;

        /// <summary>
        /// Each read of this property returns a new set holding these two workflow types.
        /// </summary>
        protected override HashSet<SaftWorkflowManagerTypesEnum> AllowedWorkflowManagerTypes => new HashSet<SaftWorkflowManagerTypesEnum>
        {
            SaftWorkflowManagerTypesEnum.ByClosingIdentifier_NoExportPerClose,
            SaftWorkflowManagerTypesEnum.ByDate_Monthly
        };

        protected override HashSet<SaftWriterTypesEnum> AllowedWriterTypes => new HashSet<SaftWriterTypesEnum>
        {
            SaftWriterTypesEnum.Xml,
            SaftWriterTypesEnum.XmlZip
        };

        public ISaftStreamGenerator CreateStreamGenerator(SaftStreamClientFactoryParameter parameter)
        {
            if (parameter == null)
                throw new ArgumentNullException(nameof(parameter));

            // The stream parameter is passed to a helper typed for the collection parameter, so it
            // must convert to that type.
            var documentRepository = CreateDocumentRepository(parameter);
            var logRepository = CreateLogRepository(parameter);

            // Both generator variants pin isInCloud to false and the extraction type to Undefined.
            // They pass the caller's flags and the same date range the repositories use.
            var dataExtractor = new NorwaySaftDataExtractor(parameter.FiscalClient, parameter.UserId, isInCloud: false, parameter.ExportRawData, parameter.CertificatePem, parameter.FromDate, parameter.ToDate, SaftDataExtractionTypesEnum.Undefined);
            // The current UTC time is read once here, so the mapper keeps the moment the generator
            // was built.
            var mapper = new NorwaySaftMapper(parameter.TimeZoneInfo, DateTimeOffset.UtcNow);
            var writer = CreateWriter(parameter.WriterType, parameter.Encoding, parameter.IdentificationString);
            // The workflow manager is chosen by the parameter's workflow type and receives the
            // same from/to dates.
            var workflowManager = CreateWorkflowManager(parameter.SaftWorkflowManagerType, parameter.FromDate, parameter.ToDate);

            return new SaftStreamGenerator<auditfile>(documentRepository, logRepository, dataExtractor, mapper, writer, workflowManager);
        }

        public ISaftCollectionGenerator<auditfile> CreateCollectionGenerator(SaftCollectionClientFactoryParameter parameter)
        {
            if (parameter == null)
                throw new ArgumentNullException(nameof(parameter));

            var documentRepository = CreateDocumentRepository(parameter);
            var logRepository = CreateLogRepository(parameter);

            var dataExtractor = new NorwaySaftDataExtractor(parameter.FiscalClient, parameter.UserId, isInCloud: false, parameter.ExportRawData, parameter.CertificatePem, parameter.FromDate, parameter.ToDate, SaftDataExtractionTypesEnum.Undefined);
            var mapper = new NorwaySaftMapper(parameter.TimeZoneInfo, DateTimeOffset.UtcNow);
            var workflowManager = CreateWorkflowManager(parameter.SaftWorkflowManagerType, parameter.FromDate, parameter.ToDate);

            // No writer is created here, unlike the stream variant, so the caller takes the mapped
            // auditfile objects directly.
            return new SaftCollectionGenerator<auditfile>(documentRepository, logRepository, dataExtractor, mapper, workflowManager);
        }

        /// <summary>
        /// Both repositories are limited to the parameter's from/to range and read from their own
        /// storage provider.
        /// </summary>
        private ISaftDocumentRepository CreateDocumentRepository(SaftCollectionClientFactoryParameter parameter) => new ClientSaftDocumentRepository(parameter.DocumentStorageProvider, parameter.FromDate, parameter.ToDate);
        private ISaftAuditLogRepository CreateLogRepository(SaftCollectionClientFactoryParameter parameter) => new ClientSaftAuditLogRepository(parameter.AuditLogStorageProvider, parameter.FromDate, parameter.ToDate);
    }
}
