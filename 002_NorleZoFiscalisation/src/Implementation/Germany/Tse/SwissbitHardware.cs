/*
 * Drives a Swissbit hardware TSE through an ISwissbitCommunication that is passed in, handed out
 * by a registered creator, or built from a local device found by serial. Each device command runs
 * under the communication's Lockobject, so calls from different threads can't interleave their
 * commands, and admin or time-admin commands are also wrapped in a login and logout pair by
 * _AsUser. The connection is lazy: _Communication reconnects while the field is null and throws if
 * no device is found, while Status and TseStatus report Disconnected or null instead. A tar export
 * takes two steps: ExportFullTar stores the size the device reports under a new Guid, and
 * CommitTarExport acknowledges that size and can then delete the exported data. Transactions set
 * the time first whenever the device reports no valid time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Model;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Status;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse;

/// <summary>
/// Swissbit hardware TSE (USB stick or SD card) reached through its command and status files
/// (<see cref="SwissbitFileCommunication"/>) or through the communication a registered
/// <see cref="ISwissbitCreator"/> hands out. The admin (user 1) signs in for administrative
/// commands, the time admin (user 2) for setting the time before transactions.
/// </summary>
public sealed class SwissbitHardware : TseBase, IDisposable
{
    public const string BSI_CERTIFICATION_ID = "BSI-K-TR-0362-2019";

    /// <summary>
    /// User ids for CommandLogin. The admin runs initialization, client listing and deregistration,
    /// deletion of exported data and decommissioning; the time admin only sets the time.
    /// </summary>
    private const int USER_ADMIN = 1;
    private const int USER_TIME_ADMIN = 2;

    /// <summary>
    /// May be "NEW" (second constructor), or null when the first constructor can't read a status
    /// block.
    /// </summary>
    private readonly string _tseSerial;
    private readonly string _adminPuk;
    private readonly string _adminPin;
    private readonly string _timeAdminPin;
    /// <summary>
    /// Export id to the size the device reported. TryRemove in CommitTarExport runs outside the
    /// device lock, hence a concurrent dictionary.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, ulong> _exportSizes = new();
    /// <summary>
    /// Null while disconnected or after Dispose; _Connect fills it again.
    /// </summary>
    private ISwissbitCommunication _communication;
    /// <summary>
    /// Cached TseCertificate; it stays null and is read again while no device is connected.
    /// </summary>
    private string _certificate;

    /// <summary>
    /// Driver on a given communication (e.g. a device found by <see cref="SwissbitHardwareDevice"/>).
    /// </summary>
    public SwissbitHardware(ISwissbitCommunication communication, ILogger logger, string uniqueCashRegisterId)
        : base(Guid.Empty, logger, uniqueCashRegisterId)
    {
        _communication = communication ?? throw new ArgumentNullException(nameof(communication));
        // The serial comes from the device's status block and is written to both the driver and
        // the communication.
        _tseSerial = communication.GetSwissbitStatus()?.TseSerial;
        TseSerial = _communication.TseSerial = _tseSerial;
    }

    /// <summary>
    /// Driver on the TSE with the serial (lower-case hex); "NEW" takes the first uninitialized
    /// device. The credentials may be stored encrypted for the client.
    /// </summary>
    public SwissbitHardware(string tseSerial, ILogger logger, Guid clientId, string uniqueCashRegisterId, string adminPuk, string adminPin, string timeAdminPin)
        : base(clientId, logger, uniqueCashRegisterId)
    {
        if (string.IsNullOrEmpty(tseSerial)) throw new ArgumentNullException(nameof(tseSerial));
        _tseSerial = tseSerial;
        // The credentials are decrypted with the client id before use.
        _adminPuk = DecryptTseParameter(clientId, adminPuk);
        _adminPin = DecryptTseParameter(clientId, adminPin);
        _timeAdminPin = DecryptTseParameter(clientId, timeAdminPin);
        // With "NEW" the serial stays null until _Connect copies it from the device it finds. A
        // failed connect only logs; later calls retry it.
        TseSerial = tseSerial == "NEW" ? null : tseSerial;
        _Connect();
    }

    /// <summary>
    /// The status block of the device; null while it is not connected.
    /// </summary>
    public ISwissbitStatus TseStatus => _communication?.GetSwissbitStatus();

    public override TseStatus Status
    {
        get
        {
            // A failed reconnect reports Disconnected here rather than throwing as _Communication
            // does.
            if (_communication == null && !_Connect())
            {
                return Tse.TseStatus.Disconnected;
            }

            try
            {
                return _communication.GetTseStatus(() => { }, Tse.TseStatus.Connected);
            }
            catch (Exception ex)
            {
                // Any read error is mapped to Disconnected, which is the condition under which
                // TseBase answers a start or finish with an offline response.
                _logger.LogWarning(ex, "Swissbit TSE status could not be read.");
                return Tse.TseStatus.Disconnected;
            }
        }
        // The status is always read live, so the setter ignores its value.
        protected set { }
    }

    public override bool IsInitialized => _communication?.IsInitialized ?? false;

    public override bool ExportTarAtClosing => true;

    public override DateTime? TseCertificateDate => TseStatus?.CertificateExpirationDateTimeOffset.UtcDateTime;

    public override string BsiCertificationId => BSI_CERTIFICATION_ID;

    /// <summary>
    /// The device does not report it.
    /// </summary>
    public override DateTimeOffset? InitializationDate => null;

    public override DateTimeOffset? CertificateExpirationDate => TseStatus?.CertificateExpirationDateTimeOffset;

    public override TseType? Type
    {
        get
        {
            var formFactor = TseStatus?.TseFormFactor;
            if (formFactor == null)
            {
                return null;
            }

            // "USB" is tested before "SD", so a form factor containing both maps to UsbStick;
            // "microSD" maps to SdCard, anything else to Other.
            return formFactor.Contains("USB") ? TseType.UsbStick : formFactor.Contains("SD") ? TseType.SdCard : TseType.Other;
        }
    }

    public override string TseImplementationType => "SwissbitHardware";

    /// <summary>
    /// ToString(3) gives major.minor.build, e.g. "1.2.3".
    /// </summary>
    public override string TseImplementationVersion => TseStatus?.TseSoftwareVersion?.ToString(3);

    public override Guid? TseId => null;

    public override byte[] TseData => null;

    /// <summary>
    /// Log message certificate of the device, base64 (read once).
    /// </summary>
    public override string TseCertificate
    {
        get
        {
            if (_certificate == null && _communication != null)
            {
                // The bytes are read as ASCII text: PEM text is reduced to its base64 body,
                // anything else (DER) is base64 encoded.
                var certificate = _communication.GetTseCertificate();
                var text = Encoding.ASCII.GetString(certificate);
                _certificate = text.Contains("-----BEGIN CERTIFICATE-----") ? GetCertificateFromPem(text) : Convert.ToBase64String(certificate);
            }

            return _certificate;
        }
    }

    public override void ConnectTest()
    {
        // A disconnected device throws the "not connected" error from _Communication before this
        // check is reached.
        if (_Communication().GetSwissbitStatus() == null)
        {
            throw new InvalidOperationException($"Status of Swissbit TSE '{_tseSerial}' could not be read.");
        }
    }

    /// <summary>
    /// Initializes a blank TSE (initialization, time, this cash register as client) or registers
    /// this cash register on an initialized one; then stores the serial as TSE id. The PUK and
    /// PINs must already be set to the configured ones.
    /// </summary>
    public override void Initialize(Guid clientId, string uniqueCashRegisterId, TseConfiguration configuration, Action<TseConfiguration> storeTseConfiguration, bool replace)
    {
        var communication = _Communication();
        lock (communication.Lockobject)
        {
            var status = communication.GetSwissbitStatus();
            if (!status.InitialPukChanged || !status.InitialAdminPinChanged || !status.InitialTimeAdminPinChanged)
            {
                throw new InvalidOperationException("The initial PUK and PINs of the Swissbit TSE are unchanged; set them to the configured values first.");
            }

            // An initialized TSE skips initialization, so the same path registers further cash
            // registers; registration is skipped when the id is already listed, so running it
            // again changes nothing.
            _AsUser(USER_ADMIN, _adminPin, () =>
            {
                if (status.TseInitializationState == TseInitializationState.Uninitialized)
                {
                    _Check(communication.CommandInitializeTse(), "initialize TSE");
                }

                _Check(communication.CommandUpdateTime(DateTimeOffset.UtcNow), "update time");
                if (!_ListRegisteredClients(communication).Contains(uniqueCashRegisterId))
                {
                    _Check(communication.CommandRegisterClient(uniqueCashRegisterId), "register client");
                }
            });
        }

        // The serial is read again after initialization and stored as TseId; the callback is
        // optional.
        TseSerial = communication.TseSerial = communication.GetSwissbitStatus().TseSerial;
        configuration.TseId = TseSerial;
        storeTseConfiguration?.Invoke(configuration);
    }

    public override List<string> ListRegisteredClients()
    {
        var communication = _Communication();
        lock (communication.Lockobject)
        {
            List<string> clients = null;
            // The list is assigned inside the lambda because _AsUser only takes an Action.
            _AsUser(USER_ADMIN, _adminPin, () => clients = _ListRegisteredClients(communication));
            return clients;
        }
    }

    public override List<long> ListStartedTransactions(Guid clientId)
    {
        var communication = _Communication();
        lock (communication.Lockobject)
        {
            // Runs without login and lists from offset 0 for this register's id; the clientId
            // argument is not used.
            var response = communication.CommandListStartedTransactions(0, UniqueCashRegisterId);
            _Check(response.CommandResponse, "list started transactions");
            return response.TransactionList.Select(t => (long)t).ToList();
        }
    }

    /// <summary>
    /// Writes all data of the device as tar; the size is acknowledged at <see cref="CommitTarExport"/>.
    /// </summary>
    public override Guid ExportFullTar(Stream outputStream, string adminPin = null)
    {
        var communication = _Communication();
        var exportId = Guid.NewGuid();
        lock (communication.Lockobject)
        {
            // The stream is written while the device lock is held; only the reported size is kept
            // for the commit.
            _exportSizes[exportId] = communication.ExportFullTar(outputStream);
        }

        return exportId;
    }

    public override void CommitTarExport(Guid exportId, bool deleteData = false)
    {
        // The id is consumed before the device is asked, so one export can't be acknowledged twice
        // and an unknown id never reaches the device.
        if (!_exportSizes.TryRemove(exportId, out var exportSize))
        {
            throw new ArgumentException($"Unknown export '{exportId}'.", nameof(exportId));
        }

        var communication = _Communication();
        lock (communication.Lockobject)
        {
            // Acknowledging needs no login; deleting the exported data needs the admin.
            _Check(communication.CommandAcknowledgeExport(exportSize), "acknowledge export");
            if (deleteData)
            {
                _AsUser(USER_ADMIN, _adminPin, () => _Check(communication.CommandDeleteExportedData(), "delete exported data"));
            }
        }
    }

    public override bool DecomissionClientImplementation(string tseClientId)
    {
        // Only the file communication supports these raw commands; others throw
        // NotSupportedException.
        var communication = _FileCommunication();
        lock (communication.Lockobject)
        {
            var result = TseCommandStatusResponse.NotSupported;
            _AsUser(USER_ADMIN, _adminPin, () => result = communication.Command(new TseCmdDeregisterClient(tseClientId)).CommandResponse);
            // A failed status code yields false instead of an exception, unlike _Check; a failed
            // login still throws.
            return result == TseCommandStatusResponse.ExecutionSuccessful;
        }
    }

    /// <summary>
    /// Decommissions the device; it signs nothing afterwards.
    /// </summary>
    public override void CloseTse()
    {
        var communication = _FileCommunication();
        lock (communication.Lockobject)
        {
            _AsUser(USER_ADMIN, _adminPin, () => _Check(communication.Command(new TseCmdDecommissionTse()).CommandResponse, "decommission TSE"));
        }
    }

    /// <summary>
    /// Whether the next self test is due within the seconds.
    /// </summary>
    public override bool SelfTestRequired(int seconds)
    {
        var status = TseStatus;
        // A disconnected device never requires a test. Example: TimeUntilNextSelftest 120 with
        // seconds 300 gives true; a failed last test gives true at any time.
        return status != null && (!status.TseSecuritySelfTestPassed || status.TimeUntilNextSelftest < seconds);
    }

    public override void RunSelfTest(string cashRegisterId, bool forceSelfTest)
    {
        var communication = _Communication();
        lock (communication.Lockobject)
        {
            var status = communication.GetSwissbitStatus();
            // Unlike SelfTestRequired there is no window: it runs only when forced, failed or due
            // now (0).
            if (forceSelfTest || !status.TseSecuritySelfTestPassed || status.TimeUntilNextSelftest == 0)
            {
                _Check(communication.CommandSelfTestRun(cashRegisterId), "self test");
            }
        }
    }

    public override void RunBackgroundSelfTest()
    {
        // Fire and forget: nobody awaits the task, so a failure is only logged. The test is always
        // forced.
        Task.Run(() =>
        {
            try
            {
                RunSelfTest(UniqueCashRegisterId, true);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Self test of the Swissbit TSE failed.");
            }
        });
    }

    public override void UpdateTime()
    {
        var communication = _Communication();
        lock (communication.Lockobject)
        {
            _AsUser(USER_TIME_ADMIN, _timeAdminPin, () => _Check(communication.CommandUpdateTime(DateTimeOffset.UtcNow), "update time"));
        }
    }

    /// <summary>
    /// Sets the TSE back to its blank state (development firmware only).
    /// </summary>
    public void FactoryReset()
    {
        var communication = _Communication();
        lock (communication.Lockobject)
        {
            communication.FactoryReset();
        }
    }

    /// <summary>
    /// Updates the firmware from the file; false when no update was necessary or possible.
    /// </summary>
    public bool FirmwareUpdate(string updateFile, Version targetVersion)
    {
        var communication = _Communication();
        lock (communication.Lockobject)
        {
            // The admin PIN is passed on; this driver does not log in itself.
            return communication.FirmwareUpdate(UniqueCashRegisterId, updateFile, targetVersion, _adminPin);
        }
    }

    public void Dispose()
    {
        // Only drops the reference; a later call through _Communication connects again.
        _communication = null;
    }

    protected override TseResponse StartTransactionImplementation(Guid clientId, string processType)
    {
        // All three transaction calls go through _Transaction for the lock and the time check.
        return _Transaction(c => c.StartTransaction(UniqueCashRegisterId, processType));
    }

    protected override TseResponse FinishTransactionImplementation(Guid clientId, TseRequest request)
    {
        return _Transaction(c => c.FinishTransaction(UniqueCashRegisterId, request));
    }

    protected override TseResponse CancelTransactionImplementation(Guid clientId, int number, int lastRevision, string processType)
    {
        return _Transaction(c => c.CancelTransaction(UniqueCashRegisterId, number, lastRevision, processType));
    }

    /// <summary>
    /// Sets the time first when the device has no valid time.
    /// </summary>
    private TseResponse _Transaction(Func<ISwissbitCommunication, TseResponse> transaction)
    {
        var communication = _Communication();
        lock (communication.Lockobject)
        {
            // UpdateTime takes the same Lockobject again on the same thread; C# locks are
            // reentrant, so this does not deadlock.
            if (!communication.GetSwissbitStatus().TseSecurityValidTimeSet)
            {
                UpdateTime();
            }

            return transaction(communication);
        }
    }

    private bool _Connect()
    {
        // A registered creator takes precedence over searching the local devices.
        if (FiscalModulCreator.SwissbitCreator != null)
        {
            _communication = FiscalModulCreator.SwissbitCreator.GetSwissbitCommunication(_tseSerial);
        }
        else
        {
            // "NEW" takes the first uninitialized device; any other serial must match a device's
            // serial exactly.
            var device = _tseSerial == "NEW"
                ? SwissbitHardwareDevice.GetNewLocalSecuritySystems(false).FirstOrDefault()
                : SwissbitHardwareDevice.GetLocalSecuritySystems().FirstOrDefault(d => d.TseSerial == _tseSerial);
            _communication = device == null ? null : new SwissbitFileCommunication(device.StatusFilePath, device.CommunicationFilePath, _logger) { TseSerial = device.TseSerial };
        }

        if (_communication == null)
        {
            _logger.LogWarning("Swissbit TSE '{TseSerial}' not found.", _tseSerial);
            return false;
        }

        // Only fills a missing serial, e.g. after "NEW".
        TseSerial ??= _communication.TseSerial;
        return true;
    }

    private ISwissbitCommunication _Communication()
    {
        if (_communication == null && !_Connect())
        {
            throw new InvalidOperationException($"Swissbit TSE '{_tseSerial}' not connected.");
        }

        return _communication;
    }

    private SwissbitFileCommunication _FileCommunication()
    {
        return _Communication() as SwissbitFileCommunication ?? throw new NotSupportedException("Only supported for the file communication of the Swissbit TSE.");
    }

    private void _AsUser(int userId, string pin, Action action)
    {
        // The first constructor sets no PINs, so admin commands on such a driver fail here with
        // "Pin of user 1 not configured" before any command is sent.
        if (string.IsNullOrEmpty(pin))
        {
            throw new InvalidOperationException($"Pin of user {userId} not configured.");
        }

        // The field is used directly because every caller has already obtained it through
        // _Communication. Logout runs in finally, so a failing action does not leave the user
        // logged in.
        _Check(_communication.CommandLogin(userId, pin).CommandResponse, $"login of user {userId}");
        try
        {
            action();
        }
        finally
        {
            _communication.CommandLogout(userId);
        }
    }

    private static List<string> _ListRegisteredClients(ISwissbitCommunication communication)
    {
        var clients = new List<string>();
        while (true)
        {
            // Pages by offset: the next request starts at the count collected so far, and a page
            // with fewer than 15 clients ends the loop. Example: 15 then 3 gives two calls
            // (offsets 0 and 15) and 18 clients; exactly 15 gives a second call returning 0.
            var response = communication.CommandListRegisteredClients(clients.Count);
            _Check(response.CommandResponse, "list registered clients");
            clients.AddRange(response.Clients);
            if (response.Clients.Count < 15)
            {
                return clients;
            }
        }
    }

    private static void _Check(TseCommandStatusResponse response, string operation)
    {
        // Turns every status code other than success into an exception naming the operation and
        // the code.
        if (response != TseCommandStatusResponse.ExecutionSuccessful)
        {
            throw new InvalidOperationException($"Swissbit TSE {operation} failed: {response}.");
        }
    }
}
