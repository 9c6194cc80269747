/*
 * Stores and reads the chaining-trail index rows in Archive_ES.ChainingTrail with Dapper, opening
 * a new connection for each call. CloudChainingTrail inserts a row after each blob upload and
 * reads the newest row to find the last blob.
 */
using System;
using System.Data.SqlClient;
using Dapper;
using Dapper.Extra;
using Dapper.Extra.Annotations;
using Microsoft.Extensions.Logging;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    public class SqlSpainStoreDataProvider : ISpainStoreDataProvider
    {
        private readonly string _connectionString;
        private readonly ILogger _logger;

        public SqlSpainStoreDataProvider(ILogger logger, string connectionString)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            if (string.IsNullOrEmpty(connectionString)) throw new ArgumentNullException(nameof(connectionString));
            _connectionString = connectionString;
        }

        public ChainingTrailModel GetLastChainTrailRecord(Guid uniqueClientId)
        {
            if (uniqueClientId == Guid.Empty) throw new ArgumentNullException(nameof(uniqueClientId));
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                // "Newest" means the highest ChainingTrailId for the terminal, not the latest
                // record time. QueryFirstOrDefault returns null when there is no row.
                string stmt = "SELECT Top 1 * FROM Archive_ES.ChainingTrail WHERE TerminalId = @TerminalId ORDER BY ChainingTrailId DESC";
                return conn.QueryFirstOrDefault<ChainingTrailModel>(stmt, new { TerminalId = uniqueClientId });
            }
        }

        public void InsertChainTrailRecord(ChainingTrailModel item)
        {
            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                // Runs without an explicit Open because Dapper opens and closes a closed
                // connection itself.
                conn.Insert(item);
            }
        }
    }

    [Table("ChainingTrail", "Archive_ES", false, true)]
    public class ChainingTrailModel
    {
        /// <summary>
        /// ChainingTrailId is marked as the key, and its order decides which row
        /// GetLastChainTrailRecord returns.
        /// </summary>
        [Key(true)]
        public Int64 ChainingTrailId { get; set; }
        public Guid TerminalId { get; set; }
        public string BlobFileName { get; set; }
    }
}
