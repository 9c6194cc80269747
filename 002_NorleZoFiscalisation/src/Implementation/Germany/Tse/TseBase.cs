using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse;

/// <summary>
/// Base of every TSE driver (Fiskaly, Swissbit cloud, Swissbit hardware, test TSE). A driver
/// implements the transaction calls; this class adds what all drivers share: the process type of a
/// started transaction, the QR code data of a finished one and the deregistration of a client.
/// </summary>
public abstract class TseBase : TseDriverBase
{
    /// <summary>
    /// How a request to a cloud connector authenticates.
    /// </summary>
    protected enum AuthenticationMethod
    {
        Basic,
        Oauth
    }

    protected TseBase(Guid clientId, ILogger logger, string uniqueCashRegisterId) : base(logger)
    {
        ClientId = clientId;
        UniqueCashRegisterId = uniqueCashRegisterId;
    }

    /// <summary>
    /// The fiscal client the driver signs for.
    /// </summary>
    public Guid ClientId { get; }

    /// <summary>
    /// The cash register serial number registered as client on the TSE.
    /// </summary>
    public string UniqueCashRegisterId { get; }

    public string TseSerial { get; protected set; }

    private TseResponse _lastResponse;

    public virtual TseStatus Status { get; protected set; } = TseStatus.Disconnected;

    /// <summary>
    /// Id of this cash register's client on the TSE.
    /// </summary>
    public virtual string TseClientId => UniqueCashRegisterId;

    public abstract bool IsInitialized { get; }

    public abstract bool ExportTarAtClosing { get; }

    public abstract DateTime? TseCertificateDate { get; }

    public abstract string BsiCertificationId { get; }

    public abstract DateTimeOffset? InitializationDate { get; }

    public abstract DateTimeOffset? CertificateExpirationDate { get; }

    public abstract TseType? Type { get; }

    public abstract string TseImplementationType { get; }

    public abstract string TseImplementationVersion { get; }

    public abstract Guid? TseId { get; }

    public abstract byte[] TseData { get; }

    /// <summary>
    /// Certificate of the TSE, base64 (DER).
    /// </summary>
    public abstract string TseCertificate { get; }

    public abstract void ConnectTest();

    public abstract void Initialize(Guid clientId, string uniqueCashRegisterId, TseConfiguration configuration, Action<TseConfiguration> storeTseConfiguration, bool replace);

    public abstract List<string> ListRegisteredClients();

    public abstract List<long> ListStartedTransactions(Guid clientId);

    /// <summary>
    /// Writes the tar export of the TSE to the stream; the returned id is committed with <see cref="CommitTarExport"/>.
    /// </summary>
    public abstract Guid ExportFullTar(Stream outputStream, string adminPin = null);

    public abstract void CommitTarExport(Guid exportId, bool deleteData = false);

    public abstract bool DecomissionClientImplementation(string tseClientId);

    public abstract void CloseTse();

    protected abstract TseResponse StartTransactionImplementation(Guid clientId, string processType);

    protected abstract TseResponse FinishTransactionImplementation(Guid clientId, TseRequest request);

    protected abstract TseResponse CancelTransactionImplementation(Guid clientId, int number, int lastRevision, string processType);

    /// <summary>
    /// Process type of a document: orders Bestellung-V1, everything else Kassenbeleg-V1.
    /// </summary>
    public static string GetProcessType(DocumentType documentType)
    {
        return documentType == DocumentType.LongTermOrder ? TseRequest.PROCESSTYPE_ORDER : TseRequest.PROCESSTYPE_RECEIPT;
    }

    /// <summary>
    /// Starts a transaction with the process type of the document type.
    /// </summary>
    public TseResponse StartTransaction(Guid clientId, DocumentType documentType)
    {
        try
        {
            return _lastResponse = StartTransactionImplementation(clientId, GetProcessType(documentType));
        }
        catch (Exception ex) when (Status == TseStatus.Disconnected)
        {
            return _GetOfflineResponse(ex, GetProcessType(documentType));
        }
    }

