/*
 * Reads and writes per-terminal taxonomy rows in SQL Server through Dapper: one metadata row per
 * terminal and a set of current references. Every method opens its own short-lived SqlConnection
 * from the stored connection string, so no connection state is shared between calls. Writing the
 * references is done either one row at a time or as a full replace inside a single database
 * transaction.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Dapper.Extra;
using Microsoft.Extensions.Logging;

/// <summary>
/// SQL tables of the cloud taxonomy store (schema Archive_DE): the open closing number and the
/// last transaction number per terminal, and the transaction references.
/// </summary>
public class SqlTaxonomyStoreDataProvider
{
    private readonly string _connectionString;
    private readonly ILogger _logger;

    public SqlTaxonomyStoreDataProvider(ILogger logger, string connectionString)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        // An empty string is rejected as well as null, so every later SqlConnection gets a
        // non-empty connection string.
        if (string.IsNullOrEmpty(connectionString)) throw new ArgumentNullException(nameof(connectionString));
        _connectionString = connectionString;
    }

    /// <summary>
    /// The terminal's row; null before its first transaction.
    /// </summary>
    public TaxonomyMetaDataModel GetMetaData(Guid terminalId)
    {
        using var conn = new SqlConnection(_connectionString);
        return conn.QueryFirstOrDefault<TaxonomyMetaDataModel>("SELECT * FROM Archive_DE.TaxonomyMetaData WHERE TerminalId = @TerminalId", new { TerminalId = terminalId });
    }

    public void StoreMetaData(TaxonomyMetaDataModel metaData)
    {
        using var conn = new SqlConnection(_connectionString);
        // Update is tried first and Insert runs only when Update reports false, so the same call
        // serves both a terminal's first write and every later one.
        if (!conn.Update(metaData))
        {
            conn.Insert(metaData);
        }
    }

    public List<CurrentReferenceModel> GetReferences(Guid terminalId)
    {
        using var conn = new SqlConnection(_connectionString);
        // ToList materializes the rows before the connection is disposed; a terminal with no rows
        // yields an empty list, not null.
        return conn.Query<CurrentReferenceModel>("SELECT * FROM Archive_DE.CurrentReference WHERE TerminalId = @TerminalId", new { TerminalId = terminalId }).ToList();
    }

    public void InsertReference(CurrentReferenceModel reference)
    {
        using var conn = new SqlConnection(_connectionString);
        conn.Insert(reference);
    }

    /// <summary>
    /// Replaces the terminal's references by the given list.
    /// </summary>
    public void ReplaceReferences(Guid terminalId, List<CurrentReferenceModel> references)
    {
        using var conn = new SqlConnection(_connectionString);
        // The connection is opened explicitly because BeginTransaction needs an open connection.
        conn.Open();
        using var transaction = conn.BeginTransaction();
        // The delete and all inserts share one transaction, so an empty list leaves the terminal
        // with no references. If an insert throws, Commit is never reached, and disposing the
        // uncommitted transaction rolls back the delete too.
        conn.Execute("DELETE FROM Archive_DE.CurrentReference WHERE TerminalId = @TerminalId", new { TerminalId = terminalId }, transaction);
        foreach (var reference in references)
        {
            conn.Insert(reference, transaction);
        }

        transaction.Commit();
    }
}
