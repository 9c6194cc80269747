/*
 * Implements the TSE driver contract entirely on the local file system, so test clients can start,
 * finish, cancel and export without a device. The constructor loads or creates the persisted state
 * under a process-wide lock. Every later call that changes state takes the same lock, changes the
 * in-memory copy and writes the whole state file back before returning. A transaction runs start,
 * then finish or cancel, and each of these calls appends one signed log file. An export records
 * which log files it wrote, so that committing it can delete exactly those.
 */
using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Model;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse;

/// <summary>
/// Software TSE for test clients (driver TestTse). It keeps its state in &lt;client storage&gt;/testtse:
/// an ECDSA P-256 key with a self-signed certificate, the transaction and signature counters, the
/// started transactions and the registered clients. Every start, finish and cancel is signed
/// (ecdsa-plain-SHA256 over the log message data, unix time) and written as a log message that the
/// tar export collects. The serial number is the SHA-256 of the public key (hex).
/// </summary>
public sealed class TestTse : TseBase
{
    private const string FOLDER = "testtse";
    private const string STATE_FILE = "state.json";
    private const string LOG_FOLDER = "log";
    private const string SIGNATURE_ALGORITHM = "ecdsa-plain-SHA256";
    private const string LOG_TIME_FORMAT = "unixTime";

    /// <summary>
    /// Static, so all instances in the process serialize their file work on one lock, not only
    /// calls on the same object.
    /// </summary>
    private static readonly object _lock = new object();

    private readonly string _directory;
    /// <summary>
    /// Maps an export id to the exact list of log file paths written to that tar; it is kept only
    /// in memory, so an export must be committed by the same instance.
    /// </summary>
    private readonly Dictionary<Guid, List<string>> _exports = new();
    private State _state;

    public TestTse(string clientStoragePath, Guid clientId, string uniqueCashRegisterId, ILogger logger)
        : base(clientId, logger, uniqueCashRegisterId)
    {
        // An empty path is rejected too, since the folder is built beneath it.
        if (string.IsNullOrEmpty(clientStoragePath)) throw new ArgumentNullException(nameof(clientStoragePath));
        _directory = Path.Combine(clientStoragePath, FOLDER);
        // Creates the testtse folder and its log subfolder in one call, so later state and log
        // writes find both.
        Directory.CreateDirectory(Path.Combine(_directory, LOG_FOLDER));
        lock (_lock)
        {
            _state = _LoadOrCreateState();
        }

        // The serial comes from the stored state, so it stays the same across restarts as long as
        // state.json exists.
        TseSerial = _state.Serial;
        Status = TseStatus.Connected;
    }

    /// <summary>
    /// Both conditions must hold: after CloseTse, or after this register is deregistered, this is
    /// false and _CheckClient then refuses transactions.
    /// </summary>
    public override bool IsInitialized => _state.Initialized && _state.Clients.Contains(UniqueCashRegisterId);

    public override bool ExportTarAtClosing => true;

    public override DateTime? TseCertificateDate => _Certificate().NotAfter.ToUniversalTime();

    public override string BsiCertificationId => "TEST";

    public override DateTimeOffset? InitializationDate => _state.InitializationDate;

    public override DateTimeOffset? CertificateExpirationDate => new DateTimeOffset(_Certificate().NotAfter.ToUniversalTime());

    public override TseType? Type => TseType.Other;

    public override string TseImplementationType => "TestTse";

    public override string TseImplementationVersion => "1";

    public override Guid? TseId => null;

    public override byte[] TseData => null;

    public override string TseCertificate => _state.Certificate;

    public override void ConnectTest()
    {
        lock (_lock)
        {
            // Rereads state.json, picking up changes written by another instance on the same
            // folder.
            _state = _LoadOrCreateState();
        }
    }