    /// <summary>
    /// Finishes the transaction of the request and builds the QR code data of the receipt from the
    /// signature (DSFinV-K, appendix I).
    /// </summary>
    /// <param name="transactionStartTime">Log time of the start of the transaction (unix seconds).</param>
    public TseFinishResponse FinishTransaction(Guid clientId, TseRequest request, long transactionStartTime)
    {
        try
        {
            var response = _lastResponse = FinishTransactionImplementation(clientId, request);
            return new TseFinishResponse(response, GetQrCodeDataString(response, transactionStartTime));
        }
        catch (Exception ex) when (Status == TseStatus.Disconnected)
        {
            return new TseFinishResponse(_GetOfflineResponse(ex, request.ProcessType), string.Empty);
        }
    }

    /// <summary>
    /// Answer when the TSE can't be reached: document number -99, which makes the module store the
    /// document and sign it later. Time format, algorithm and public key are those of the TSE's last answer.
    /// </summary>
    private TseResponse _GetOfflineResponse(Exception ex, string processType)
    {
        _logger.LogWarning(ex, "TSE not reachable, the document is signed later.");
        var now = DateTimeOffset.Now.ToUnixTimeSeconds();
        return new TseResponse(-99, -99, string.Empty, processType, string.Empty, 0, now, now, ex.Message, TseSerial,
            _lastResponse?.TseTimeFormat, _lastResponse?.TseHashAlgorithm, _lastResponse?.TsePublicKey, string.Empty);
    }

    public TseResponse CancelTransaction(Guid clientId, int number, int lastRevision, string processType)
    {
        return CancelTransactionImplementation(clientId, number, lastRevision, processType);
    }

    /// <summary>
    /// Deregisters this cash register from the TSE. Returns the open transactions of the client
    /// counted before deregistering.
    /// </summary>
    public (bool Success, int OpenTransactions, string Message) DecomissionClient(Guid clientId)
    {
        try
        {
            var openTransactions = ListStartedTransactions(clientId)?.Count ?? 0;
            var success = DecomissionClientImplementation(TseClientId);
            return (success, openTransactions, success ? string.Empty : $"Client '{TseClientId}' could not be deregistered.");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error decommissioning client.");
            return (false, 0, ex.Message);
        }
    }

    /// <summary>
    /// Whether a self test is due within the given seconds. Cloud TSEs test themselves: never.
    /// </summary>
    public virtual bool SelfTestRequired(int seconds)
    {
        return false;
    }

    /// <summary>
    /// Runs the self test of the TSE; cloud TSEs test themselves.
    /// </summary>
    /// <param name="forceSelfTest">Run it even when the TSE does not require it yet.</param>
    public virtual void RunSelfTest(string cashRegisterId, bool forceSelfTest)
    {
    }

    /// <summary>
    /// Sets the time of the TSE to now; cloud TSEs keep their own time.
    /// </summary>
    public virtual void UpdateTime()
    {
    }

    /// <summary>
    /// Runs the self test without waiting for it; cloud TSEs test themselves.
    /// </summary>
    public virtual void RunBackgroundSelfTest()
    {
    }

    /// <summary>
    /// QR code data: V0;cash register;process type;process data;transaction number;signature
    /// counter;start time;log time;signature algorithm;log time format;signature;public key.
    /// </summary>
    protected virtual string GetQrCodeDataString(TseResponse response, long transactionStartTime)
    {
        return string.Join(";", "V0", UniqueCashRegisterId, response.ProcessType, response.ProcessData,
            response.TransactionNumber.ToString(CultureInfo.InvariantCulture), response.TseSignatureCounter.ToString(CultureInfo.InvariantCulture),
            _FormatQrTime(transactionStartTime), _FormatQrTime(response.TransactionEndTime), response.TseHashAlgorithm,
            response.TseTimeFormat, response.Signature, response.TsePublicKey);
    }

    /// <summary>
    /// Base64 of the first certificate in a PEM text (the text itself if it has no PEM armour).
    /// </summary>
    protected static string GetCertificateFromPem(string pem)
    {
        if (string.IsNullOrEmpty(pem))
        {
            return pem;
        }

        var match = Regex.Match(pem, "-----BEGIN CERTIFICATE-----(.*?)-----END CERTIFICATE-----", RegexOptions.Singleline);
        var body = match.Success ? match.Groups[1].Value : pem;
        return string.Concat(body.Where(c => !char.IsWhiteSpace(c)));
    }

    private static string _FormatQrTime(long unixSeconds)
    {
        return DateTimeOffset.FromUnixTimeSeconds(unixSeconds).UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
    }
}
