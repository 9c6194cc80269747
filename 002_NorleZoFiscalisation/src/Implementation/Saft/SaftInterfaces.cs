using System.IO;
using NorleZo.Fiscalisation.Implementation.Saft.Models;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Saft
{
    // The parts a SAF-T export is made of: repositories deliver the stored documents and audit log,
    // the data extractor collects them into a SaftDocument, a country mapper turns that into the
    // country's audit file, and a writer or a collection returns the files.

    /// <summary>
    /// The stored documents of the exported range.
    /// </summary>
    public interface ISaftDocumentRepository
    {
        IEnumerable<StoredDocument> FetchDocuments();

        int GetClosingCount();
    }

    /// <summary>
    /// The audit log entries of the exported range.
    /// </summary>
    public interface ISaftAuditLogRepository
    {
        IEnumerable<AuditLogEntry> GetAuditLog();
    }

    /// <summary>
    /// Collects pushed documents and audit log entries into one SaftDocument.
    /// </summary>
    public interface ISaftDataExtractor
    {
        bool HasPushedDocument { get; }

        DateTimeOffset? LastDocumentBookDate { get; }

        AuditLogEntry? LastLogEntry { get; }

        void PushDocument(StoredDocument storedDocument);

        void PushAuditLog(AuditLogEntry auditLog);

        SaftDocument GetDocument();

        void Reset();
    }

    /// <summary>
    /// Maps the collected SaftDocument to the country's audit file.
    /// </summary>
    public interface ISaftMapper<TResult>
    {
        TResult Map(SaftDocument saftDocument);
    }

    /// <summary>
    /// Decides per document whether it belongs to the report, and when a file is complete.
    /// </summary>
    public interface ISaftWorkflowManager
    {
        bool PushAuditLog { get; }

        bool ExportFile { get; }

        bool IsValidForReport(StoredDocument storedDocument);

        void BeforeDocumentPush(StoredDocument storedDocument);

        void AfterDocumentPush(StoredDocument storedDocument);

        void DocumentEnds();
    }

    /// <summary>
    /// Writes an audit file (fileNum of totalCount) into a stream.
    /// </summary>
    public interface ISaftStreamWriter<T>
    {
        Stream Write(T obj, Stream stream, int? fileNum = null, int? totalCount = null);

        void CloseStreams();
    }

    /// <summary>
    /// Writes the whole report into a stream.
    /// </summary>
    public interface ISaftStreamGenerator
    {
        Stream WriteSaftReport(Stream stream);
    }

    /// <summary>
    /// Returns the report as a list of audit files.
    /// </summary>
    public interface ISaftCollectionGenerator<TResult> where TResult : new()
    {
        List<SaftResult<TResult>> WriteSaftReport();
    }

    public interface ISaftStreamGeneratorFactory<TParameter>
    {
        ISaftStreamGenerator CreateStreamGenerator(TParameter parameter);
    }

    public interface ISaftCollectionGeneratorFactory<TParameter, TResult> where TResult : new()
    {
        ISaftCollectionGenerator<TResult> CreateCollectionGenerator(TParameter parameter);
    }
}
