/*
 * Reads and upserts one status row per terminal in the Monitoring.ClientStatus table through
 * Dapper. Each call opens its own SqlConnection from the stored connection string and disposes it
 * when its using block ends. GetClientStatus maps the selected columns onto ClientStatusDto by
 * name. SaveClientStatus first counts rows for the terminal, then runs either an UPDATE or an
 * INSERT with one shared parameter object. The count and the write are separate statements on the
 * same connection.
 */
using Dapper;
using Microsoft.Extensions.Logging;
using NorleZo.Cloud.Shared.Model.ClientStatus;
using System;
using System.Data.SqlClient;

namespace NorleZo.Cloud.Shared.Provider
{
    public class SqlClientStatusDataProvider
    {
        private readonly ILogger _logger;
        private readonly string _connectionString;

        public SqlClientStatusDataProvider(ILogger logger, string connectionString)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            // Empty and whitespace-only strings are also rejected, and they raise
            // ArgumentNullException rather than ArgumentException.
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            _logger = logger;
            _connectionString = connectionString;
        }

        /// <summary>
        /// Returns the DTO type's default when no row matches the id. If several rows match, the
        /// first one returned is used; with no ORDER BY, which row that is depends on the server.
        /// </summary>
        public ClientStatusDto GetClientStatus(Guid clientId)
        {
            var query = @"SELECT [TerminalId]
                                ,[ClientDateTime]
                                ,[TotalMinutesOffset]
                                ,[ServerDateTime]
                                ,[DocumentsCount]
                                ,[HangingDocument]
                                ,[LastDocumentDate]
                                ,[LastDocumentGuid]
                                ,[LastEoDDocumentDate]
                                ,[ACQueuedDocumentCount]
                                ,[ACSentDocumentCount]
                                ,[ACHasLastFinishedDocumentError]
                    FROM        [Monitoring].[ClientStatus] 
                    WHERE       TerminalId = @ClientId";

            using (SqlConnection con = new SqlConnection(_connectionString))
            {
                con.Open();
                // The anonymous property ClientId binds to the @ClientId placeholder by name.
                return con.QueryFirstOrDefault<ClientStatusDto>(query, new { ClientId = clientId });
            }
        }

        /// <summary>
        /// A null clientStatus fails while the parameter object is built, before any connection is
        /// opened.
        /// </summary>
        public void SaveClientStatus(ClientStatusDto clientStatus)
        {
            var query = @"SELECT   COUNT(1) 
                            FROM        [Monitoring].[ClientStatus] 
                            WHERE       TerminalId = @TerminalId";

            var queryInsert = @"INSERT INTO [Monitoring].[ClientStatus]
                                    ([TerminalId]
                                    ,[ClientDateTime]
                                    ,[TotalMinutesOffset]
                                    ,[ServerDateTime]
                                    ,[DocumentsCount]
                                    ,[HangingDocument]
                                    ,[LastDocumentDate]
                                    ,[LastDocumentGuid]
                                    ,[LastEoDDocumentDate]
                                    ,[ACQueuedDocumentCount]
                                    ,[ACSentDocumentCount]
                                    ,[ACHasLastFinishedDocumentError])
                            VALUES  (@TerminalId
                                    ,@ClientDateTime
                                    ,@TotalMinutesOffset
                                    ,@ServerDateTime
                                    ,@DocumentsCount
                                    ,@HangingDocument
                                    ,@LastDocumentDate
                                    ,@LastDocumentGuid
                                    ,@LastEoDDocumentDate
                                    ,@ACQueuedDocumentCount
                                    ,@ACSentDocumentCount
                                    ,@ACHasLastFinishedDocumentError)";

            var queryUpdate = @"UPDATE   [Monitoring].[ClientStatus]
                                SET     [ClientDateTime] = @ClientDateTime
                                        ,[TotalMinutesOffset] = @TotalMinutesOffset
                                        ,[ServerDateTime] = @ServerDateTime
                                        ,[DocumentsCount] = @DocumentsCount
                                        ,[HangingDocument] = @HangingDocument
                                        ,[LastDocumentDate] = @LastDocumentDate
                                        ,[LastDocumentGuid] = @LastDocumentGuid
                                        ,[LastEoDDocumentDate] = @LastEoDDocumentDate
                                        ,[ACQueuedDocumentCount] = @ACQueuedDocumentCount
                                        ,[ACSentDocumentCount] = @ACSentDocumentCount
                                        ,[ACHasLastFinishedDocumentError] = @ACHasLastFinishedDocumentError
                                WHERE   [TerminalId] = @TerminalId";

            // Each anonymous property takes its member's name, so every one lines up with an @
            // placeholder of the same name. One object therefore serves both the INSERT and the
            // UPDATE, and each statement uses all twelve values.
            var param = new
            {
                clientStatus.TerminalId,
                clientStatus.ClientDateTime,
                clientStatus.TotalMinutesOffset,
                clientStatus.ServerDateTime,
                clientStatus.DocumentsCount,
                clientStatus.HangingDocument,
                clientStatus.LastDocumentDate,
                clientStatus.LastDocumentGuid,
                clientStatus.LastEoDDocumentDate,
                clientStatus.ACQueuedDocumentCount,
                clientStatus.ACSentDocumentCount,
                clientStatus.ACHasLastFinishedDocumentError
            };

            using (SqlConnection con = new SqlConnection(_connectionString))
            {
                con.Open();
                // COUNT(1) always yields exactly one row, so rowsCount is the real count, never a
                // missing value.
                var rowsCount = con.QueryFirstOrDefault<int>(query, new { TerminalId = clientStatus.TerminalId });

                // Example: a terminal saved for the first time counts 0 and is inserted. Its next
                // save counts 1 and updates that row in place, TerminalId included in the WHERE
                // clause.
                if (rowsCount > 0)
                {
                    con.Execute(queryUpdate, param);
                }
                else
                {
                    con.Execute(queryInsert, param);
                }
            }
        }
    }
}
