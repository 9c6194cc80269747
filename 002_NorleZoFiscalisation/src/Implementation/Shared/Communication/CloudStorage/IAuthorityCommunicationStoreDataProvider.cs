/*
 * Declares the database calls behind the cloud authority communication storage. It creates, reads
 * and updates document metadata and group metadata. It lists document identifiers by status and
 * date range and writes journal rows for documents and groups. Most reads are keyed by terminal id
 * plus a document guid, group id or request identifier.
 */
using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model.DocumentStore;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.CloudStorage
{
    /// <summary>
    /// Database access of the cloud authority communication storage (SqlAuthorityCommunicationStoreDataProvider).
    /// </summary>
    internal interface IAuthorityCommunicationStoreDataProvider
    {
        DtoAuthComMetaData CreateMetaData(DtoAuthComMetaData metaData);

        /// <summary>
        /// hasGroup and includeDeleted are optional filters; includeDeleted defaults to false.
        /// </summary>
        DtoAuthComMetaData GetMetaData(Guid terminalId, Guid documentGuid, bool? hasGroup = null, bool? includeDeleted = false);

        (DtoAuthComMetaData, DtoAuthComGroupMetaData) GetMetaDataWithGroup(Guid terminalId, Guid documentGuid);

        bool IsUniqueQueueDate(Guid terminalId, DateTimeOffset documentDate);

        DtoAuthComMetaData UpdateMetaData(DtoAuthComMetaData metaData);

        DtoAuthComGroupMetaData CreateGroupMetaData(DtoAuthComGroupMetaData groupMetaData);

        DtoAuthComGroupMetaData GetGroupMetaData(Guid terminalId, long groupId);

        /// <summary>
        /// Looks a group up by the identifier passed as responseIdentifier rather than by its group
        /// id.
        /// </summary>
        DtoAuthComGroupMetaData GetGroupMetaDataByRequestIdentifier(Guid terminalId, Guid responseIdentifier);

        DtoAuthComGroupMetaData UpdateGroupMetaData(DtoAuthComGroupMetaData groupMetaData);

        /// <summary>
        /// Pairs each document guid with its request identifier and date; count defaults to 0, and
        /// orderByDocumentDateDesc asks for the newest document dates first.
        /// </summary>
        IDictionary<Guid, (Guid? RequestIdentifier, DateTimeOffset DateTime)> GetDocumentIdentifiers(Guid terminalId, AuthorityDocumentStatus status, DateTimeOffset? from, DateTimeOffset? to, int count = 0, bool orderByDocumentDateDesc = false);

        DtoAuthComMetaDataJournal CreateMetaDataJournal(DtoAuthComMetaDataJournal dtoAuthComMetaDataJournal);

        DtoAuthComGroupMetaDataJournal CreateGroupMetaDataJournal(DtoAuthComGroupMetaDataJournal dtoAuthComGroupMetaDataJournal);

        /// <summary>
        /// Keyed by uniqueClientId, unlike the terminal-keyed reads above.
        /// </summary>
        IEnumerable<DtoAuthComMetaDataJournal> GetQueuedDocumentJournalEntries(Guid uniqueClientId, Guid documentIdentifier);
    }
}
