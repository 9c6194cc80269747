/*
 * Runs the shared generation and writes each finished report through an ISaftStreamWriter into a
 * caller-supplied stream.
 */
using System.IO;

namespace NorleZo.Fiscalisation.Implementation.Saft.Implementation
{
    public class SaftStreamGenerator<T> : BaseSaftGenerator<T>, ISaftStreamGenerator where T : new()
    {
        private readonly ISaftStreamWriter<T> _streamWriter;
        private Stream _writeStream;

        public SaftStreamGenerator(ISaftDocumentRepository documentRepository, ISaftAuditLogRepository logRepository,
            ISaftDataExtractor dataExtractor, ISaftMapper<T> mapper, ISaftStreamWriter<T> streamWriter, ISaftWorkflowManager saftWorkflowManager)
            : base(documentRepository, logRepository, dataExtractor, mapper, saftWorkflowManager)
        {
            _streamWriter = streamWriter;
        }

        // Generate and write result to stream
        public Stream WriteSaftReport(Stream stream)
        {
            _writeStream = stream;
            GenerateSaftReports();
            _streamWriter.CloseStreams();
            _writeStream = null;
            return stream;
        }

        protected override void WriteReport(T report, int fileNum, int totalCount)
        {
            _streamWriter.Write(report, _writeStream, fileNum, totalCount);
        }
    }
}
