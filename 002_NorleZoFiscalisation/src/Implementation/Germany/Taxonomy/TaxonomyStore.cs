namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;

using System;
using System.Collections.Generic;
using System.IO;
using Constants;
using Microsoft.Extensions.Logging;
using NorleZo.Common.Logging;

/// <summary>
/// Storage contract for closing data, kept per client id and per cash point closing number; the
/// subclasses decide where and how it is persisted.
/// </summary>
public abstract class TaxonomyStore<T> : LoggingBase
    where T : TaxonomyStoreConfiguration
{
    protected readonly T Configuration;

    protected TaxonomyStore(Microsoft.Extensions.Logging.ILogger logger, string logSource, T configuration)
    : base(logger, logSource)
    {
        // A null configuration is rejected before any field is assigned, so Configuration is never
        // null in derived stores.
        if (configuration == null)
        {
            throw new ArgumentNullException("configuration");
        }

        Configuration = configuration;
    }

    /// <summary>
    /// Loads the transactions of the cashPointClosingNr
    /// </summary>
    public abstract List<Transaction> LoadTransactions(Guid uniqueClientId, int cashPointClosingNr);

    /// <summary>
    /// Stores a transaction for the cashPointClosingNr
    /// </summary>
    /// <param name="uniqueClientId"></param>
    /// <param name="cashPointClosingNr"></param>
    /// <param name="transaction"></param>
    public abstract void StoreTransaction(Guid uniqueClientId, int cashPointClosingNr, Transaction transaction);

    public abstract void StoreCashPointClosing(Guid uniqueClientId, CashPointClosing cashPointClosing);

    public abstract List<CashPointClosing> LoadCashPointClosings(Guid uniqueClientId, DateTime startDate, DateTime endDateTime);

    /// <summary>
    /// Loads CashPointClosingHead part of the cashPointClosing
    /// </summary>
    public abstract CashPointClosingHead LoadCashPointClosingHeader(Guid uniqueClientId, int cashPointClosingNr);

    /// <summary>
    /// Loads CashPointClosingSecurity part of the cashPointClosing
    /// </summary>
    public abstract CashPointClosingSecurity LoadCashPointClosingSecurity(Guid uniqueClientId, int cashPointClosingNr);

    public abstract void StoreCashPointClosingHeader(Guid uniqueClientId, int cashPointClosingNr, CashPointClosingHead header);

    /// <summary>
    /// Stores CashPointClosingSecurity part of the cashPointClosing
    /// </summary>
    public abstract void StoreCashPointClosingSecurity(Guid uniqueClientId, int cashPointClosingNr, CashPointClosingSecurity security);

    /// <summary>
    /// Cleans all data belonging to the cashPointClosingNr
    /// </summary>
    public abstract void CleanCashPointClosing(Guid uniqueClientId, int cashPointClosingNr);

    /// <summary>
    /// Loads transaction references
    /// </summary>
    public abstract List<Reference> LoadTransactionReferences(Guid uniqueClientId);

    /// <summary>
    /// Stores transaction references
    /// </summary>
    public abstract void StoreTransactionReferences(Guid uniqueClientId, List<Reference> references);

    /// <summary>
    /// The TSE archive name comes from CreateTarBlobName, so a store has to be given a non-empty
    /// serial.
    /// </summary>
    public abstract void StoreTseTar(Guid uniqueClientId, int cashPointClosingNr, string tseSerial, Stream stream, string tseImplementationType, string tseImplementationVersion);

    public abstract Stream StoreTseTarGetStream(Guid uniqueClientId, int cashPointClosingNr, string tseSerial, string tseImplementationType, string tseImplementationVersion);

    public abstract Stream LoadTseTar(Guid uniqueClientId, int cashPointClosingNr, string tseSerial, string tseImplementationType, string tseImplementationVersion);

    /// <summary>
    /// If this method is called without <paramref name="tseImplementationType"/>, the <paramref name="tseImplementationType"/> will be set to 'undefined'.
    /// If this method is called without <paramref name="tseImplementationVersion"/>, the <paramref name="tseImplementationVersion"/> will be set to an empty string.
    /// </summary>
    protected static string CreateTarBlobName(Microsoft.Extensions.Logging.ILogger logger, string logSource, int cashPointClosingNr, string tseSerial, string tseImplementationType, string tseImplementationVersion)
    {
        if (string.IsNullOrEmpty(tseSerial))
        {
            throw new ArgumentNullException("tseSerial");
        }

        if (string.IsNullOrEmpty(tseImplementationType))
        {
            logger.LogWarning($"{logSource} - TseImplementationType is not set, using default value tseImplementationType for blob name creation");
            tseImplementationType = "undefined";
        }

        if (string.IsNullOrEmpty(tseImplementationVersion))
        {
            logger.LogWarning($"{logSource} - TseImplementationVersion is not set, using default value empty string for blob name creation");
            tseImplementationVersion = "";
        }

        // The name includes today's local date, so calling this on different days for the same
        // closing and serial gives different names.
        return string.Format(CloudStoreConstants.FS_TSE_TAR_FILE_NAME_FORMAT, "U", cashPointClosingNr, tseSerial, DateTimeOffset.Now.ToString("yyyyMMdd"), tseImplementationType, tseImplementationVersion, "tar");
    }
}
