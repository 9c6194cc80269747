/*
 * Builds Portuguese SAF-T generators through one shared instance. Each create call normalizes the
 * requested dates with PortugalSaftDateHelper, then wires a next-closing document repository over
 * that range, an empty audit log repository, a Portugal data extractor, a Portugal mapper and a
 * workflow manager into the generic generator. The stream variant also builds a writer with
 * Windows-1252 text encoding, while the collection variant returns reports as objects and builds
 * no writer. Only daily and monthly workflows and XML or zipped XML writers are listed as allowed.
 */
using System;
using System.Text;
using NorleZo.Fiscalisation.Implementation.Saft;
using NorleZo.Fiscalisation.Implementation.Saft.Implementation;
using NorleZo.Fiscalisation.Implementation.Saft.Models;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Portugal.Saft
{
    public class PortugalSaftGeneratorClientFactory : BaseSaftGeneratorFactory<AuditFile>, ISaftStreamGeneratorFactory<SaftStreamClientFactoryParameter>, ISaftCollectionGeneratorFactory<SaftCollectionClientFactoryParameter, AuditFile>
    {
        /// <summary>
        /// Private, so the static Instance is the only way to obtain the factory; its only field is
        /// the static instance itself.
        /// </summary>
        private PortugalSaftGeneratorClientFactory()
        {

        }

        public static PortugalSaftGeneratorClientFactory Instance => _instance;

        /// <summary>
        /// A new set is built on each access, so mutating a returned set never changes the
        /// permitted types.
        /// </summary>
        protected override HashSet<SaftWorkflowManagerTypesEnum> AllowedWorkflowManagerTypes => new HashSet<SaftWorkflowManagerTypesEnum>() {
            SaftWorkflowManagerTypesEnum.ByDate_Daily,
            SaftWorkflowManagerTypesEnum.ByDate_Monthly            
        };

        protected override HashSet<SaftWriterTypesEnum> AllowedWriterTypes => new HashSet<SaftWriterTypesEnum>() {
            SaftWriterTypesEnum.Xml,
            SaftWriterTypesEnum.XmlZip
        };

        public ISaftStreamGenerator CreateStreamGenerator(SaftStreamClientFactoryParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            // Code page 1252 comes from the code pages provider on .NET Core, so registration has
            // to precede GetEncoding, which would otherwise fail.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            var encoding = Encoding.GetEncoding(1252);

            // The normalized from and to feed the repository, the extractor and the workflow
            // manager alike, so all three work on the same period.
            var from = PortugalSaftDateHelper.GetFromDate(parameter.FromDate, parameter.SaftWorkflowManagerType);
            var to = PortugalSaftDateHelper.GetToDate(parameter.ToDate, parameter.SaftWorkflowManagerType);

            var documentRepository = _CreateDocumentRepository(parameter, from, to);    
            var saftAuditLogRepository = new EmptySaftAuditLogRepository();            

            // The extractor is created with isInCloud false and with the extraction type mapped
            // from the same workflow type that shaped the dates.
            var dataExtractor = new PortugalSaftDataExtractor(
                parameter.FiscalClient,
                parameter.UserId,
                false,
                parameter.ExportRawData,
                parameter.CertificatePem,
                from,
                to ,
                PortugalSaftDateHelper.MapDataExtractionType(parameter.SaftWorkflowManagerType)
            );
        
            var mapper = new PortugalSaftMapper(parameter.TimeZoneInfo, parameter.AmountDecimalPlaces);
            // The writer receives the Windows-1252 encoding and the identification string.
            var writer = CreateWriter(parameter.WriterType, encoding, parameter.IdentificationString);            

            var workflowManager = CreateWorkflowManager(parameter.SaftWorkflowManagerType, from,  to);

            return new SaftStreamGenerator<AuditFile>(
                documentRepository,
                saftAuditLogRepository,
                dataExtractor,
                mapper,
                writer,
                workflowManager
            );
        }

        public ISaftCollectionGenerator<AuditFile> CreateCollectionGenerator(SaftCollectionClientFactoryParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            var from = PortugalSaftDateHelper.GetFromDate(parameter.FromDate, parameter.SaftWorkflowManagerType);
            var to = PortugalSaftDateHelper.GetToDate(parameter.ToDate, parameter.SaftWorkflowManagerType);

            var documentRepository = _CreateDocumentRepository(parameter, from, to);
            var saftAuditLogRepository = new EmptySaftAuditLogRepository();

            var dataExtractor = new PortugalSaftDataExtractor(
                parameter.FiscalClient,
                parameter.UserId,
                false,
                parameter.ExportRawData,
                parameter.CertificatePem,
                from,
                to,
                PortugalSaftDateHelper.MapDataExtractionType(parameter.SaftWorkflowManagerType)
            );
        
            var mapper = new PortugalSaftMapper(parameter.TimeZoneInfo, parameter.AmountDecimalPlaces);
            var workflowManager = CreateWorkflowManager(parameter.SaftWorkflowManagerType, from, to);

            return new SaftCollectionGenerator<AuditFile>(
                documentRepository,
                saftAuditLogRepository,
                dataExtractor,
                mapper,
                workflowManager
            );
        }

        /// <summary>
        /// Declared with the collection parameter type; the stream path passes its own parameter
        /// here too, and only DocumentStorageProvider and the normalized dates are used.
        /// </summary>
        private ISaftDocumentRepository _CreateDocumentRepository(SaftCollectionClientFactoryParameter parameter, DateTime fromDate, DateTime toDate) {                        
            return new NorleZo.Fiscalisation.Implementation.Saft.Implementation.Client.ClientSaftNextClosingDocumentRepository(parameter.DocumentStorageProvider, fromDate, toDate);
        }

        private static readonly PortugalSaftGeneratorClientFactory _instance
            = new PortugalSaftGeneratorClientFactory();
    }
}
