#pragma warning disable CA1416

using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Model;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Status;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit;

public class SwissbitFileCommunication : ISwissbitCommunication
{
    /// <summary>
    /// FileOptions has no named member for this value, so the raw Windows flag for unbuffered I/O
    /// is cast. Together with WriteThrough it sends each read and write to the device rather than
    /// through the OS cache. Windows requires unbuffered transfers to be sector-sized and
    /// sector-aligned, which the 512-byte blocks and block offsets used in this class meet on
    /// 512-byte-sector media.
    /// </summary>
    public const FileOptions FileFlagNoBuffering = (FileOptions)0x20000000;
    /// <summary>
    /// The constructor requires both paths, but they are not readonly because GetTseStatus assigns
    /// them from the discovered device when either is empty.
    /// </summary>
    private string _statusFile;
    private string _communicationFile;

    private readonly ILogger _logger;
    /// <summary>
    /// Guards only the status-file read in GetSwissbitStatus; command traffic on the communication
    /// file is not wrapped in it here, and Lockobject hands out this same monitor.
    /// </summary>
    private readonly object _lockObject = new();
 
    /// <summary>
    /// Limits one command and is checked both while polling a single response and while fetching
    /// follow-up responses; a value of 0 disables both checks, so a device that never completes
    /// keeps the call waiting.
    /// </summary>
    public uint CommandTimeout { get; set; } = 240; // seconds

