/*
 * Names of database schemas, tables and columns for a document store that records communication
 * with an authority. Each table gets its own nested static class. Every TableName includes the
 * DocumentStore schema prefix, while field names are bare column names. Document rows point to a
 * group row through DocAuthComGroupMetaDataId, and each of the two main tables has a journal table
 * that refers back to it by id.
 */
namespace NorleZo.Cloud.Shared.Provider
{
    internal static class SqlAuthorityCommunicationConstants
    {
        internal const string SchemaName = "DocumentStore";
        internal const string CloudSchemaName = "Cloud";
        /// <summary>
        /// A group row holds a request GUID, sent and response dates, and blob file names for the
        /// group and for its result.
        /// </summary>
        internal static class DocAuthComGroupMetaData
        {
            internal const string TableName = "DocumentStore.DocAuthComGroupMetaData";
            internal const string IdField = "DocAuthComGroupMetaDataId";
            internal const string RequestGuid = "RequestGuid";
            internal const string SentDate = "SentDate";
            internal const string ResponseDate = "ResponseDate";
            internal const string GroupBlobFileName = "GroupBlobFileName";
            internal const string GroupResultBlobFileName = "GroupResultBlobFileName";
        }

        /// <summary>
        /// Journal entries for a group, each with a date and a blob file name, linked back through
        /// DocAuthComGroupMetaDataId.
        /// </summary>
        internal static class DocAuthComGroupMetaDataJournal
        {
            internal const string TableName = "DocumentStore.DocAuthComGroupMetaDataJournal";
            internal const string IdField = "DocAuthComGroupMetaDataJournalId";
            internal const string DocAuthComGroupMetaDataId = "DocAuthComGroupMetaDataId";
            internal const string JournalDate = "JournalDate";
            internal const string BlobFileName = "BlobFileName";
        }

        /// <summary>
        /// A document row holds the terminal, document GUID and date, a link to its group, an error
        /// flag, a temporary blob file name and a deletion timestamp.
        /// </summary>
        internal static class DocAuthComMetaData
        {
            internal const string TableName = "DocumentStore.DocAuthComMetaData";
            internal const string IdField = "DocAuthComMetaDataId";
            internal const string TerminalId = "TerminalId";
            internal const string DocumentGuid = "DocumentGuid";
            internal const string DocumentDate = "DocumentDate";
            internal const string DocAuthComGroupMetaDataId = "DocAuthComGroupMetaDataId";
            internal const string HasError = "HasError";
            internal const string TempBlobFileName = "TempBlobFileName";
            internal const string DeletedDateTime = "DeletedDateTime";
        }

        /// <summary>
        /// Journal entries for a document row, each with a date and a temporary blob file name,
        /// linked back through DocAuthComMetaDataId.
        /// </summary>
        internal static class DocAuthComMetaDataJournal
        {
            internal const string TableName = "DocumentStore.DocAuthComMetaDataJournal";
            internal const string IdField = "DocAuthComMetaDataJournalId";
            internal const string DocAuthComMetaDataId = "DocAuthComMetaDataId";
            internal const string JournalDate = "JournalDate";
            internal const string TempBlobFileName = "TempBlobFileName";
        }
    }

}
