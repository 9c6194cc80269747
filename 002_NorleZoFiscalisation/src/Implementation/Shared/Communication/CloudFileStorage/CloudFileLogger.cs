/*
 * Declares the metadata record contract and the store interface the cloud storage uses to record,
 * update, query and delete per-file metadata. Every query is scoped by a client id, and results
 * come back as IMetadataModel for the caller to cast to its concrete type.
 */
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.CloudFileStorage
{
    public interface IMetadataModel
    {
        string GetFilename();
    }

    public interface IStoreDataProvider
    {
        void InsertMetaData(IMetadataModel item);

        IMetadataModel GetMetaData(Guid uniqueClientId, string fiscalFileName);

        /// <summary>
        /// Records a file's send result in one call: the time, error flag, async flag and whether
        /// it was only accepted.
        /// </summary>
        void UpdateSentData(IMetadataModel recordToUpdate, DateTimeOffset sentDate, bool hasError, bool fileIsOnlyAccepted, bool sentAsync);

        IEnumerable<IMetadataModel> GetQueuedFiscalFiles(Guid uniqueClientId);

        IEnumerable<IMetadataModel> GetMetaDataBetween(Guid uniqueClientId, DateTimeOffset? fromDate, DateTimeOffset? tillDate);
        IEnumerable<IMetadataModel> GetErrorDocuments(Guid uniqueClientId, bool onlyAsync);
        IEnumerable<IMetadataModel> GetAcceptedDocuments(Guid uniqueClientId, bool onlyAsync);
        IEnumerable<IMetadataModel> GetCompletedDocuments(Guid uniqueClientId, bool onlyAsync);
        /// <summary>
        /// Besides the client id and the async filter, regex is passed to the provider.
        /// </summary>
        IEnumerable<IMetadataModel> GetAllDocuments(Guid uniqueClientId, string regex, bool onlyAsync);

        IEnumerable<IMetadataModel> GetMetaDataByDocumentNumber(Guid uniqueClientId, string documentNumber);
        IEnumerable<IMetadataModel> GetMetaDataByDocumentGuid(Guid uniqueClientId, Guid documentGuid);
        void DeleteMetaData(IMetadataModel record);
    }
}