    /// <summary>
    /// Initializes the TSE (once) and registers the cash register as client.
    /// </summary>
    public override void Initialize(Guid clientId, string uniqueCashRegisterId, TseConfiguration configuration, Action<TseConfiguration> storeTseConfiguration, bool replace)
    {
        if (string.IsNullOrEmpty(uniqueCashRegisterId)) throw new ArgumentNullException(nameof(uniqueCashRegisterId));
        lock (_lock)
        {
            // The initialization date is set only on the first initialization, or again after
            // CloseTse has cleared the flag.
            if (!_state.Initialized)
            {
                _state.Initialized = true;
                _state.InitializationDate = DateTimeOffset.UtcNow;
            }

            // Repeated calls don't add the register twice.
            if (!_state.Clients.Contains(uniqueCashRegisterId))
            {
                _state.Clients.Add(uniqueCashRegisterId);
            }

            _SaveState();
        }

        // configuration must not be null; it receives the hex serial as TseId before the callback
        // stores it.
        configuration.TseId = TseSerial;
        storeTseConfiguration?.Invoke(configuration);
    }

    public override List<string> ListRegisteredClients() => _state.Clients.ToList();

    public override List<long> ListStartedTransactions(Guid clientId)
    {
        // Filters on this instance's register id and returns the transaction numbers in ascending
        // order.
        return _state.StartedTransactions.Where(t => t.Value.ClientId == UniqueCashRegisterId).Select(t => t.Key).OrderBy(t => t).ToList();
    }

    /// <summary>
    /// Writes the log messages not yet deleted, the certificate and the public key as tar.
    /// </summary>
    public override Guid ExportFullTar(Stream outputStream, string adminPin = null)
    {
        var exportId = Guid.NewGuid();
        lock (_lock)
        {
            // Log names begin with Unixt_ and the unix time, so for times of equal length ordinal
            // order is time order, e.g. Unixt_1700000000 sorts before Unixt_1700000005.
            var files = Directory.GetFiles(Path.Combine(_directory, LOG_FOLDER)).OrderBy(f => f, StringComparer.Ordinal).ToList();
            // leaveOpen keeps the caller's stream usable, and disposing the writer finishes the
            // archive.
            using (var writer = new TarWriter(outputStream, TarEntryFormat.Pax, leaveOpen: true))
            {
                foreach (var file in files)
                {
                    // Entries get the bare file name, without the folder path.
                    writer.WriteEntry(file, Path.GetFileName(file));
                }

                // The stored base64 is decoded, so the tar holds the DER bytes of the certificate.
                _WriteTarEntry(writer, $"TSE_{TseSerial}_X509.cer", Convert.FromBase64String(_state.Certificate));
                _WriteTarEntry(writer, "info.csv", Encoding.UTF8.GetBytes($"serial;{TseSerial}\npublicKey;{_state.PublicKey}\nsignatureAlgorithm;{SIGNATURE_ALGORITHM}\nlogTimeFormat;{LOG_TIME_FORMAT}\n"));
            }

            // Remembers the listed files rather than the folder, so logs written after this export
            // survive a deleting commit.
            _exports[exportId] = files;
        }

        return exportId;
    }

    public override void CommitTarExport(Guid exportId, bool deleteData = false)
    {
        lock (_lock)
        {
            // Remove makes each id committable once; a repeated or unknown id throws.
            if (!_exports.Remove(exportId, out var files))
            {
                throw new ArgumentException($"Unknown export '{exportId}'.", nameof(exportId));
            }

            if (deleteData)
            {
                files.ForEach(File.Delete);
            }
        }
    }

    public override bool DecomissionClientImplementation(string tseClientId)
    {
        lock (_lock)
        {
            // Returns false for an unknown client; the state is saved either way.
            var removed = _state.Clients.Remove(tseClientId);
            _SaveState();
            return removed;
        }
    }

    /// <summary>
    /// Decommissions the TSE when no client is registered any more.
    /// </summary>
    public override void CloseTse()
    {
        lock (_lock)
        {
            // Every client must have been deregistered first, including this register.
            if (_state.Clients.Count > 0)
            {
                throw new InvalidOperationException($"Cannot close TSE {TseSerial}, there are still {_state.Clients.Count} clients registered.");
            }

            // Keys, counters and started transactions are kept; a later Initialize starts with a
            // new initialization date.
            _state.Initialized = false;
            _SaveState();
            Status = TseStatus.Decommissioned;
        }
    }