    /// <summary>
    /// Empty strings count as missing: an empty path throws ArgumentNullException just as null
    /// does.
    /// </summary>
    public SwissbitFileCommunication(string statusFile, string communicationFile, ILogger logger)
    {
        if (string.IsNullOrEmpty(statusFile))
        {
            throw new ArgumentNullException(nameof(statusFile));
        }

        if (string.IsNullOrEmpty(communicationFile))
        {
            throw new ArgumentNullException(nameof(communicationFile));
        }

        _statusFile = statusFile;
        _communicationFile = communicationFile;
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    ///     Command communication is established.
    /// </summary>
    public bool IsInitialized
    {
        // Reads the live status file on each access, so the result follows the device rather than
        // any cached state.
        get
        {
            // Without a status file path, the serial decides: any set serial other than the
            // literal "NEW" counts as initialized.
            if (string.IsNullOrEmpty(_statusFile))
            {
                if (!string.IsNullOrEmpty(TseSerial) && TseSerial != "NEW")
                {
                    return true;
                }

                return false;
            }

            // Any failure while reading or parsing the status is logged and reported as not
            // initialized instead of being thrown. This includes the null status returned after a
            // short read.
            try
            {
                return GetSwissbitStatus().TseInitializationState == Status.TseInitializationState.Initialized;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error getting IsInitialized state.");
                return false;
            }
        }
    }

    /// <summary>
    ///     Serial of the connected tse.
    /// </summary>
    public string TseSerial { get; set; }

    public object Lockobject => _lockObject;

    /// <summary>
    /// Passed as the last argument of each TseResponse built by the transaction methods below.
    /// </summary>
    private string _printMessageCloud = string.Empty;
    private string _commandLogFile = string.Empty;

    /// <summary>
    /// When set to a path whose directory exists, each raw command and the first response read on
    /// Windows are appended as a hex line prefixed "&gt; " or "&lt; "; the Linux path writes no
    /// log.
    /// </summary>
    public string CommandLogFile
    { 
        get => _commandLogFile; 
        set => _commandLogFile = value; 
    }

    /// <summary>
    ///     Run the self test of the tse.
    /// </summary>
    /// <param name="clientId"></param>
    /// <returns></returns>
    public TseCommandStatusResponse CommandSelfTestRun(string clientId)
    {
        // Command runs the full write, poll and fetch cycle, and only the device status code is
        // returned. A failing code comes back as a value, not an exception, because raiseException
        // stays false.
        var result = Command(new TseCmdSelfTestRun(clientId));
        return result.CommandResponse;
    }

    /// <summary>
    ///     Login a user to the tse.
    ///     !!!At every login the pin is attempted and counted!!!
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="pin"></param>
    /// <returns></returns>
    public ITseCommandResponse CommandLogin(int userId, string pin, bool raiseException = false)
    {
        // Returns the whole response so callers can check both result and status; with
        // raiseException set, a non-successful status throws InvalidOperationException after the
        // login attempt has already reached the device.
        return Command(new TseCmdLogin(userId, pin), raiseException);
    }

    /// <summary>
    ///     Logout a user from the tse.
    /// </summary>
    /// <param name="userId"></param>
    /// <returns></returns>
    public TseCommandStatusResponse CommandLogout(int userId)
    {
        var result = Command(new TseCmdLogout(userId));
        return result.CommandResponse;
    }

    /// <summary>
    ///     Register a client id at the tse.
    /// </summary>
    /// <param name="clientId"></param>
    /// <returns></returns>
    public TseCommandStatusResponse CommandRegisterClient(string clientId)
    {
        var result = Command(new TseCmdRegisterClient(clientId));
        return result.CommandResponse;
    }

    /// <summary>
    ///     Enable the TSE data interface.
    /// </summary>
    /// <returns></returns>
    public TseCommandStatusResponse CommandEnableCtssInterface()
    {
        var result = Command(new TseCmdEnableCtssInterface());
        return result.CommandResponse;
    }

    /// <summary>
    ///     Initialize the tse after factory reset.
    /// </summary>
    /// <returns></returns>
    public TseCommandStatusResponse CommandInitializeTse()
    {
        var result = Command(new TseCmdInitializeTse());
        return result.CommandResponse;
    }

    /// <summary>
    ///     Update the time of the tse.
    /// </summary>
    /// <param name="timeStamp"></param>
    /// <param name="raiseException"></param>
    /// <returns></returns>
    public TseCommandStatusResponse CommandUpdateTime(DateTimeOffset timeStamp, bool raiseException = false)
    {
        var result = Command(new TseCmdUpdateTime(timeStamp), raiseException);
        return result.CommandResponse;
    }

    /// <summary>
    ///     Acknowledges the given export amount to protect for race conditions during export.
    /// </summary>
    /// <param name="exportSize"></param>
    /// <returns></returns>
    public TseCommandStatusResponse CommandAcknowledgeExport(ulong exportSize)
    {
        var result = Command(new TseCmdAcknowledgeExport(exportSize));
        return result.CommandResponse;
    }

    /// <summary>
    ///     Delete all exported data to make space for more.
    /// </summary>
    /// <returns></returns>
    public TseCommandStatusResponse CommandDeleteExportedData()
    {
        var result = Command(new TseCmdDeleteExportedData());
        return result.CommandResponse;
    }

    /// <summary>
    ///     Get the logging certificate.
    ///     The command has to be repeated with the offset to get the rest of the certificate.
    /// </summary>
    /// <param name="dataOffset"></param>
    /// <returns></returns>
    public TseCmdGetLogMessageCertificate.ITseCmdGetLogMessageCertificateResponse
        CommandGetLogMessageCertificate(uint dataOffset)
    {
        var result = Command(new TseCmdGetLogMessageCertificate(dataOffset));
        // The cast relies on this command's GetResponseType yielding its nested Response type; any
        // other type would throw InvalidCastException here.
        return (TseCmdGetLogMessageCertificate.Response)result;
    }

    /// <summary>
    ///     Query a list of registered clients from the tse.
    /// </summary>
    /// <param name="clientOffset"></param>
    /// <returns></returns>
    public TseCmdListRegisteredClients.ITseCmdListRegisteredClientsResponse CommandListRegisteredClients(
        int clientOffset)
    {
        var result = Command(new TseCmdListRegisteredClients(clientOffset));
        return (TseCmdListRegisteredClients.Response)result;
    }

    /// <summary>
    ///     Change the product unlock code to a new puk.
    /// </summary>
    /// <param name="currentPuk"></param>
    /// <param name="newPuk"></param>
    /// <returns></returns>
    public TseCommandStatusResponse CommandChangePuk(string currentPuk, string newPuk)
    {
        var result = Command(new TseCmdChangePuk(currentPuk, newPuk));
        return result.CommandResponse;
    }

    /// <summary>
    ///     Change the pin of a user to a new pin.
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="currentPin"></param>
    /// <param name="newPin"></param>
    /// <returns></returns>
    public TseCommandStatusResponse CommandChangePin(int userId, string currentPin, string newPin)
    {
        var result = Command(new TseCmdChangePin(userId, currentPin, newPin));
        return result.CommandResponse;
    }

    /// <summary>
    ///     Start a transaction.
    /// </summary>
    /// <param name="clientId"></param>
    /// <param name="processType"></param>
    public TseResponse StartTransaction(string clientId, string processType)
    {
        // A start carries no process data: the transaction number and both lengths are 0 and the
        // import action does nothing, so only initialize and finalize reach the device.
        return _TseDataImport(clientId,
            () => { return _CommandDataImportInitialize(TransactionType.TransactionStart, clientId, 0, 0, 0, ""); },
            () => { return _CommandDataImportFinalize(); },
            (commandResponse, timeStart, timeEnd) =>
            {
                // Both time fields use timeEnd, the log time reported by finalize, not the host
                // time captured before initialize.
                var tseResponse = new TseResponse(
                    Convert.ToInt32(commandResponse.TransactionNumber),
                    0,
                    "",
                    "",
                    commandResponse.SignatureString,
                    Convert.ToInt64(commandResponse.SignatureCounter),
                    timeEnd.ToUnixTimeSeconds(),
                    timeEnd.ToUnixTimeSeconds(),
                    "",
                    TseSerial,
                    "unixTime",
                    "ecdsa-plain-SHA384",
                    GetSwissbitStatus()
                        .TsePublicKeyString,
                    _printMessageCloud
                );
                return tseResponse;
            },
            (TseCmdDataImportInitialize.Response commandResponse) => { return; },
            "start");
    }

    /// <summary>
    ///     Cancel a transaction.
    /// </summary>
    /// <param name="clientId"></param>
    /// <param name="transactionNumber"></param>
    /// <param name="lastRevision"></param>
    /// <param name="processType"></param>
    public TseResponse CancelTransaction(string clientId, int transactionNumber, int lastRevision, string processType)
    {
        // Fixed process data for an aborted receipt. Its length is announced to initialize and the
        // same string is then written as one tar sector, so the two must stay identical and fit in
        // 512 bytes.
        var data = "AVBelegabbruch^0.00_0.00_0.00_0.00_0.00^";
        return _TseDataImport(clientId,
            () =>
            {
                // Cancelling uses the TransactionFinsish type with the caller's transaction
                // number. The lengths are character counts, which equal the ASCII byte count
                // written later only while the strings are plain ASCII.
                return _CommandDataImportInitialize(TransactionType.TransactionFinsish, clientId,
                    (ulong)transactionNumber,
                    (ulong)data.Length, (ulong)processType.Length, processType);
            },
            () => { return _CommandDataImportFinalize(); },
            (commandResponse, timeStart, timeEnd) =>
            {
                // The response carries the process type but an empty process data field, unlike
                // FinishTransaction.
                TseResponse tseResponse = new TseResponse(
                    Convert.ToInt32(commandResponse.TransactionNumber),
                    0,
                    "",
                    processType,
                    commandResponse.SignatureString,
                    Convert.ToInt64(commandResponse.SignatureCounter),
                    timeStart.ToUnixTimeSeconds(),
                    timeEnd.ToUnixTimeSeconds(),
                    "",
                    TseSerial,
                    "unixTime",
                    "ecdsa-plain-SHA384",
                    GetSwissbitStatus()
                        .TsePublicKeyString,
                    _printMessageCloud
                );
                return tseResponse;
            },
            (TseCmdDataImportInitialize.Response commandResponse) =>
            {
                // Writes a TseOtherTransaction built from the transaction number, 0 and the fixed
                // text; _WriteTarData stores its ToString output in the sector that initialize
                // reserved.
                _WriteTarData(commandResponse, new TseOtherTransaction(transactionNumber, 0, data));
            },
            "cancel");
    }

    /// <summary>
    ///     Finish a transaction.
    /// </summary>
    /// <param name="clientId"></param>
    /// <param name="request"></param>
    public TseResponse FinishTransaction(string clientId, TseRequest request)
    {
        // ToString is called here for the length and again inside _WriteTarData for the bytes. It
        // must return the same text both times, or the announced length and the written data
        // differ.
        var processData = request.ToString();
        return _TseDataImport(clientId,
            () =>
            {
                return _CommandDataImportInitialize(TransactionType.TransactionFinsish, clientId,
                    (ulong)request.TransactionNumber,
                    (ulong)processData.Length, (ulong)request.ProcessType.Length, request.ProcessType);
            },
            () => { return _CommandDataImportFinalize(); },
            (commandResponse, timeStart, timeEnd) =>
            {
                var tseResponse = new TseResponse(
                    Convert.ToInt32(commandResponse.TransactionNumber),
                    0,
                    processData,
                    request.ProcessType,
                    commandResponse.SignatureString,
                    Convert.ToInt64(commandResponse.SignatureCounter),
                    timeStart.ToUnixTimeSeconds(),
                    timeEnd.ToUnixTimeSeconds(),
                    "",
                    TseSerial,
                    "unixTime",
                    "ecdsa-plain-SHA384",
                    GetSwissbitStatus()
                        .TsePublicKeyString,
                    _printMessageCloud
                );
                return tseResponse;
            },
            (TseCmdDataImportInitialize.Response commandResponse) => { _WriteTarData(commandResponse, request); },
            "finish");
    }


    /// <summary>
    ///     Search not finished transaction from the active tse.
    /// </summary>
    /// <param name="skipTransactionOffset">
    ///     Number of transactions from which will be skipped for the output list. Should be 0 at
    ///     the beginning.
    /// </param>
    /// <param name="clientId"></param>
    /// <returns></returns>
    public TseCmdListStartedTransactions.ITseCmdListStartedTransactionsResponse CommandListStartedTransactions(
        uint skipTransactionOffset, string clientId)
    {
        var result = Command(new TseCmdListStartedTransactions(skipTransactionOffset, clientId));
        return (TseCmdListStartedTransactions.Response)result;
    }

    /// <summary>
    /// The device status code is not checked; only exceptions thrown by Command, such as missing
    /// files or a timeout, reach the caller.
    /// </summary>
    public void FactoryReset()
    {
        Command(new TseCmdFactoryReset());
    }

    /// <summary>
    ///     Get the logging certificate from the connected tse.
    /// </summary>
    /// <returns></returns>
    public byte[] GetTseCertificate()
    {
        // The certificate arrives in pieces. Each follow-up request asks at an offset equal to the
        // bytes gathered so far, and the loop ends when a response carries no data. Example:
        // pieces of 300 and 200 bytes followed by 0 mean requests at offsets 0, 300 and 500.
        var cmdResponse = CommandGetLogMessageCertificate(0);

        if (cmdResponse.ResultCode == TseCommandResultCode.CommandCompleted &&
            cmdResponse.CommandResponse == TseCommandStatusResponse.ExecutionSuccessful)
        {
            // The first piece is kept without checking its length; only the later pieces are
            // filtered on CertificateDataLength.
            var certificate = new List<byte>(cmdResponse.CertificateData);
            while (cmdResponse.CertificateDataLength > 0)
            {
                cmdResponse = CommandGetLogMessageCertificate((uint)certificate.Count);
                if (cmdResponse.CertificateDataLength > 0)
                {
                    certificate.AddRange(cmdResponse.CertificateData);
                }
            }

            // A failed first request and an empty certificate both end in the
            // InvalidOperationException below.
            if (certificate.Count > 0)
            {
                return certificate.ToArray();
            }
        }

        throw new InvalidOperationException("Unable to get certificate from tse.");
    }

    /// <summary>
    ///     Get the current connected swissbit state.
    /// </summary>
    /// <returns></returns>
    public ISwissbitStatus GetSwissbitStatus()
    {
        // The preallocated array is replaced by whatever ReadStatusFile returns; a block of any
        // length other than 512 yields null instead of a parsed status.
        byte[] statusBytes = new byte[512];
        lock (_lockObject)
        {
            statusBytes = SwissbitHardwareDevice.ReadStatusFile(_statusFile);
        }

        if (statusBytes.Length != 512)
        {
            return null;
        }

        return new SwissbitStatus(statusBytes);
    }


    /// <summary>
    ///     Get the active tse status.
    /// </summary>
    /// <param name="setStatusConnected"></param>
    /// <param name="tseStatus"></param>
    /// <returns></returns>
    public TseStatus GetTseStatus(Action setStatusConnected, TseStatus tseStatus)
    {
        // On each call the TSE is looked up by serial among the locally attached devices; if none
        // matches, the result is Disconnected whatever status was passed in.
        var tse = SwissbitHardwareDevice.GetLocalSecuritySystems().FirstOrDefault((f) => f.TseSerial == TseSerial);
        if (tse == null)
        {
            return TseStatus.Disconnected;
        }

        // Missing paths are taken from the discovered device, and the callback runs only in that
        // case, when the paths were still empty.
        if (string.IsNullOrEmpty(_statusFile) || string.IsNullOrEmpty(_communicationFile))
        {
            _statusFile = tse.StatusFilePath;
            _communicationFile = tse.CommunicationFilePath;
            setStatusConnected.Invoke();
        }

        // The status file is read again for each check. Decommissioned takes precedence over
        // uninitialized, and any other state returns the caller's status unchanged.
        if (GetSwissbitStatus().TseInitializationState == TseInitializationState.Decommissioned)
        {
            return TseStatus.Decommissioned;
        }

        if (GetSwissbitStatus().TseInitializationState == TseInitializationState.Uninitialized)
        {
            return TseStatus.NotInitialized;
        }

        return tseStatus;
    }

    /// <summary>
    ///     Export all exported data from the tse to the given export stream.
    /// </summary>
    /// <param name="exportStream">The export stream to write the export to.</param>
    /// <returns>Number of exported bytes.</returns>
    public ulong ExportFullTar(Stream exportStream)
    {
        // The export is read from part files tse_tar.001, tse_tar.002 and so on, each 0x40000000
        // bytes long, in the communication file's directory.
        var exportSize = GetSwissbitStatus().TseExportSize;
        const int maxTarFileSize = 0x40000000; // 1024² * 1024

        var testSize = (long)exportSize;
        ulong exported = 0;
        // The part count is the size divided by the part size, rounded up. Example: 0x40000000 +
        // 1000 bytes gives ratio 1 and 2 parts; exactly 0x40000000 gives 1 part after the
        // decrement; 0 bytes gives 0 parts, so the method returns 0.
        var testSizeRatio = testSize / (maxTarFileSize);
        var parts = testSizeRatio +
                    1;
        if (parts > 0 && testSize % maxTarFileSize == 0)
        {
            parts--;
        }

        for (var part = 1; part <= parts; part++)
        {
            var partFileName = "tse_tar." + part.ToString().PadLeft(3, '0');
            var tarFile = Path.Combine(Path.GetDirectoryName(_communicationFile), partFileName);
            // Opened unbuffered and with FileShare.None, so no other handle can open the part file
            // while it is read block by block.
            using var readFileStream = new FileStream(tarFile, FileMode.Open, FileAccess.Read, FileShare.None, 0x1000, FileOptions.WriteThrough | FileFlagNoBuffering);
            // Full parts are read for their whole size and the last part only for the remainder,
            // both in whole 512-byte blocks; a remainder of 1000 allows 1000 / 512 = 1 block.
            for (var i = 0; i < (part < parts || testSize % maxTarFileSize == 0 ? maxTarFileSize : testSize % maxTarFileSize) / 512; i++)
            {
                var chunk = new byte[512];
                // A short read marks the end of the file: the partial block is still copied to the
                // export stream and the part is finished.
                var exportedPart = readFileStream.Read(chunk, 0, 512);
                exported += (ulong)exportedPart;
                exportStream.Write(chunk, 0, exportedPart);
                if (exportedPart < 512)
                {
                    break;
                }

                if (Convert.ToUInt64((long)(part - 1) * (maxTarFileSize) + i) > exportSize)
                {
                    break;
                }
            }
        }

        return exported;
    }

    /// <summary>
    ///     Firmware update of the tse.
    /// </summary>
    /// <param name="clientId"></param>
    /// <param name="updateFile"></param>
    /// <param name="newVersion"></param>
    /// <param name="adminPin">The configured admin PIN; without it the factory default is tried.</param>
    public bool FirmwareUpdate(string clientId, string updateFile, Version newVersion, string adminPin = null)
    {
        if (string.IsNullOrEmpty(updateFile))
        {
            throw new ArgumentNullException(nameof(updateFile));
        }

        if (!File.Exists(updateFile))
        {
            throw new FileNotFoundException($"File '{updateFile}' not found.");
        }

        // Only firmware type "RLS" skips the update when it is already at or above the target
        // version; other firmware types go on to the checks below even at the same version.
        var oldVersion = GetSwissbitStatus().TseSoftwareVersion;
        if (GetSwissbitStatus().FirmwareType == "RLS" && oldVersion >= newVersion)
        {
            _logger.LogInformation(
                $"Firmware update - not necessary - old version: {oldVersion} - new version: {newVersion}");
            return false;
        }

        // Like the version check above, a non-USB form factor returns false without sending
        // anything to the device; false means no update was attempted.
        if (GetSwissbitStatus().TseFormFactor != "USB")
        {
            _logger.LogWarning("Firmware update - only supported on usb form factor.");
            return false;
        }

        // An admin PIN that was never changed from its initial value stops the update with an
        // exception rather than returning false.
        if (!GetSwissbitStatus().InitialAdminPinChanged)
        {
            _logger.LogError("Firmware update - only possible on initalized tse.");
            throw new NotImplementedException("Firmware update - only possible on initalized tse.");
        }

        _logger.LogInformation($"Firmware update - started - old version: {oldVersion} - new version: {newVersion}");

        // If the security self-test has not passed, it is run once, and its status is not checked
        // before the login.
        if (!GetSwissbitStatus().TseSecuritySelfTestPassed)
        {
            _logger.LogInformation("Firmware update - selftest required - running selftest");
            CommandSelfTestRun(clientId);
        }

        _logger.LogDebug("Firmware update - login as admin");
        // Admin is user 1. After a successful login, the transfer failure path, the apply failure
        // path and the normal path each log user 1 out again before leaving.
        var commandResponse = Command(new TseCmdLogin(1, adminPin ?? "12345"));
        if (commandResponse.CommandResponse == TseCommandStatusResponse.ExecutionSuccessful)
        {
            var fileLength = new FileInfo(updateFile).Length;
            _logger.LogDebug($"Firmware update - open file");
            using (var fileStream = new FileStream(updateFile, FileMode.Open, FileAccess.Read, FileShare.None))
            using (var reader = new BinaryReader(fileStream))
            {
                // The image is sent in fixed 256-byte chunks addressed by byte offset. Example: a
                // 1000-byte file is sent at offsets 0, 256, 512 and 768; the last read returns 232
                // bytes and is zero-padded to 256, and apply then receives the true length 1000.
                int chunkSize = 256;
                var transferredBytes = 0L;
                byte[] data;
                for (var chunkStart = 0; chunkStart < fileLength; chunkStart += chunkSize)
                {
                    _logger.LogDebug($"Firmware update - reading/writing chunk {chunkStart} with chunksize {chunkSize}");
                    data = reader.ReadBytes(chunkSize);
                    // Each transfer carries exactly chunkSize bytes, so a short final read is
                    // copied into a zeroed full-size buffer.
                    if (data.Length > 0 && data.Length < chunkSize)
                    {
                        var dataInChunkSize = new byte[chunkSize];
                        data.CopyTo(dataInChunkSize, 0);
                        commandResponse = Command(new TseCmdFirmwareUpdateTransfer((uint)chunkStart, (ushort)chunkSize,
                            dataInChunkSize));
                    }
                    else
                    {
                        commandResponse = Command(new TseCmdFirmwareUpdateTransfer((uint)chunkStart, (ushort)chunkSize,
                            data));
                    }

                    // A failed chunk aborts the whole update: admin is logged out and nothing is
                    // applied.
                    if (commandResponse.CommandResponse != TseCommandStatusResponse.ExecutionSuccessful)
                    {
                        _logger.LogError(
                            $"Error '{commandResponse.CommandResponse}' when transmitting firmware update.");
                        _logger.LogDebug("Firmware update - logout admin");
                        Command(new TseCmdLogout(1));
                        throw new InvalidDataException(
                            $"Error '{commandResponse.CommandResponse}' when transmitting firmware update.");
                    }

                    transferredBytes += data.Length;
                }
            }

            // Apply receives the original file length, not the padded total that was sent in
            // chunks.
            commandResponse = Command(new TseCmdFirmwareUpdateApply((uint)fileLength));
            if (commandResponse.CommandResponse != TseCommandStatusResponse.ExecutionSuccessful)
            {
                _logger.LogCritical(
                    $"Error '{commandResponse.CommandResponse} when applying firmware update.");
                _logger.LogDebug("Firmware update - logout admin");
                Command(new TseCmdLogout(1));
                throw new ApplicationException(
                    $"Error '{commandResponse.CommandResponse} when applying firmware update.");
            }

            _logger.LogDebug("Firmware update - logout admin");
            Command(new TseCmdLogout(1));
            
            if (GetSwissbitStatus().TseSoftwareVersion != newVersion)
            {
                _logger.LogError(
                    $"Firmware update - update was not done, actual tse version: '{GetSwissbitStatus().TseSoftwareVersion}'.");
            }

            _logger.LogInformation($"Firmware update - completed successfully - updated to version {newVersion}.");
            return true;
        }

        throw new InvalidOperationException($"Admin login not possible: '{commandResponse.CommandResponse}'.");
    }

    /// <summary>
    /// Refuses to run unless both files are configured and exist, so a command sent before device
    /// discovery fails at once with InvalidOperationException.
    /// </summary>
    internal TseCommandResponse Command(TseCmdBase command, bool raiseException = false)
    {
        if (command == null)
        {
            throw new ArgumentNullException(nameof(command));
        }

        if (string.IsNullOrEmpty(_statusFile) || !File.Exists(_statusFile))
        {
            throw new InvalidOperationException("Communication status file not configured correctly.");
        }

        if (string.IsNullOrEmpty(_communicationFile) || !File.Exists(_communicationFile))
        {
            throw new InvalidOperationException("Communication communication file not configured correctly.");
        }
            
        _logger.LogDebug($"Running command {command.GetType()} at tse with serial {TseSerial}.");
        // The first exchange writes the command and polls until the device leaves the
        // not-completed state. While the device then reports that a response is available, a fetch
        // command is sent and its response replaces the current one.
        var response = _TseCommunication(command);
        // The timeout clock here starts after the first exchange, and that exchange has its own
        // timeout in _ReadCommandResponse, so the total time can exceed CommandTimeout.
        var startTime = DateTime.Now;
        while (response.ResultCode == TseCommandResultCode.CommandResponseAvailable)
        {
            var fetchCommand = new TseCmdFetchCommandResponse();
            response = _TseCommunication(fetchCommand);
            if (CommandTimeout > 0 && startTime.AddSeconds(CommandTimeout) < DateTime.Now)
            {
                throw new TimeoutException($"Command {command.GetType()} timed out.");
            }
        }

        _logger.LogDebug(
            $"Command {command.GetType()} at tse with serial {TseSerial} completed with result {response.ResultCode}  and response code {response.CommandResponse}.");

        // Without raiseException, a failing status reaches the caller only inside the returned
        // response.
        if (response.CommandResponse != TseCommandStatusResponse.ExecutionSuccessful && raiseException)
        {
            _logger.LogError($"Command Completed, but not successful, error: {response.CommandResponse}.");
            throw new InvalidOperationException($"Command Completed, but not successful, error: {response.CommandResponse}.");
        }
        // The final bytes, which may come from a fetch, are parsed with the original command's
        // response type, so callers receive that command's specific response class.
        return command.GetResponseType(response.ResponseBytes);
    }

    /// <summary>
    /// Exactly one 512-byte block is written per command; other sizes are rejected before any I/O.
    /// </summary>
    private void _WriteCommand(byte[] command)
    {
        if (command == null)
        {
            throw new ArgumentNullException(nameof(command));
        }

        if (command.Length != 512)
        {
            throw new ArgumentException($"Parameter command must be a byte array with a length of 512 bytes.");
        }

        // Up to four attempts are made. Failures on attempts 1 to 3 are logged at debug level, a
        // 100 ms sleep follows each failure except the first, and the fourth failure is logged as
        // an error and rethrown. Example: four failures take three sleeps, 300 ms in total.
        for (var tryWriteCommandCount = 0; tryWriteCommandCount < 4; tryWriteCommandCount++)
        {
            try
            {
                // On Windows the file is opened, written and closed for each block, so no handle
                // stays open between the command and its response.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    using (var writeFileStream = new FileStream(_communicationFile, FileMode.Open, FileAccess.Write,
                               FileShare.None, 0x1000, FileOptions.WriteThrough | FileFlagNoBuffering))
                    {
                        writeFileStream.Write(command, 0, 512);
                        writeFileStream.Flush();
                    }
                    // The log line is appended only after the block was written and flushed to the
                    // communication file.
                    if(!string.IsNullOrEmpty(_commandLogFile) && Directory.Exists(Path.GetDirectoryName(_commandLogFile)))
                    {
                        var rawData = new List<byte>();
                        rawData.AddRange(Encoding.UTF8.GetBytes($"> "));
                        rawData.AddRange(Encoding.UTF8.GetBytes(BitConverter.ToString(command)));
                        rawData.AddRange(Encoding.UTF8.GetBytes($"\r\n"));

                        using (var writeOutputFileStream = new FileStream(_commandLogFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite, 0x1000))
                        {
                            writeOutputFileStream.Seek(0, SeekOrigin.End);
                            writeOutputFileStream.Write(rawData.ToArray(), 0, rawData.Count);
                            writeOutputFileStream.Flush();
                        }
                    }
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    TseFileAccess.WriteAllBytes(_communicationFile, command);
                }
                else
                {
                    // This exception is raised inside the try, so it also goes through the retry
                    // loop and its sleeps before reaching the caller.
                    throw new NotSupportedException($"Os not supported.");
                }
            }
            catch (Exception e)
            {
                if (tryWriteCommandCount < 3)
                {
                    _logger.LogDebug(e, $"Writing command failed with exception. Number of attempts: {tryWriteCommandCount + 1}");
                }
                if (tryWriteCommandCount >= 1)
                {
                    Thread.Sleep(100);
                }
                if (tryWriteCommandCount >= 3)
                {
                    _logger.LogError(e, $"Writing command failed with exception.");
                    throw;
                }

                continue;
            }

