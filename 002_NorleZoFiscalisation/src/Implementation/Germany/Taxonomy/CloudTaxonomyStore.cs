/*
 * Stores a client's German taxonomy data, as JSON blobs through the cloud server and as metadata
 * and reference rows through the SQL data provider. One metadata row per client holds the open
 * closing number and the last transaction head number. StoreTransaction writes the transaction
 * blob and then the metadata. StoreCashPointClosing writes the finished closing, moves the open
 * number up by one and resets the head number to 0. The open closing's blobs stay in place until
 * CleanCashPointClosing deletes everything under that closing's prefix.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NorleZo.Cloud.AzureBlob;
using NorleZo.Cloud.Shared;
using Constants;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

/// <summary>
/// Taxonomy store of the cloud environment: the taxonomy JSON in blob storage
/// (&lt;client id&gt;/&lt;nr&gt;/Head.json, Security.json, Transaction_&lt;n&gt;.json for the open closing,
/// &lt;client id&gt;/closings/&lt;yyyyMMdd&gt;_&lt;nr&gt;.json for finished ones, tar exports under
/// &lt;client id&gt;/tar/), the closing counters and the references in SQL.
/// </summary>
public class CloudTaxonomyStore : TaxonomyStore<TaxonomyCloudStoreConfiguration>, ITaxonomyStoreBase
{
    /// <summary>
    /// Finished closings sit under "&lt;client&gt;/closings/", apart from the numbered folders of
    /// open closings.
    /// </summary>
    private const string CLOSINGS_FOLDER = "closings";

    private readonly SqlTaxonomyStoreDataProvider _dataProvider;
    private readonly ICloudServer _cloudServer;

    /// <summary>
    /// The logger and configuration go to the base store; the data provider and cloud server are
    /// required and checked here.
    /// </summary>
    public CloudTaxonomyStore(ILogger logger, TaxonomyCloudStoreConfiguration configuration, SqlTaxonomyStoreDataProvider dataProvider, ICloudServer cloudServer)
        : base(logger, nameof(CloudTaxonomyStore), configuration)
    {
        _dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));
        _cloudServer = cloudServer ?? throw new ArgumentNullException(nameof(cloudServer));
    }

    public int GetOpenCashPointClosingNumber(Guid uniqueClientId)
    {
        // With no metadata row yet, the client starts at the initial closing number constant.
        return _dataProvider.GetMetaData(uniqueClientId)?.OpenCashPointClosingNumber ?? TaxonomyStoreConstants.FS_FILE_INITIAL_CLOSINGNUMBER;
    }

    public long? GetLastTransactionHeadNumber(Guid uniqueClientId, int cashPointClosingNr)
    {
        var metaData = _dataProvider.GetMetaData(uniqueClientId);
        // Returns null when there is no row, when the row's open closing differs from the one
        // asked for (row says 5, caller asks 4), or when the head number is 0.
        // StoreCashPointClosing writes 0 after each closing, so a stored head number of 0 reads as
        // "none".
        return metaData == null || metaData.OpenCashPointClosingNumber != cashPointClosingNr || metaData.LastTransactionHeadNumber == 0 ? null : metaData.LastTransactionHeadNumber;
    }

    public override List<Transaction> LoadTransactions(Guid uniqueClientId, int cashPointClosingNr)
    {
        var prefix = _OpenClosingPrefix(uniqueClientId, cashPointClosingNr);
        // Lists the open closing's blobs and matches each name, with the prefix removed, against
        // the transaction entry pattern. Names that don't match are dropped. The remaining names
        // are ordered by their numeric key parsed as long, so 9 comes before 10, which ordinal
        // string order would reverse.
        return _cloudServer.GetBlobs(prefix: prefix)
            .Select(b => (Blob: b, Match: Regex.Match(b.Substring(prefix.Length), TaxonomyStoreConstants.FS_TRANSACTION_ENTRY_RX)))
            .Where(b => b.Match.Success)
            .OrderBy(b => long.Parse(b.Match.Groups[TaxonomyStoreConstants.FS_TRANSACTION_ENTRY_RX_KEY].Value))
            .Select(b => _Get<Transaction>(b.Blob))
            .ToList();
    }

    public override void StoreTransaction(Guid uniqueClientId, int cashPointClosingNr, Transaction transaction)
    {
        // The blob name comes from the head number, so storing the same number again overwrites
        // that blob. Metadata is written only after the upload, and it records whichever
        // transaction was stored last.
        _Put(_OpenClosingPrefix(uniqueClientId, cashPointClosingNr) + string.Format(TaxonomyStoreConstants.FS_TRANSACTION_ENTRY_FORMAT, transaction.Head.Number), transaction);
        _dataProvider.StoreMetaData(new TaxonomyMetaDataModel { TerminalId = uniqueClientId, OpenCashPointClosingNumber = cashPointClosingNr, LastTransactionHeadNumber = transaction.Head.Number });
    }

    public override CashPointClosingHead LoadCashPointClosingHeader(Guid uniqueClientId, int cashPointClosingNr)
    {
        // Gives null when the blob has no content, because _Get returns default then.
        return _Get<CashPointClosingHead>(_OpenClosingPrefix(uniqueClientId, cashPointClosingNr) + TaxonomyStoreConstants.FS_CASHPOINTCLOSINGHEAD_FILE_ENTRY);
    }

    public override void StoreCashPointClosingHeader(Guid uniqueClientId, int cashPointClosingNr, CashPointClosingHead header)
    {
        _Put(_OpenClosingPrefix(uniqueClientId, cashPointClosingNr) + TaxonomyStoreConstants.FS_CASHPOINTCLOSINGHEAD_FILE_ENTRY, header);
    }

    public override CashPointClosingSecurity LoadCashPointClosingSecurity(Guid uniqueClientId, int cashPointClosingNr)
    {
        return _Get<CashPointClosingSecurity>(_OpenClosingPrefix(uniqueClientId, cashPointClosingNr) + TaxonomyStoreConstants.FS_CASHPOINTCLOSINGSECURITY_FILE_ENTRY);
    }

    public override void StoreCashPointClosingSecurity(Guid uniqueClientId, int cashPointClosingNr, CashPointClosingSecurity security)
    {
        _Put(_OpenClosingPrefix(uniqueClientId, cashPointClosingNr) + TaxonomyStoreConstants.FS_CASHPOINTCLOSINGSECURITY_FILE_ENTRY, security);
    }

    /// <summary>
    /// Stores the finished closing and opens the next one.
    /// </summary>
    public override void StoreCashPointClosing(Guid uniqueClientId, CashPointClosing cashPointClosing)
    {
        // The closing is filed under its business date, else its creation date, else the current
        // time, as yyyyMMdd.
        var date = (cashPointClosing.Head?.BusinessDate ?? cashPointClosing.Head?.CreationDate ?? DateTimeOffset.Now).ToString("yyyyMMdd");
        _Put($"{uniqueClientId}/{CLOSINGS_FOLDER}/{date}_{cashPointClosing.Number}.{CloudStoreConstants.FS_FILE_EXTENSION}", cashPointClosing);
        // Closing number 12 makes 13 the open number; the head number 0 makes
        // GetLastTransactionHeadNumber return null for the new closing.
        _dataProvider.StoreMetaData(new TaxonomyMetaDataModel { TerminalId = uniqueClientId, OpenCashPointClosingNumber = (int)cashPointClosing.Number + 1, LastTransactionHeadNumber = 0 });
    }

    public override List<CashPointClosing> LoadCashPointClosings(Guid uniqueClientId, DateTime startDate, DateTime endDateTime)
    {
        // Every finished closing of the client is downloaded and deserialized, and the date range
        // is applied in memory afterwards.
        return _cloudServer.GetBlobs(prefix: $"{uniqueClientId}/{CLOSINGS_FOLDER}/")
            .Select(_Get<CashPointClosing>)
            .Where(c => c != null)
            .Where(c =>
            {
                // A closing with no head or no date gives null, and both comparisons are false for
                // null, so it is excluded. The start is inclusive and the end exclusive. DateTime
                // drops the offset, so clock times are compared.
                var date = (c.Head?.BusinessDate ?? c.Head?.CreationDate)?.DateTime;
                return date >= startDate && date < endDateTime;
            })
            .OrderBy(c => c.Number)
            .ToList();
    }

    public override void CleanCashPointClosing(Guid uniqueClientId, int cashPointClosingNr)
    {
        // The listing is taken in full before any blob is deleted.
        foreach (var blob in _cloudServer.GetBlobs(prefix: _OpenClosingPrefix(uniqueClientId, cashPointClosingNr)).ToList())
        {
            _cloudServer.DeleteBlob(blob);
        }
    }

    public override List<Reference> LoadTransactionReferences(Guid uniqueClientId)
    {
        // Every reference read back gets type Transaktion, whatever its type was when it was
        // stored.
        return _dataProvider.GetReferences(uniqueClientId).Select(_ToReference).ToList();
    }

    public override void StoreTransactionReferences(Guid uniqueClientId, List<Reference> references)
    {
        // The client's stored set is replaced as a whole by this list.
        _dataProvider.ReplaceReferences(uniqueClientId, references.Select(r => _ToModel(uniqueClientId, r)).ToList());
    }

    public void AddDocumentReference(Guid uniqueClientId, Reference reference)
    {
        // Adds one reference to the stored set without replacing the rest.
        _dataProvider.InsertReference(_ToModel(uniqueClientId, reference));
    }

    public override void StoreTseTar(Guid uniqueClientId, int cashPointClosingNr, string tseSerial, Stream stream, string tseImplementationType, string tseImplementationVersion)
    {
        // Rewinds the source so that a stream already written or read is copied from its start.
        // The source must therefore be seekable.
        stream.Seek(0, SeekOrigin.Begin);
        using var tarStream = StoreTseTarGetStream(uniqueClientId, cashPointClosingNr, tseSerial, tseImplementationType, tseImplementationVersion);
        stream.CopyTo(tarStream);
    }

    public override Stream StoreTseTarGetStream(Guid uniqueClientId, int cashPointClosingNr, string tseSerial, string tseImplementationType, string tseImplementationVersion)
    {
        // The blob name comes from the base class's CreateTarBlobName and goes into the client's
        // tar folder.
        return _cloudServer.CreateUploadStream($"{uniqueClientId}/{TaxonomyStoreConstants.FS_TAR_FILE_FOLDER}/" + CreateTarBlobName(_logger, _logSource, cashPointClosingNr, tseSerial, tseImplementationType, tseImplementationVersion));
    }

    /// <summary>
    /// The newest tar export of the closing and TSE; null when there is none.
    /// </summary>
    public override Stream LoadTseTar(Guid uniqueClientId, int cashPointClosingNr, string tseSerial, string tseImplementationType, string tseImplementationVersion)
    {
        // Takes the name that sorts last in string order among the exports whose names start with
        // this closing number and TSE serial.
        var blob = _cloudServer.GetBlobs(prefix: $"{uniqueClientId}/{TaxonomyStoreConstants.FS_TAR_FILE_FOLDER}/U_{cashPointClosingNr}_{tseSerial}_").OrderBy(b => b).LastOrDefault();
        return blob == null ? null : _cloudServer.CreateDownloadStream(blob, null);
    }

    /// <summary>
    /// The trailing slash keeps closing 1's prefix from also matching the blobs of closing 12.
    /// </summary>
    private static string _OpenClosingPrefix(Guid uniqueClientId, int cashPointClosingNr) => $"{uniqueClientId}/{cashPointClosingNr}/";

    private void _Put(string blobName, object value)
    {
        // Save and load use the same Converter.Settings, so stored objects read back with the same
        // conventions.
        _cloudServer.UploadStringContent(JsonConvert.SerializeObject(value, Converter.Settings), blobName, null);
    }

    private T _Get<T>(string blobName)
    {
        var content = _cloudServer.GetStringContent(blobName, null);
        return content == null ? default : JsonConvert.DeserializeObject<T>(content, Converter.Settings);
    }

    private static Reference _ToReference(CurrentReferenceModel model) => new Reference
    {
        Type = ReferenceType.Transaktion,
        Id = model.TransactionId,
        CashPointClosing = model.ClosingNumber,
        CashRegisterId = model.CashRegisterId,
        Date = model.BusinessDate
    };

    /// <summary>
    /// Only the id, closing number, cash register id and date are kept; Type and Name are not
    /// stored.
    /// </summary>
    private static CurrentReferenceModel _ToModel(Guid uniqueClientId, Reference reference) => new CurrentReferenceModel
    {
        TerminalId = uniqueClientId,
        TransactionId = reference.Id,
        ClosingNumber = reference.CashPointClosing,
        CashRegisterId = reference.CashRegisterId,
        BusinessDate = reference.Date
    };
}