    protected override TseResponse StartTransactionImplementation(Guid clientId, string processType)
    {
        lock (_lock)
        {
            _CheckClient();
            // Pre-increment, so the first transaction gets number 1; the number is cast to int for
            // the response.
            var transactionNumber = ++_state.TransactionCounter;
            var logTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // Recorded before signing because _Sign saves the state, so the record and both
            // counters reach disk in one write.
            _state.StartedTransactions[transactionNumber] = new StartedTransaction { ClientId = UniqueCashRegisterId, ProcessType = processType, StartTime = logTime };
            var (signature, counter) = _Sign("StartTransaction", transactionNumber, processType, string.Empty, logTime);
            // A start has revision 0, empty process data, and equal start and log times.
            return new TseResponse((int)transactionNumber, 0, string.Empty, processType, signature, counter, logTime, logTime, null, TseSerial, LOG_TIME_FORMAT, SIGNATURE_ALGORITHM, _state.PublicKey, string.Empty);
        }
    }

    protected override TseResponse FinishTransactionImplementation(Guid clientId, TseRequest request)
    {
        if (request == null) throw new ArgumentNullException(nameof(request));
        return _Finish(request.TransactionNumber, request.TransactionRevision, request.ProcessType, request.ProcessData);
    }

    protected override TseResponse CancelTransactionImplementation(Guid clientId, int number, int lastRevision, string processType)
    {
        // A cancel is a finish with fixed zero-amount process data; like a finish, it requires the
        // transaction to have been started.
        return _Finish(number, lastRevision, processType, "AVBelegabbruch^0.00_0.00_0.00_0.00_0.00^");
    }

    private TseResponse _Finish(int transactionNumber, int lastRevision, string processType, string processData)
    {
        lock (_lock)
        {
            _CheckClient();
            // Removing first rejects unknown numbers, as well as a second finish or cancel of the
            // same transaction.
            if (!_state.StartedTransactions.Remove(transactionNumber, out var started))
            {
                throw new KeyNotFoundException($"Transaction {transactionNumber} not started.");
            }

            var logTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var (signature, counter) = _Sign("FinishTransaction", transactionNumber, processType, processData, logTime);
            // The start time comes from the stored record; the revision is one above the caller's
            // last revision.
            return new TseResponse(transactionNumber, lastRevision + 1, processData, processType, signature, counter, started.StartTime, logTime, null, TseSerial, LOG_TIME_FORMAT, SIGNATURE_ALGORITHM, _state.PublicKey, string.Empty);
        }
    }

    private void _CheckClient()
    {
        if (!IsInitialized)
        {
            throw new InvalidOperationException($"Client '{UniqueCashRegisterId}' is not registered on TSE {TseSerial}.");
        }
    }

    /// <summary>
    /// Signs the log message data with the next signature counter and stores the log message.
    /// </summary>
    private (string Signature, long Counter) _Sign(string operation, long transactionNumber, string processType, string processData, long logTime)
    {
        // One counter serves all operations, so a transaction that is started and then finished
        // uses two consecutive values.
        var counter = ++_state.SignatureCounter;
        // Process data goes into the record as base64 so that its own separators can't split the
        // semicolon fields, e.g. FinishTransaction;REG1;5;Kassenbeleg-V1;<base64>;12;1700000000.
        var data = string.Join(";", operation, UniqueCashRegisterId, transactionNumber.ToString(CultureInfo.InvariantCulture), processType,
            Convert.ToBase64String(Encoding.UTF8.GetBytes(processData ?? string.Empty)), counter.ToString(CultureInfo.InvariantCulture), logTime.ToString(CultureInfo.InvariantCulture));
        using var key = _Key();
        // By default .NET ECDsa returns the fixed-size r and s concatenation, 64 bytes for P-256,
        // which is the plain signature form.
        var signature = Convert.ToBase64String(key.SignData(Encoding.UTF8.GetBytes(data), HashAlgorithmName.SHA256));
        // The state with the new counter is written before the log file.
        _SaveState();
        // The name follows the pattern
        // Unixt_1700000000_Sig-12_Log-Tra_No-5_FinishTransaction_Client-REG1.log; the file holds
        // the record followed by a semicolon and the signature.
        File.WriteAllText(Path.Combine(_directory, LOG_FOLDER, $"Unixt_{logTime}_Sig-{counter}_Log-Tra_No-{transactionNumber}_{operation}_Client-{UniqueCashRegisterId}.log"),
            data + ";" + signature);
        return (signature, counter);
    }

