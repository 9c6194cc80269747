/*
 * Persists a client's cash point closings as zip archives of JSON entries in a folder under the
 * configured local store path. The same folder holds a references zip and a tar folder for TSE
 * exports. An open closing is built up entry by entry (header, security, one entry per
 * transaction). Then the finished closing is written to a date-prefixed zip, and
 * CleanCashPointClosing removes the open zip. Closing and transaction numbers are read back from
 * file and entry names by regular expressions rather than from stored counters, and every zip read
 * or write runs under one instance lock with Newtonsoft.Json and Converter.Settings.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Constants;
using Microsoft.Extensions.Logging;
using Model.Helper;
using Newtonsoft.Json;

/// <summary>
/// Taxonomy store in the local file system. Each cash point closing is one zip file: the open
/// closing "&lt;nr&gt;.zip" holds Head.json, Security.json and Transaction_&lt;n&gt;.json; a finished
/// closing "&lt;yyyyMMdd&gt;_&lt;nr&gt;.zip" holds CashpointClosing.json. The transaction references are
/// kept in references.zip, the TSE tar exports in the folder "tar". Without compression the
/// entries are stored in the zips uncompressed.
/// </summary>
public class TaxonomyFileStore : TaxonomyStore<TaxonomyFileStoreConfiguration>, ITaxonomyStoreBase
{
    /// <summary>
    /// Subfolder below &lt;path&gt;/&lt;client id&gt;; it is not used when files go straight into
    /// the local store path.
    /// </summary>
    private const string TAXONOMY_FOLDER = "taxonomy";

    /// <summary>
    /// When true, all clients share one folder, so the client id no longer keeps their files apart.
    /// </summary>
    private readonly bool _storeInLocalStorePath;
    /// <summary>
    /// Guards every zip open in this instance. The lock is reentrant, so AddDocumentReference can
    /// hold it while the load and store calls inside it take it again. It does not coordinate with
    /// other instances or processes.
    /// </summary>
    private readonly object _lock = new object();

    /// <param name="storeInLocalStorePath">Keep the files of every client directly in the local store path
    /// instead of in &lt;path&gt;/&lt;client id&gt;/taxonomy (used for exports).</param>
    public TaxonomyFileStore(ILogger logger, TaxonomyFileStoreConfiguration configuration, bool storeInLocalStorePath = false)
        : base(logger, nameof(TaxonomyFileStore), configuration)
    {
        // An empty path is rejected here because every directory is built from it.
        if (string.IsNullOrEmpty(configuration.LocalStorePath))
        {
            throw new ArgumentNullException(nameof(configuration.LocalStorePath));
        }

        _storeInLocalStorePath = storeInLocalStorePath;
    }

    public int GetOpenCashPointClosingNumber(Guid uniqueClientId)
    {
        // Open closings (no date prefix) are ignored, so the open number is one past the highest
        // finished number. For example, finished 1, 2 and 5 give 6. With no finished zip, the
        // initial constant is used.
        var finished = _GetClosingFiles(uniqueClientId).Where(f => f.Finished).Select(f => f.Number).ToList();
        return finished.Count == 0 ? TaxonomyStoreConstants.FS_FILE_INITIAL_CLOSINGNUMBER : finished.Max() + 1;
    }

    /// <summary>
    /// The highest transaction number of the open closing, read from the entry names (a
    /// transaction is stored under its head number), so no transaction is deserialized.
    /// </summary>
    public long? GetLastTransactionHeadNumber(Guid uniqueClientId, int cashPointClosingNr)
    {
        // A zip with no transaction entries makes Max over long? return null, and a missing zip
        // returns null through _ReadOpenClosing. For example, entries numbered 3 and 12 give 12.
        return _ReadOpenClosing(uniqueClientId, cashPointClosingNr, zip => _TransactionEntries(zip).Select(e => (long?)e.Number).Max());
    }

    public override List<Transaction> LoadTransactions(Guid uniqueClientId, int cashPointClosingNr)
    {
        // Sorting uses the parsed number, so 10 follows 9 numerically. ToList runs inside the
        // callback because the archive is disposed as soon as it returns. A missing zip yields an
        // empty list.
        return _ReadOpenClosing(uniqueClientId, cashPointClosingNr, zip => _TransactionEntries(zip)
            .OrderBy(e => e.Number)
            .Select(e => _ReadEntry<Transaction>(e.Entry))
            .ToList()) ?? new List<Transaction>();
    }

    public override void StoreTransaction(Guid uniqueClientId, int cashPointClosingNr, Transaction transaction)
    {
        // The entry name comes from Head.Number, so Head must be set. Storing the same number
        // again replaces the earlier entry.
        _WriteOpenClosingEntry(uniqueClientId, cashPointClosingNr, string.Format(TaxonomyStoreConstants.FS_TRANSACTION_ENTRY_FORMAT, transaction.Head.Number), transaction);
    }

    public override CashPointClosingHead LoadCashPointClosingHeader(Guid uniqueClientId, int cashPointClosingNr)
    {
        // Returns null when either the zip or the entry is missing.
        return _ReadOpenClosing(uniqueClientId, cashPointClosingNr, zip => _ReadEntry<CashPointClosingHead>(zip.GetEntry(TaxonomyStoreConstants.FS_CASHPOINTCLOSINGHEAD_FILE_ENTRY)));
    }

    public override void StoreCashPointClosingHeader(Guid uniqueClientId, int cashPointClosingNr, CashPointClosingHead header)
    {
        _WriteOpenClosingEntry(uniqueClientId, cashPointClosingNr, TaxonomyStoreConstants.FS_CASHPOINTCLOSINGHEAD_FILE_ENTRY, header);
    }

    public override CashPointClosingSecurity LoadCashPointClosingSecurity(Guid uniqueClientId, int cashPointClosingNr)
    {
        return _ReadOpenClosing(uniqueClientId, cashPointClosingNr, zip => _ReadEntry<CashPointClosingSecurity>(zip.GetEntry(TaxonomyStoreConstants.FS_CASHPOINTCLOSINGSECURITY_FILE_ENTRY)));
    }

    public override void StoreCashPointClosingSecurity(Guid uniqueClientId, int cashPointClosingNr, CashPointClosingSecurity security)
    {
        _WriteOpenClosingEntry(uniqueClientId, cashPointClosingNr, TaxonomyStoreConstants.FS_CASHPOINTCLOSINGSECURITY_FILE_ENTRY, security);
    }

    /// <summary>
    /// Stores the finished closing under the date of its business day (or creation).
    /// </summary>
    public override void StoreCashPointClosing(Guid uniqueClientId, CashPointClosing cashPointClosing)
    {
        // Falls back from business date to creation date to the current time. The DateTimeOffset
        // is formatted in its own offset, so the prefix is the calendar day in that offset.
        var date = (cashPointClosing.Head?.BusinessDate ?? cashPointClosing.Head?.CreationDate ?? DateTimeOffset.Now).ToString("yyyyMMdd");
        var fileName = Path.Combine(_GetDirectory(uniqueClientId), string.Format(TaxonomyStoreConstants.FS_FILE_NAME_FORMAT_ZIP, date, cashPointClosing.Number));
        lock (_lock)
        {
            // Update mode creates the zip if it is missing or reopens it, so storing again
            // replaces the CashpointClosing entry. The open zip is left untouched until
            // CleanCashPointClosing.
            using var zip = ZipFile.Open(fileName, ZipArchiveMode.Update);
            _WriteEntry(zip, TaxonomyStoreConstants.FS_CASHPOINTCLOSING_FILE_ENTRY, cashPointClosing);
        }
    }

    public CashPointClosing LoadCashPointClosing(Guid uniqueClientId, int cashPointClosingNr)
    {
        var file = _GetClosingFiles(uniqueClientId).FirstOrDefault(f => f.Finished && f.Number == cashPointClosingNr);
        // With no match, FirstOrDefault returns the default tuple, whose Path is null.
        return file.Path == null ? null : _ReadZip(file.Path, zip => _ReadEntry<CashPointClosing>(zip.GetEntry(TaxonomyStoreConstants.FS_CASHPOINTCLOSING_FILE_ENTRY)));
    }

    /// <summary>
    /// The finished closings whose business day (or creation date) lies from startDate up to
    /// endDateTime (exclusive), by number.
    /// </summary>
    public override List<CashPointClosing> LoadCashPointClosings(Guid uniqueClientId, DateTime startDate, DateTime endDateTime)
    {
        // Every finished zip is opened and deserialized before the date test, because the date
        // lives only inside the JSON. Zips without the entry give null and are dropped.
        return _GetClosingFiles(uniqueClientId)
            .Where(f => f.Finished)
            .OrderBy(f => f.Number)
            .Select(f => _ReadZip(f.Path, zip => _ReadEntry<CashPointClosing>(zip.GetEntry(TaxonomyStoreConstants.FS_CASHPOINTCLOSING_FILE_ENTRY))))
            .Where(c => c != null)
            .Where(c =>
            {
                // .DateTime drops the offset, so the clock time of the closing is compared with
                // the bounds. A closing with neither date gives null; both lifted comparisons are
                // then false, so it is left out.
                var date = (c.Head?.BusinessDate ?? c.Head?.CreationDate)?.DateTime;
                return date >= startDate && date < endDateTime;
            })
            .ToList();
    }

    /// <summary>
    /// Removes the data of the open closing once the finished closing is stored.
    /// </summary>
    public override void CleanCashPointClosing(Guid uniqueClientId, int cashPointClosingNr)
    {
        lock (_lock)
        {
            var fileName = _GetOpenClosingFileName(uniqueClientId, cashPointClosingNr);
            // Only the open zip is deleted, and a missing file is ignored, so a repeated call does
            // nothing.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }
    }

    public override List<Reference> LoadTransactionReferences(Guid uniqueClientId)
    {
        var fileName = Path.Combine(_GetDirectory(uniqueClientId), TaxonomyStoreConstants.FS_REFERENCE_ZIP_FILE_NAME);
        // A missing zip or missing entry gives null, which becomes a new empty list the caller may
        // add to.
        return (File.Exists(fileName) ? _ReadZip(fileName, zip => _ReadEntry<List<Reference>>(zip.GetEntry(TaxonomyStoreConstants.FS_REFERENCE_FILE_NAME))) : null) ?? new List<Reference>();
    }

    public override void StoreTransactionReferences(Guid uniqueClientId, List<Reference> references)
    {
        lock (_lock)
        {
            using var zip = ZipFile.Open(Path.Combine(_GetDirectory(uniqueClientId), TaxonomyStoreConstants.FS_REFERENCE_ZIP_FILE_NAME), ZipArchiveMode.Update);
            // The whole list replaces the stored one; nothing is merged.
            _WriteEntry(zip, TaxonomyStoreConstants.FS_REFERENCE_FILE_NAME, references);
        }
    }

    public void AddDocumentReference(Guid uniqueClientId, Reference reference)
    {
        // Load, add and store run under one hold of the lock, so two adds through this instance
        // cannot overwrite each other's reference.
        lock (_lock)
        {
            var references = LoadTransactionReferences(uniqueClientId);
            references.Add(reference);
            StoreTransactionReferences(uniqueClientId, references);
        }
    }

    /// <summary>
    /// Copies the whole tar export (from its start) into the tar folder.
    /// </summary>
    public override void StoreTseTar(Guid uniqueClientId, int cashPointClosingNr, string tseSerial, Stream stream, string tseImplementationType, string tseImplementationVersion)
    {
        // Rewinds first, so the stream must be seekable. The target file is closed by the using
        // when copying ends.
        stream.Seek(0, SeekOrigin.Begin);
        using var tarStream = StoreTseTarGetStream(uniqueClientId, cashPointClosingNr, tseSerial, tseImplementationType, tseImplementationVersion);
        stream.CopyTo(tarStream);
    }

    public override Stream StoreTseTarGetStream(Guid uniqueClientId, int cashPointClosingNr, string tseSerial, string tseImplementationType, string tseImplementationVersion)
    {
        var directory = Path.Combine(_GetDirectory(uniqueClientId), TaxonomyStoreConstants.FS_TAR_FILE_FOLDER);
        Directory.CreateDirectory(directory);
        // The file name holds today's date, not the closing's date. FileMode.Create replaces any
        // file that already has this name.
        var fileName = string.Format(TaxonomyStoreConstants.FS_FILE_NAME_FORMAT_TAR, DateTime.Now.ToString("yyyyMMdd"), cashPointClosingNr, tseImplementationType, tseImplementationVersion);
        // The caller owns the returned stream and must dispose it to flush and close the file.
        return new FileStream(Path.Combine(directory, fileName), FileMode.Create, FileAccess.Write);
    }

    /// <summary>
    /// The newest tar export of the closing; null when there is none.
    /// </summary>
    public override Stream LoadTseTar(Guid uniqueClientId, int cashPointClosingNr, string tseSerial, string tseImplementationType, string tseImplementationVersion)
    {
        var directory = Path.Combine(_GetDirectory(uniqueClientId), TaxonomyStoreConstants.FS_TAR_FILE_FOLDER);
        // Type and version are escaped so characters such as dots match literally, and null
        // becomes an empty string.
        var pattern = string.Format(TaxonomyStoreConstants.FS_FILE_NAME_TAR_CHECK_RX_FORMAT, cashPointClosingNr, Regex.Escape(tseImplementationType ?? string.Empty), Regex.Escape(tseImplementationVersion ?? string.Empty));
        // Several exports can match; ordering by last write time and taking the last picks the
        // newest.
        var fileName = Directory.Exists(directory)
            ? Directory.GetFiles(directory).Where(f => Regex.IsMatch(Path.GetFileName(f), pattern)).OrderBy(f => File.GetLastWriteTimeUtc(f)).LastOrDefault()
            : null;
        return fileName == null ? null : File.OpenRead(fileName);
    }

    /// <summary>
    /// The finished closings and the tar exports of the client.
    /// </summary>
    public List<FileDto> GetAllClosingFiles(Guid uniqueClientId)
    {
        // Only file names are returned, and open closings are left out.
        var result = _GetClosingFiles(uniqueClientId).Where(f => f.Finished).Select(f => new FileDto(RfFileType.CashpointClosing, Path.GetFileName(f.Path))).ToList();
        var tarDirectory = Path.Combine(_GetDirectory(uniqueClientId), TaxonomyStoreConstants.FS_TAR_FILE_FOLDER);
        if (Directory.Exists(tarDirectory))
        {
            result.AddRange(Directory.GetFiles(tarDirectory, "*." + TaxonomyStoreConstants.FS_FILE_EXTENSION_TAR).Select(f => new FileDto(RfFileType.DeTarFile, Path.GetFileName(f))));
        }

        return result;
    }

    private string _GetDirectory(Guid uniqueClientId)
    {
        // The folder is created on every call, so even a read for a new client leaves an empty
        // folder behind.
        var directory = _storeInLocalStorePath ? Configuration.LocalStorePath : Path.Combine(Configuration.LocalStorePath, uniqueClientId.ToString(), TAXONOMY_FOLDER);
        Directory.CreateDirectory(directory);
        return directory;
    }

    private string _GetOpenClosingFileName(Guid uniqueClientId, int cashPointClosingNr)
    {
        // Open zips are named by the closing number alone, with no date prefix.
        return Path.Combine(_GetDirectory(uniqueClientId), cashPointClosingNr + "." + TaxonomyStoreConstants.FS_FILE_EXTENSION_ZIP);
    }

    /// <summary>
    /// The closing zips: a date prefix marks a finished closing.
    /// </summary>
    private List<(string Path, int Number, bool Finished)> _GetClosingFiles(Guid uniqueClientId)
    {
        // Files whose name does not match the pattern are skipped. The number comes from the named
        // group, and Finished is true when the first group, the date prefix, took part in the
        // match.
        return Directory.GetFiles(_GetDirectory(uniqueClientId), "*." + TaxonomyStoreConstants.FS_FILE_EXTENSION_ZIP)
            .Select(f => (Path: f, Match: Regex.Match(Path.GetFileName(f), TaxonomyStoreConstants.FS_FILE_NAME_RX)))
            .Where(f => f.Match.Success)
            .Select(f => (f.Path, int.Parse(f.Match.Groups[TaxonomyStoreConstants.FS_FILE_NAME_CLOSINGNUMBER_RX_KEY].Value), f.Match.Groups[1].Success))
            .ToList();
    }

    /// <summary>
    /// The transaction entries of an open closing zip with the number in their name.
    /// </summary>
    private static IEnumerable<(ZipArchiveEntry Entry, long Number)> _TransactionEntries(ZipArchive zip)
    {
        // Entries whose names do not match are skipped. The sequence is lazy, so callers must
        // enumerate it while the archive is still open.
        return zip.Entries
            .Select(e => (Entry: e, Match: Regex.Match(e.Name, TaxonomyStoreConstants.FS_TRANSACTION_ENTRY_RX)))
            .Where(e => e.Match.Success)
            .Select(e => (e.Entry, long.Parse(e.Match.Groups[TaxonomyStoreConstants.FS_TRANSACTION_ENTRY_RX_KEY].Value)));
    }

    private TResult _ReadOpenClosing<TResult>(Guid uniqueClientId, int cashPointClosingNr, Func<ZipArchive, TResult> read)
    {
        var fileName = _GetOpenClosingFileName(uniqueClientId, cashPointClosingNr);
        // A missing file returns default(TResult) without calling read, which is null for the
        // reference and nullable types used here.
        return File.Exists(fileName) ? _ReadZip(fileName, read) : default;
    }

    private TResult _ReadZip<TResult>(string fileName, Func<ZipArchive, TResult> read)
    {
        lock (_lock)
        {
            using var zip = ZipFile.OpenRead(fileName);
            // read runs before the archive is disposed, so it must fully materialize whatever it
            // returns.
            return read(zip);
        }
    }

    private void _WriteOpenClosingEntry(Guid uniqueClientId, int cashPointClosingNr, string entryName, object value)
    {
        lock (_lock)
        {
            // Update mode creates the open zip on its first write.
            using var zip = ZipFile.Open(_GetOpenClosingFileName(uniqueClientId, cashPointClosingNr), ZipArchiveMode.Update);
            _WriteEntry(zip, entryName, value);
        }
    }

    private void _WriteEntry(ZipArchive zip, string entryName, object value)
    {
        // ZipArchive allows duplicate entry names, so the old entry is deleted first; otherwise
        // GetEntry could find a stale copy.
        zip.GetEntry(entryName)?.Delete();
        // Configuration.Compress changes only the compression level; entry names and JSON stay the
        // same.
        var entry = zip.CreateEntry(entryName, Configuration.Compress ? CompressionLevel.Optimal : CompressionLevel.NoCompression);
        using var writer = new StreamWriter(entry.Open());
        writer.Write(JsonConvert.SerializeObject(value, Converter.Settings));
    }

    private static T _ReadEntry<T>(ZipArchiveEntry entry)
    {
        if (entry == null)
        {
            // A missing entry maps to null for reference types, which the Load methods pass on.
            return default;
        }

        using var reader = new StreamReader(entry.Open());
        return JsonConvert.DeserializeObject<T>(reader.ReadToEnd(), Converter.Settings);
    }
}