            break;
        }
    }

    /// <summary>
    /// Polls the communication file until the parsed result code is anything other than not
    /// completed; there is no delay between reads.
    /// </summary>
    private TseCommandResponse _ReadCommandResponse(TseCmdBase command)
    {
        TseCommandResponse result;
        DateTime startTime = DateTime.Now;
        int tryReadCount = 0;
        do
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // Each poll reopens the file unbuffered, so every read goes to the device instead
                // of a cached copy.
                using (FileStream readFileStream = new FileStream(_communicationFile, FileMode.Open, FileAccess.Read,
                           FileShare.None, 0x1000, FileOptions.WriteThrough | FileFlagNoBuffering))
                {
                    try
                    {
                        byte[] responseBytes = new byte[512];
                        readFileStream.Read(responseBytes, 0, 512);
                        result = command.GetResponseType(responseBytes);

                        // Only the first read of a command is logged, so repeated not-completed
                        // polls add no further lines to the log file.
                        if (!string.IsNullOrEmpty(_commandLogFile) && Directory.Exists(Path.GetDirectoryName(_commandLogFile)) && tryReadCount == 0)
                        {
                            var rawData = new List<byte>();
                            rawData.AddRange(Encoding.UTF8.GetBytes($"< "));
                            rawData.AddRange(Encoding.UTF8.GetBytes(BitConverter.ToString(responseBytes)));
                            rawData.AddRange(Encoding.UTF8.GetBytes($"\r\n"));
                        
                            using (var writeOutputFileStream = new FileStream(_commandLogFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite, 0x1000))
                            {
                                writeOutputFileStream.Seek(0, SeekOrigin.End);
                                writeOutputFileStream.Write(rawData.ToArray(), 0, rawData.Count);
                                writeOutputFileStream.Flush();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Error reading command response.");
                        throw;
                    }
                }
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                // On Linux, TseFileAccess supplies the bytes and no command log is written.
                result = command.GetResponseType(TseFileAccess.ReadBytesFromFile(_communicationFile));
            }
            else
            {
                throw new NotSupportedException($"Os not supported.");
            }

            // Checked after every read, including the one that completed, so a response that
            // arrives just after the limit still throws.
            if (CommandTimeout > 0 && startTime.AddSeconds(CommandTimeout) < DateTime.Now)
            {
                throw new TimeoutException($"Command {command.GetType()} timed out.");
            }

            tryReadCount++;
        } while (result.ResultCode == TseCommandResultCode.CommandNotCompleted);

        return result;
    }

    /// <summary>
    /// One exchange is a write of the command block followed by polling reads of the same
    /// communication file.
    /// </summary>
    private TseCommandResponse _TseCommunication(TseCmdBase command)
    {
        _WriteCommand(command.CommandBytes);
        return _ReadCommandResponse(command);
    }

    /// <summary>
    /// highspeed defaults to true, and all three transaction methods here use the default.
    /// </summary>
    private TseCmdDataImportInitialize.Response _CommandDataImportInitialize(TransactionType transactionType,
        string clientId, ulong transactionNumber, ulong processDataLength, ulong processTypeLength, string processType, bool highspeed = true)
    {
        var cmdResponse = Command(new TseCmdDataImportInitialize(transactionType, clientId, transactionNumber,
            processDataLength, processTypeLength, processType, highspeed));
        return (TseCmdDataImportInitialize.Response)cmdResponse;
    }

    private TseCmdDataImportFinalize.Response _CommandDataImportFinalize()
    {
        var cmdResponse = Command(new TseCmdDataImportFinalize());
        return (TseCmdDataImportFinalize.Response)cmdResponse;
    }

    private TseCommandStatusResponse _CommandDataImportRollback()
    {
        var cmdResponse = Command(new TseCmdDataImportRollback());
        return cmdResponse.CommandResponse;
    }

    private void _WriteTarData(TseCmdDataImportInitialize.Response commandResponse, TseRequest request)
    {
        // The reserved sector offset is mapped to a tar part and a byte offset: 2097152 sectors of
        // 512 bytes make one 0x40000000-byte part, which matches ExportFullTar. Example: sector
        // 2097153 gives tarNumber 2 and byte offset (2097153 % 2097152) * 512 = 512 in
        // tse_tar.002.
        var tarNumber = (commandResponse.TransactionPayloadSectorOffset / 2097152) + 1;
        var offset = (commandResponse.TransactionPayloadSectorOffset) % 2097152 * 512;
        var partFileName = "tse_tar." + tarNumber.ToString().PadLeft(3, '0');
        var tarFile = Path.Combine(Path.GetDirectoryName(_communicationFile), partFileName);
        // The request text is zero-padded into a single 512-byte sector, so its encoded bytes must
        // not exceed 512.
        var data = Encoding.ASCII.GetBytes(request.ToString());
        var chunk = new byte[512];
        for (var i = 0; i < data.Length; i++)
        {
            chunk[i] = data[i];
        }
            
        try
        {
            // Opened unbuffered with a 512-byte buffer, and the write is one whole sector at a
            // sector-aligned offset, as unbuffered I/O requires.
            using (var writeFileStream = new FileStream(tarFile, FileMode.Open, FileAccess.Write, FileShare.None, 512,
                       FileOptions.WriteThrough | FileFlagNoBuffering))
            {
                writeFileStream.Seek((long)offset, SeekOrigin.Begin);
                writeFileStream.Write(chunk, 0, 512);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"Writing command failed with exception.");
            throw;
        }
    }

    /// <summary>
    /// Shared flow for start, cancel and finish: initialize reserves a slot, importAction writes
    /// the process data, finalize signs, and func turns the finalize response into a TseResponse.
    /// The action argument only labels log messages.
    /// </summary>
    private TseResponse _TseDataImport(string clientId,
        Func<TseCmdDataImportInitialize.Response> initializeFunction,
        Func<TseCmdDataImportFinalize.Response> finalizeFunction,
        Func<TseCmdDataImportFinalize.Response, DateTimeOffset, DateTimeOffset, TseResponse> func,
        Action<TseCmdDataImportInitialize.Response> importAction,
        string action)
    {
        if (initializeFunction == null)
        {
            throw new ArgumentNullException(nameof(initializeFunction));
        }

        if (finalizeFunction == null)
        {
            throw new ArgumentNullException(nameof(finalizeFunction));
        }

        // Host time taken before initialize; the end time comes from the log time in the finalize
        // response.
        var timeStart = DateTimeOffset.UtcNow;
        // True only between a successful initialize and a successful finalize, so the catch rolls
        // back only an import that was opened but not closed.
        bool dataImported = false;
        try
        {
            _logger.LogDebug($"Send initialize command.");
            var cmdResponse = initializeFunction();
            // When the device demands a self-test, one is run and initialize is retried exactly
            // once; a second failure falls to the branches below.
            if (cmdResponse.CommandResponse == TseCommandStatusResponse.WrongStateSelfTestMustBeRunFirst)
            {
                CommandSelfTestRun(clientId);
                cmdResponse = initializeFunction();
            }

            if (cmdResponse.CommandResponse == TseCommandStatusResponse.ExecutionSuccessful)
            {
                _logger.LogDebug(
                    $"Initialize command successful, payload offset sector {cmdResponse.TransactionPayloadSectorOffset} (action: {action}).");
                dataImported = true;

                if (importAction != null)
                {
                    _logger.LogDebug($"Write data to the tse store (action: {action}).");
                    importAction(cmdResponse);
                }

                _logger.LogDebug($"Finalize data import to the tse (action: {action}).");
                var finalizedData = finalizeFunction.Invoke();
                if (finalizedData.CommandResponse == TseCommandStatusResponse.ExecutionSuccessful)
                {
                    dataImported = false;
                    _logger.LogInformation(
                        $"Transaction successfully finalized (action: {action}), transaction number {finalizedData.TransactionNumber}, Signature '{finalizedData.SignatureString}'.");
                    return func(finalizedData, timeStart, finalizedData.LogTimeDateTimeOffset);
                }

                _logger.LogError(
                    $"Error finalizing data import, command response: {finalizedData.CommandResponse} (action: {action}).");
                // After a failed finalize, the import is rolled back and control leaves the try
                // normally, ending in the InvalidOperationException at the bottom.
                _CommandDataImportRollback();
            }
            else if (cmdResponse.CommandResponse == TseCommandStatusResponse.GivenTransactionNotStarted)
            {
                // This exception is also caught below, where dataImported is false, so it is
                // logged and rethrown without a second rollback.
                _CommandDataImportRollback();
                _logger.LogCritical(
                    $"Error initialize data import, command response: {cmdResponse.CommandResponse} (action: {action}).");
                throw new KeyNotFoundException("Given transaction not started.");
            }
            else
            {
                _CommandDataImportRollback();
                _logger.LogCritical(
                    $"Error initialize data import, command response: {cmdResponse.CommandResponse} (action: {action}).");
            }
        }
        catch (Exception e)
        {
            if (dataImported)
            {
                _CommandDataImportRollback();
            }

            _logger.LogError(e, $"Error at data import to tse (action: {action}).");
            throw;
        }

        // Reached after a rolled-back finalize failure, or after an initialize failure other than
        // the not-started case.
        throw new InvalidOperationException($"Error at data import to tse (action: {action}).");
    }
}