    private State _LoadOrCreateState()
    {
        var file = Path.Combine(_directory, STATE_FILE);
        if (File.Exists(file))
        {
            // An existing file is taken as is, so no key or certificate is regenerated.
            return JsonConvert.DeserializeObject<State>(File.ReadAllText(file));
        }

        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var parameters = key.ExportParameters(false);
        // Uncompressed point: 0x04, then X and Y, 65 bytes for P-256.
        var publicKey = new byte[] { 0x04 }.Concat(parameters.Q.X).Concat(parameters.Q.Y).ToArray();
        // Lowercase hex of the SHA-256, 64 characters, used both as serial and as certificate
        // common name.
        var serial = Convert.ToHexString(SHA256.HashData(publicKey)).ToLowerInvariant();
        var request = new CertificateRequest($"CN={serial}, O=Test TSE", key, HashAlgorithmName.SHA256);
        // Valid from one day ago to eight years ahead; NotAfter is the value TseCertificateDate
        // reports.
        using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(8));
        // Assigned to the field first because _SaveState serializes _state.
        _state = new State
        {
            Serial = serial,
            PrivateKey = Convert.ToBase64String(key.ExportPkcs8PrivateKey()),
            PublicKey = Convert.ToBase64String(publicKey),
            Certificate = Convert.ToBase64String(certificate.RawData)
        };
        _SaveState();
        return _state;
    }

    private void _SaveState()
    {
        File.WriteAllText(Path.Combine(_directory, STATE_FILE), JsonConvert.SerializeObject(_state));
    }

    private ECDsa _Key()
    {
        // Creates a fresh key object for each signature, imported from the stored PKCS#8; the
        // caller disposes it.
        var key = ECDsa.Create();
        key.ImportPkcs8PrivateKey(Convert.FromBase64String(_state.PrivateKey), out _);
        return key;
    }

    private X509Certificate2 _Certificate() => X509CertificateLoader.LoadCertificate(Convert.FromBase64String(_state.Certificate));

    private static void _WriteTarEntry(TarWriter writer, string name, byte[] content)
    {
        // Builds a regular-file entry from memory, for content that doesn't exist as a file in the
        // log folder.
        writer.WriteEntry(new PaxTarEntry(TarEntryType.RegularFile, name) { DataStream = new MemoryStream(content) });
    }

    /// <summary>
    /// Shape of state.json; the collection initializers give a new state empty collections, and
    /// deserialized values replace them.
    /// </summary>
    private sealed class State
    {
        public string Serial { get; set; }
        public string PrivateKey { get; set; }
        public string PublicKey { get; set; }
        public string Certificate { get; set; }
        public bool Initialized { get; set; }
        public DateTimeOffset? InitializationDate { get; set; }
        public long TransactionCounter { get; set; }
        public long SignatureCounter { get; set; }
        public List<string> Clients { get; set; } = new();
        /// <summary>
        /// Keyed by transaction number; an entry lives from start until finish or cancel.
        /// </summary>
        public Dictionary<long, StartedTransaction> StartedTransactions { get; set; } = new();
    }

    private sealed class StartedTransaction
    {
        public string ClientId { get; set; }
        public string ProcessType { get; set; }
        /// <summary>
        /// Unix seconds of the start, reused as the start time in the finish response.
        /// </summary>
        public long StartTime { get; set; }
    }
}
