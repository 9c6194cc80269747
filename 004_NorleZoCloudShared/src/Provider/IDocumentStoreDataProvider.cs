/*
 * Contract for the document store: per-client lookups of the latest document metadata by several
 * keys, writes of receipt metadata, final-metadata records, a cache of created documents, a
 * move-to-cloud state, log entries and terminal reactivation. Most methods take a client Guid as
 * their scope, while one lookup is keyed only by a receipt ID string.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Cloud.Shared.Model.DocumentStore;
using NorleZo.Cloud.AzureBlob.Model.Receipts;
using System;
using System.Collections.Generic;

namespace NorleZo.Cloud.Shared.Provider
{
    public interface IDocumentStoreDataProvider
    {
        DtoMinDocMetaData GetLastDocumentMinData(Guid clientId);
        DtoMinDocMetaData GetLastDocumentMinDataWithRepsonse(Guid clientId, bool requiresFiscalResponseSignature);
        DateTimeOffset? GetLastBookDateForDocumentType(Guid clientId, short documentType);
        /// <summary>
        /// This overload and the next two differ only in key type (Guid, string, int), so the
        /// argument's static type decides which lookup runs.
        /// </summary>
        DtoMinDocMetaData GetLastDocumentMinData(Guid clientId, Guid documentGuid);
        DtoMinDocMetaData GetLastDocumentMinData(Guid clientId, string documentId);
        DtoMinDocMetaData GetLastDocumentMinData(Guid clientId, int fiscalDocumentNr);
        /// <summary>
        /// It needs its own name because a second (Guid, string) overload would clash with the
        /// documentId one.
        /// </summary>
        DtoMinDocMetaData GetLastDocumentMinDataByDocumentNumber(Guid clientId, string documentNumber);
        DtoMinDocMetaData GetLastEndOfDayDocumentMinData(Guid clientId);
        DateTimeOffset? GetLastNullReceiptDocumentDateTime(Guid clientId);
        DateTimeOffset? GetFirstReceiptDocumentDateTime(Guid clientId);
        DtoMinDocMetaData GetLastDocumentMinDataNorleZoReceiptId(string norleZoReceiptId);

        /// <summary>
        /// oldDocFinalMetaDataId is optional and defaults to null; its long type matches what
        /// CreateNewFinalMetaData returns.
        /// </summary>
        void StoreReceiptDocumentData(Guid clientId, ReceiptMetaData metaData, string fileName, bool hasFiscalResponse, bool hasFiscalResponseSignature, int? fiscalDocNumber, long? oldDocFinalMetaDataId = null);
        long CreateNewFinalMetaData(DtoDocFinalMetaData finalMetaData);
        DtoDocFinalMetaData GetLastFinalMetaData(Guid clientId);
        void FinishFinalMetaData(DtoDocFinalMetaData metaDataToFinish);

        List<DtoMinDocMetaData> GetActualDocumentMinDatas(Guid clientId);
        /// <summary>
        /// Range queries take DateTime bounds, while the single-date getters return
        /// DateTimeOffset?, so callers convert between the two.
        /// </summary>
        List<DtoMinDocMetaData> GetEndOfDayDocumentMinDatas(Guid clientId, DateTime fromDate, DateTime tillDate);
        DtoMinDocMetaData GetFirstEndOfDayDocumentMinDatas(Guid clientId, DateTime fromDate);
        List<DtoMinDocMetaData> GetDocumentMinDatas(Guid clientId, DateTime fromDate, DateTime tillDate);
        DtoDocFinalMetaData GetLastFinishedFinalMetaData(Guid clientId);

        string DbConnectionString { get; }

        IEnumerable<DtoCreatedDocumentCache> GetCreatedDocuments(Guid clientId);
        /// <summary>
        /// Reports success as a bool. Since fiscalResponse is an out parameter, every
        /// implementation must assign it, even when returning false.
        /// </summary>
        bool StoreCreatedDocument(DtoCreatedDocumentCache document, out string fiscalResponse);
        void UpdateCreatedDocument(DtoCreatedDocumentCache document);
        void RemoveCreatedDocument(Guid documentGuid, Guid clientId);

        DtoMoveToCloud GetMoveToCloudState(Guid clientId);
        void UpsertMoveToCloudState(Guid clientId, string state);

        /// <summary>
        /// LogLevel is the Microsoft.Extensions.Logging enum; if message is omitted it is null.
        /// </summary>
        void AddLogEntry(LogLevel logLevel, Guid clientId, DbLogType dbLogType, string message = null);
        void ReactivateTerminal(Guid terminalId);
    }

    /// <summary>
    /// Log kinds with explicit values 1 to 6, leaving 0 unnamed; the Begin and End values come in
    /// pairs for the closing trigger and for end of day.
    /// </summary>
    public enum DbLogType
    {
        CloudFiscalStoreDocumentException = 1,
        CloudFiscalEodZipCreated = 2,
        CloudFiscalEodClosingTriggerBegin = 3,
        CloudFiscalEodClosingTriggerEnd = 4,
        CloudFiscalEodBegin = 5,
        CloudFiscalEodEnd = 6
    }
}
