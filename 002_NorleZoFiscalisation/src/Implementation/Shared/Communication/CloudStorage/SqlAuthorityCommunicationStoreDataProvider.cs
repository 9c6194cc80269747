/*
 * Stores and reads the SQL Server metadata behind documents sent to the authority: one row per
 * document, batch rows that documents point to through DocAuthComGroupMetaDataId, and journal rows
 * for both. Each public method validates its arguments, opens its own connection from the stored
 * connection string, runs one query or one write followed by a read-back, and disposes the
 * connection before returning, so calls share nothing beyond the constructor's fields. A
 * document's status is not kept in one column but derived from its batch link, the batch's
 * ResponseDate and the document's HasError flag, which GetDocumentIdentifiers turns into SQL.
 * Batch rows carry no till of their own, so the batch lookups by id or request guid reach the till
 * through the documents that point to the batch.
 */
using Dapper;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model.DocumentStore;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;

using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.CloudStorage
{
    internal class SqlAuthorityCommunicationStoreDataProvider : IAuthorityCommunicationStoreDataProvider
    {
        private readonly string _connectionString;
        private readonly ILogger _logger;

        /// <summary>
        /// An empty connection string is rejected with ArgumentNullException, the same exception as
        /// a null one, so callers catching ArgumentException see both.
        /// </summary>
        internal SqlAuthorityCommunicationStoreDataProvider(ILogger logger, string connectionString)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            _connectionString = connectionString;
        }

        public DtoAuthComMetaData CreateMetaData(DtoAuthComMetaData metaData)
        {
            if (metaData == null)
            {
                throw new ArgumentNullException(nameof(metaData));
            }

            // A new connection is opened for every call and closed by the using block, so this
            // provider holds no connection between calls and no transaction spans two methods.
            using (var connection = new System.Data.SqlClient.SqlConnection(_connectionString))
            {
                connection.Open();
                connection.Insert(metaData);
                // The stored row is read back by its id instead of returning the argument, so the
                // caller gets the values as the database holds them after the insert.
                return connection.Get<DtoAuthComMetaData>(metaData.DocAuthComMetaDataId);
            }
        }

        public DtoAuthComMetaData GetMetaData(Guid terminalId, Guid documentGuid, bool? hasGroup = null, bool? includeDeleted = false)
        {
            if (terminalId == Guid.Empty)
            {
                throw new ArgumentException("TerminalId cannot be empty.", nameof(terminalId));
            }

            if (documentGuid == Guid.Empty)
            {
                throw new ArgumentException("DocumentGuid cannot be empty.", nameof(documentGuid));
            }

            using (var connection = new System.Data.SqlClient.SqlConnection(_connectionString))
            {
                connection.Open();
                // The two optional filters are appended as literal SQL, not parameters.
                // includeDeleted is compared with == false, so only an explicit false adds the
                // DeletedDateTime filter; null and true both return deleted rows. hasGroup null
                // adds nothing, true requires a batch link and false requires none. Example:
                // hasGroup = false with the default includeDeleted appends " AND DeletedDateTime
                // IS NULL AND DocAuthComGroupMetaDataId IS NULL". QuerySingleOrDefault throws if
                // more than one row matches.
                return connection.QuerySingleOrDefault<DtoAuthComMetaData>(@"
                    SELECT * FROM DocumentStore.DocAuthComMetaData 
                    WHERE TerminalId = @TerminalId 
                    AND DocumentGuid = @DocumentGuid" + (includeDeleted == false ? " AND DeletedDateTime IS NULL" : "") + (hasGroup != null ? " AND DocAuthComGroupMetaDataId IS " + (hasGroup.Value ? "NOT NULL" : "NULL") : ""),
                    new { TerminalId = terminalId, DocumentGuid = documentGuid });
            }
        }

        public (DtoAuthComMetaData, DtoAuthComGroupMetaData) GetMetaDataWithGroup(Guid terminalId, Guid documentGuid)
        {
            if (terminalId == Guid.Empty)
            {
                throw new ArgumentException("TerminalId cannot be empty.", nameof(terminalId));
            }

            if (documentGuid == Guid.Empty)
            {
                throw new ArgumentException("DocumentGuid cannot be empty.", nameof(documentGuid));
            }

            using (var connection = new System.Data.SqlClient.SqlConnection(_connectionString))
            {
                connection.Open();
                // The LEFT JOIN keeps documents that have no batch, and Dapper splits each row
                // into the two objects at the column named DocAuthComGroupMetaDataId, a name both
                // tables carry. Unlike GetMetaData, deleted documents are not filtered out here.
                var result = connection.Query<DtoAuthComMetaData, DtoAuthComGroupMetaData, (DtoAuthComMetaData, DtoAuthComGroupMetaData)>(
                    @"
                    SELECT m.*, g.* FROM DocumentStore.DocAuthComMetaData m
                    LEFT JOIN DocumentStore.DocAuthComGroupMetaData g ON m.DocAuthComGroupMetaDataId = g.DocAuthComGroupMetaDataId
                    WHERE m.TerminalId = @TerminalId 
                    AND m.DocumentGuid = @DocumentGuid",
                    (metaData, groupMetaData) => (metaData, groupMetaData),
                    new { TerminalId = terminalId, DocumentGuid = documentGuid },
                    splitOn: "DocAuthComGroupMetaDataId"
                ).FirstOrDefault();

                // When no document matches, FirstOrDefault yields the default value tuple, so the
                // caller gets (null, null) rather than null.
                return result;
            }
        }

        public bool IsUniqueQueueDate(Guid terminalId, DateTimeOffset documentDate)
        {
            if (terminalId == Guid.Empty)
            {
                throw new ArgumentException("TerminalId cannot be empty.", nameof(terminalId));
            }

            using (var connection = new System.Data.SqlClient.SqlConnection(_connectionString))
            {
                connection.Open();
                // The date is matched exactly, not by day, and deleted documents still count, so a
                // date used by any row of this till, deleted or not, is taken.
                var result = connection.QueryFirstOrDefault<int?>(
                    @"
                    SELECT TOP 1 1 FROM DocumentStore.DocAuthComMetaData 
                    WHERE TerminalId = @TerminalId 
                    AND DocumentDate = @DocumentDate",
                    new { TerminalId = terminalId, DocumentDate = documentDate });

                // No row means no document of this till has that date, so true means the date is
                // free.
                return result == null;
            }
        }

        public IEnumerable<DtoAuthComMetaData> GetMetaDataByGroupId(Guid terminalId, bool? hasGroup = null)
        {
            if (terminalId == Guid.Empty)
            {
                throw new ArgumentException("TerminalId cannot be empty.", nameof(terminalId));
            }

            using (var connection = new System.Data.SqlClient.SqlConnection(_connectionString))
            {
                connection.Open();
                // Despite the name, no group id is taken: the result is every document of the
                // till, optionally narrowed by hasGroup as in GetMetaData, and deleted rows are
                // included. Dapper buffers the rows by default, so the list is filled before the
                // connection is disposed.
                return connection.Query<DtoAuthComMetaData>(
                    @"
                    SELECT * FROM DocumentStore.DocAuthComMetaData 
                    WHERE TerminalId = @TerminalId" + (hasGroup != null ? " AND DocAuthComGroupMetaDataId IS " + (hasGroup.Value ? "NOT NULL" : "NULL") : ""),
                    new { TerminalId = terminalId });
            }
        }


        public DtoAuthComMetaData UpdateMetaData(DtoAuthComMetaData metaData)
        {
            if (metaData == null)
            {
                throw new ArgumentNullException(nameof(metaData));
            }

            using (var connection = new System.Data.SqlClient.SqlConnection(_connectionString))
            {
                connection.Open();
                // The update goes by the id on the object; the row is then read back so the caller
                // sees the stored values.
                connection.Update(metaData);
                return connection.Get<DtoAuthComMetaData>(metaData.DocAuthComMetaDataId);
            }
        }

        public DtoAuthComGroupMetaData CreateGroupMetaData(DtoAuthComGroupMetaData groupMetaData)
        {
            if (groupMetaData == null)
            {
                throw new ArgumentNullException(nameof(groupMetaData));
            }

            using (var connection = new System.Data.SqlClient.SqlConnection(_connectionString))
            {
                connection.Open();
                // A new batch row is linked to no till, so GetGroupMetaData and
                // GetGroupMetaDataByRequestIdentifier cannot find it until at least one document
                // row has its DocAuthComGroupMetaDataId set to this id.
                connection.Insert(groupMetaData);
                return connection.Get<DtoAuthComGroupMetaData>(groupMetaData.DocAuthComGroupMetaDataId);
            }
        }

        /// <summary>
        /// A batch is found only when at least one document of this till points to it. The EXISTS
        /// test is what ties the batch to the till.
        /// </summary>
        public DtoAuthComGroupMetaData GetGroupMetaData(Guid terminalId, long groupId)
        {
            if (terminalId == Guid.Empty)
            {
                throw new ArgumentException("TerminalId cannot be empty.", nameof(terminalId));
            }

            // Batch ids are expected to be positive, so zero and negative values are rejected
            // before any query runs.
            if (groupId <= 0)
            {
                throw new ArgumentException("GroupId must be greater than zero.", nameof(groupId));
            }

            using (var connection = new System.Data.SqlClient.SqlConnection(_connectionString))
            {
                connection.Open();
                return connection.QuerySingleOrDefault<DtoAuthComGroupMetaData>(
                    @"
                    SELECT g.* FROM DocumentStore.DocAuthComGroupMetaData g
                    WHERE EXISTS (SELECT 1 FROM DocumentStore.DocAuthComMetaData m WHERE m.DocAuthComGroupMetaDataId = g.DocAuthComGroupMetaDataId
                    AND m.TerminalId = @TerminalId)
                    AND g.DocAuthComGroupMetaDataId = @DocAuthComGroupMetaDataId",
                    new { TerminalId = terminalId, DocAuthComGroupMetaDataId = groupId }
                );
            }
        }

        public DtoAuthComGroupMetaData GetGroupMetaDataByRequestIdentifier(Guid terminalId, Guid responseIdentifier)
        {
            if (terminalId == Guid.Empty)
            {
                throw new ArgumentException("TerminalId cannot be empty.", nameof(terminalId));
            }

            if (responseIdentifier == Guid.Empty)
            {
                throw new ArgumentException("ResponseIdentifier cannot be empty.", nameof(responseIdentifier));
            }

            using (var connection = new System.Data.SqlClient.SqlConnection(_connectionString))
            {
                connection.Open();
                // The responseIdentifier argument is compared with the RequestGuid column.
                // QuerySingleOrDefault throws if two batches linked to this till share that guid.
                return connection.QuerySingleOrDefault<DtoAuthComGroupMetaData>(
                    @"
                    SELECT g.* FROM DocumentStore.DocAuthComGroupMetaData g
                    WHERE EXISTS (SELECT 1 FROM DocumentStore.DocAuthComMetaData m WHERE m.DocAuthComGroupMetaDataId = g.DocAuthComGroupMetaDataId
                    AND m.TerminalId = @TerminalId)
                    AND g.RequestGuid = @RequestGuid",
                    new { TerminalId = terminalId, RequestGuid = responseIdentifier }
                );
            }
        }

        public DtoAuthComGroupMetaData UpdateGroupMetaData(DtoAuthComGroupMetaData groupMetaData)
        {
            if (groupMetaData == null)
            {
                throw new ArgumentNullException(nameof(groupMetaData));
            }

            // An id of zero marks a batch that has not been inserted yet, so it cannot be updated;
            // UpdateMetaData has no matching check.
            if (groupMetaData.DocAuthComGroupMetaDataId == 0)
            {
                throw new ArgumentException("GroupMetaDataId must be set for update operation.");
            }

            using (var connection = new System.Data.SqlClient.SqlConnection(_connectionString))
            {
                connection.Open();
                connection.Update(groupMetaData);
                return connection.Get<DtoAuthComGroupMetaData>(groupMetaData.DocAuthComGroupMetaDataId);
            }
        }

        public IDictionary<Guid, (Guid?, DateTimeOffset)> GetDocumentIdentifiers(Guid terminalId, AuthorityDocumentStatus status, DateTimeOffset? from, DateTimeOffset? to, int count = 0, bool orderByDocumentDateDesc = false)
        {
            if (terminalId == Guid.Empty)
            {
                throw new ArgumentException("TerminalId cannot be empty.", nameof(terminalId));
            }

            using (var connection = new System.Data.SqlClient.SqlConnection(_connectionString))
            {
                connection.Open();
                // With count > 0 only that many rows are returned, e.g. count = 50 gives "SELECT
                // TOP 50"; without orderByDocumentDateDesc, which rows SQL Server picks is not
                // defined. Deleted documents are always left out, and the LEFT JOIN leaves
                // RequestGuid null for documents without a batch.
                var query = $@"
                    SELECT {(count > 0 ? $"TOP {count}" : "")} m.{nameof(DtoAuthComMetaData.DocumentGuid)}, g.{nameof(DtoAuthComGroupMetaData.RequestGuid)}, m.{nameof(DtoAuthComMetaData.DocumentDate)}
                    FROM DocumentStore.DocAuthComMetaData m
                        LEFT JOIN DocumentStore.DocAuthComGroupMetaData g ON m.{nameof(DtoAuthComMetaData.DocAuthComGroupMetaDataId)} = g.{nameof(DtoAuthComGroupMetaData.DocAuthComGroupMetaDataId)}
                    WHERE m.{nameof(DtoAuthComMetaData.TerminalId)} = @{nameof(DtoAuthComMetaData.TerminalId)}
                        and m.{nameof(DtoAuthComMetaData.DeletedDateTime)} IS NULL";
                if (from != null)
                {
                    query += " AND m.DocumentDate >= @from";
                }

                if (to != null)
                {
                    query += " AND m.DocumentDate <= @to";
                }

                // If none of the four flags is set in status, no status filter is added and every
                // non-deleted document in the date range is returned.
                if (status.HasFlag(AuthorityDocumentStatus.Queued) ||
                    status.HasFlag(AuthorityDocumentStatus.Sent) ||
                    status.HasFlag(AuthorityDocumentStatus.Error) ||
                    status.HasFlag(AuthorityDocumentStatus.Success))
                {
                    // Starting with "1=0" lets each selected flag append its own " OR (...)"
                    // without tracking whether it is the first. Example: Queued | Error yields "
                    // AND (1=0 OR (g.DocAuthComGroupMetaDataId IS NULL) OR (COALESCE(m.HasError,0)
                    // = 1))". The conditions overlap, so one document can match several flags.
                    query += " AND (1=0";

                    if (status.HasFlag(AuthorityDocumentStatus.Queued))
                    {
                        query += " OR (g.DocAuthComGroupMetaDataId IS NULL)";
                    }
                    if (status.HasFlag(AuthorityDocumentStatus.Sent))
                    {
                        query += " OR (g.ResponseDate IS NULL AND g.DocAuthComGroupMetaDataId IS NOT NULL)";
                    }
                    if (status.HasFlag(AuthorityDocumentStatus.Error))
                    {
                        // A null HasError is treated as 0 here, so a document with no recorded
                        // result does not count as an error.
                        query += " OR (COALESCE(m.HasError,0) = 1)";
                    }

                    if (status.HasFlag(AuthorityDocumentStatus.Success))
                    {
                        // Here a null HasError is treated as 1, so a document with no recorded
                        // result does not count as a success either; only an explicit 0 matches.
                        query += " OR (COALESCE(m.HasError,1) = 0)";
                    }

                    query += ")";
                }

                if (orderByDocumentDateDesc)
                {
                    query += " ORDER BY m.DocumentDate DESC";
                }

                // The three columns map to the value tuple by position. ToDictionary throws
                // ArgumentException if two rows share a DocumentGuid.
                return connection.Query<(Guid, Guid?, DateTimeOffset)>(query,
                    new
                    {
                        terminalId,
                        from = from ?? null,
                        to = to ?? null
                    })
                    .ToDictionary(x => x.Item1, x => (x.Item2, x.Item3));
            }
        }

        public DtoAuthComMetaDataJournal CreateMetaDataJournal(DtoAuthComMetaDataJournal dtoAuthComMetaDataJournal)
        {
            if (dtoAuthComMetaDataJournal == null)
            {
                throw new ArgumentNullException(nameof(dtoAuthComMetaDataJournal));
            }

            using (var connection = new System.Data.SqlClient.SqlConnection(_connectionString))
            {
                connection.Open();
                // As with the other inserts, the journal row is read back by its id after the
                // write.
                connection.Insert(dtoAuthComMetaDataJournal);
                return connection.Get<DtoAuthComMetaDataJournal>(dtoAuthComMetaDataJournal.DocAuthComMetaDataJournalId);
            }
        }
        public DtoAuthComGroupMetaDataJournal CreateGroupMetaDataJournal(DtoAuthComGroupMetaDataJournal dtoAuthComGroupMetaDataJournal)
        {
            if (dtoAuthComGroupMetaDataJournal == null)
            {
                throw new ArgumentNullException(nameof(dtoAuthComGroupMetaDataJournal));
            }

            using (var connection = new System.Data.SqlClient.SqlConnection(_connectionString))
            {
                connection.Open();
                // Same insert-then-read pattern as the other creates; the returned object comes
                // from the database, not from the argument.
                connection.Insert(dtoAuthComGroupMetaDataJournal);
                return connection.Get<DtoAuthComGroupMetaDataJournal>(dtoAuthComGroupMetaDataJournal.DocAuthComGroupMetaDataJournalId);
            }
        }

        public IEnumerable<DtoAuthComMetaDataJournal> GetQueuedDocumentJournalEntries(Guid uniqueClientId, Guid documentIdentifier)
        {
            if (uniqueClientId == Guid.Empty)
            {
                throw new ArgumentException("UniqueClientId cannot be empty.", nameof(uniqueClientId));
            }
            if (documentIdentifier == Guid.Empty)
            {
                throw new ArgumentException("DocumentIdentifier cannot be empty.", nameof(documentIdentifier));
            }

            using (var connection = new System.Data.SqlClient.SqlConnection(_connectionString))
            {
                connection.Open();
                // uniqueClientId is matched against the document's TerminalId. All journal entries
                // of that document are returned, newest JournalDate first, with no filter on
                // journal content or on the document being deleted.
                return connection.Query<DtoAuthComMetaDataJournal>(
                    @"
                    SELECT j.* FROM DocumentStore.DocAuthComMetaDataJournal j
                    INNER JOIN DocumentStore.DocAuthComMetaData m ON j.DocAuthComMetaDataId = m.DocAuthComMetaDataId
                    WHERE m.TerminalId = @TerminalId 
                    AND m.DocumentGuid = @DocumentGuid
                    ORDER BY j.JournalDate DESC",
                    new { TerminalId = uniqueClientId, DocumentGuid = documentIdentifier }
                );
            }
        }
    }
}
