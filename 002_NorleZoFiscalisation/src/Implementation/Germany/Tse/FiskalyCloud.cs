/*
 * Drives a cloud-hosted signing unit through the service's REST interface, covering unit set-up,
 * client registration, transaction signing, TAR export, client deregistration and closing. The
 * constructor validates credentials and calls _ConnectFiskaly, which creates the connector, loads
 * and caches the unit record, and sets Status from the outcome. Most later operations reuse that
 * connector and cached record. Setting up a unit follows a fixed state order (CREATED,
 * UNINITIALIZED, INITIALIZED), with admin login and logout around each privileged change. The
 * unit's metadata maps each local client id to the service-side client guid, and that guid is
 * preferred over the local id in transaction URLs and payloads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Security.Authentication;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using RestSharp;
using NorleZo.Common;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly.Model;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Model;
using ParameterType = RestSharp.ParameterType;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse;

/// <summary>
///     Cloud implementation of tse drivers.
/// </summary>
public sealed class FiskalyCloud : TseBase
{
	/// <summary>
	///     Bsi certification Id of tse.
	/// </summary>
    public const string BSI_CERTIFICATION_ID = "0403-2021";

    /// <summary>
    ///     Constructor.
    /// </summary>
    /// <param name="fiskalyApiKey">Fiskaly api key.</param>
    /// <param name="fiskalyApiSecret">Fiskaly api secret.</param>
    /// <param name="tssId">Fiskaly tss id.</param>
    /// <param name="clientId">Client id.</param>
    /// <param name="logger">ILogger.</param>
    /// <param name="uniqueCashRegisterId">Unique cash register id.</param>
    /// <param name="fiskalyAdminPin">Fiskaly admin pin (6-digit).</param>
    /// <param name="proxyConfiguration">Proxy configuration (leave null if no proxy is used).</param>
    /// <param name="connectionTimeout">Connection timeout in miliseconds (leave null or empty for default value).</param>
    /// <exception cref="ArgumentNullException">Argument exceptions.</exception>
    public FiskalyCloud(string fiskalyApiKey, string fiskalyApiSecret, string tssId, Guid clientId,
        ILogger logger, string uniqueCashRegisterId, string fiskalyAdminPin,
        ProxyConfiguration? proxyConfiguration = null, string? connectionTimeout = "")
        : base(clientId, logger, uniqueCashRegisterId)
    {
        // Key, secret and unit id are all required, and an empty string is treated the same as
        // null. The messages point to a deleted or reset unit as the usual cause.
        if (string.IsNullOrEmpty(fiskalyApiKey))
        {
            throw new ArgumentNullException(nameof(fiskalyApiKey),
                "Fiskaly API key is missing. This can happen if the fiskaly TSE was deleted or reset. Please re-initialize the TSE for this client.");
        }
        if (string.IsNullOrEmpty(fiskalyApiSecret))
        {
            throw new ArgumentNullException(nameof(fiskalyApiSecret),
                "Fiskaly API secret is missing. This can happen if the fiskaly TSE was deleted or reset. Please re-initialize the TSE for this client.");
        }
        if (string.IsNullOrEmpty(tssId))
        {
            throw new ArgumentNullException(nameof(tssId),
                "Fiskaly TSE id (tssId) is missing. This can happen if the fiskaly TSE was deleted or reset. Please re-initialize the TSE for this client.");
        }

        // An empty guid is rejected because ClientId.ToString() is the metadata key used to find
        // this register's service-side client.
        if (clientId == Guid.Empty)
        {
            throw new ArgumentNullException(nameof(clientId));
        }

        // The unit id serves as the serial until Initialize or a successful connect replaces it
        // with the certificate serial.
        _tssId = tssId;
        TseSerial = tssId;

        _fiskalyApiKey = fiskalyApiKey;
        _fiskalyApiSecret = fiskalyApiSecret;
        _proxyConfiguration = proxyConfiguration;
        // Only a plain digit string is parsed. A digit string beyond Int32 range makes
        // Convert.ToInt32 throw an OverflowException.
        if (!string.IsNullOrEmpty(connectionTimeout) && Regex.IsMatch(connectionTimeout, @"^\d+$"))
        {
            _connectionTimeout = Convert.ToInt32(connectionTimeout);
        }

        // Values outside 100 to 10000 ms, including the default 0 left by an empty or non-numeric
        // input, fall back to 5000. For example, "abc" gives 0 and then 5000, "20000" gives 5000,
        // and "3000" is kept.
        if (_connectionTimeout < 100 || _connectionTimeout > 10000)
        {
            _connectionTimeout = 5000;
        }

        // Authentication errors are swallowed here, leaving Status as Critical, while a deleted,
        // disabled or evicted unit throws TssDeletedException out of the constructor.
        _ConnectFiskaly(false, true);

        _fiskalyAdminPin = fiskalyAdminPin;
    }

    /// <summary>
    ///     Tss is initialized.
    /// </summary>
    public override bool IsInitialized
    {
        // True only when a unit record has been loaded, has metadata, is in state INITIALIZED, and
        // its metadata holds an entry keyed by this ClientId.
        get
        {
            if (_tss == null)
            {
                return false;
            }

            if (_tss.Metadata == null)
            {
                return false;
            }

            if (_tss.State == "INITIALIZED")
            {
                return _tss.Metadata.ContainsKey(ClientId.ToString());
            }

            return false;
        }
    }

    /// <summary>
    ///     Property to define if the tar file export should be made at the closing
    ///     operation.
    /// </summary>
    public override bool ExportTarAtClosing => false;

    /// <summary>
    ///     Tss certificate date. If the driver does not support this operation, null value will be returned.
    /// </summary>
    public override DateTime? TseCertificateDate
    {
        // Returns DateTime.MaxValue rather than null, so callers comparing against a date never
        // see this unit's certificate as expired.
        get { return DateTime.MaxValue; }
    }

    /// <summary>
    ///     Bsi certification id of the tse.
    /// </summary>
    public override string BsiCertificationId
    {
        get { return BSI_CERTIFICATION_ID; }
    }

    public override DateTimeOffset? InitializationDate
    {
        // TimeInit is read as Unix seconds; for example, 3600 gives one hour after the epoch. This
        // relies on _tss having been loaded.
        get { return DateTimeOffset.FromUnixTimeSeconds(_tss.TimeInit); }
    }

    public override DateTimeOffset? CertificateExpirationDate
    {
        get { return DateTimeOffset.MaxValue; }
    }

    public override TseType? Type
    {
        get { return TseType.Cloud; }
    }

    /// <summary>
    ///     Tse implementation type (i.e. am4068).
    /// </summary>
    public override string TseImplementationType
    {
        get { return "FiskalyCloud"; }
    }

    /// <summary>
    ///     Tse implementation version.
    /// </summary>
    public override string TseImplementationVersion
    {
        get { return "1"; }
    }

    public override Guid? TseId
    {
        get
        {
            // The unit's id string from the service is parsed as a guid; null is returned while no
            // unit record is cached.
            if (!string.IsNullOrEmpty(_tss?.id))
            {
                return Guid.Parse(_tss.id);
            }

            return null;
        }
    }

    /// <summary>
    ///     Tse data.
    /// </summary>
    public override byte[] TseData
    {
        get { return null; }
    }

    /// <summary>
    /// Returns the service-side client guid found in metadata or created during Initialize, or null
    /// before either has happened.
    /// </summary>
    public override string TseClientId
    {
        get
        {
            if (_fiskalyClientGuid == null)
            {
                return null;
            }

            return _fiskalyClientGuid.ToString();
        }
    }

    /// <summary>
    ///     Connect test.
    /// </summary>
    public override void ConnectTest()
    {
        // Passing true makes authentication failures propagate to the caller instead of only
        // setting Status to Critical.
        _ConnectFiskaly(true);
    }

    /// <summary>
    ///     Initialize tse (submit admin pin).
    /// </summary>
    /// <param name="configuration">TSE configuration.</param>
    /// <param name="storeTseConfiguration">Store tse configuration.</param>
    /// <param name="replace">Replace existing client (only done for fiskaly API).</param>
    /// <exception cref="ArgumentNullException">Argument exceptions.</exception>
    /// <exception cref="InvalidOperationException">Tse admin pin and puk not set.</exception>
    public override void Initialize(Guid clientId, [Required] string uniqueCashRegisterId,
        TseConfiguration configuration, Action<TseConfiguration> storeTseConfiguration, bool replace)
    {
        if (string.IsNullOrEmpty(uniqueCashRegisterId))
        {
            throw new ArgumentNullException(nameof(uniqueCashRegisterId));
        }

        // Both secrets are read per client from the configuration and must pass the length checks
        // below before any call to the service.
        var tseAdminPuk = configuration.GetTseParameter(clientId, "tseAdminPuk");
        var tseAdminPin = configuration.GetTseParameter(clientId, "tseAdminPin");

        if (string.IsNullOrEmpty(tseAdminPin))
        {
            throw new InvalidOperationException("Tse admin pin not set.");
        }

        // The PIN needs at least 6 characters and the PUK at least 10; shorter values stop
        // initialization with an InvalidOperationException.
        if (tseAdminPin.Length < 6)
        {
            throw new InvalidOperationException("Tse admin pin must have at least 6 characters.");
        }

        if (string.IsNullOrEmpty(tseAdminPuk))
        {
            throw new InvalidOperationException("Tse admin puk not set.");
        }

        if (tseAdminPuk.Length < 10)
        {
            throw new InvalidOperationException("Tse admin puk must have at least 10 characters.");
        }

        // Uses the connector created in the constructor; configuration.TseId names the unit that
        // _InitializeTse walks through its states.
        _tss = _InitializeTse(clientId, uniqueCashRegisterId, configuration.TseId, tseAdminPin, tseAdminPuk,
            _fiskalyConnector, _logger, out var guid);
        // The configuration is handed to the store callback before the client guid is applied,
        // once _InitializeTse has returned without throwing.
        storeTseConfiguration.Invoke(configuration);
        // Guid.Empty means no client entry could be resolved, so any guid already known from
        // connecting is kept.
        if (guid != Guid.Empty)
        {
            _fiskalyClientGuid = guid;
        }

        // After initialization the certificate serial replaces the unit id that was used as serial
        // in the constructor.
        TseSerial = _tss.CertificateSerial;
    }

    /// <summary>
    ///     Get list of registered clients.
    /// </summary>
    /// <returns>List of registered clients.</returns>
    /// <exception cref="InvalidOperationException">Should be called while tse status is connected or connectedWarning.</exception>
    public override List<string> ListRegisteredClients()
    {
        // Status guard shared with the other listing and admin calls, so no request is made while
        // disconnected or critical.
        if (Status != TseStatus.Connected && Status != TseStatus.ConnectedWarning)
        {
            throw new InvalidOperationException("Tse not in status connected or connectedWarning.");
        }

        // Returns the id of every client the service lists for this unit, as strings.
        var clients = _fiskalyConnector.Get<ClientListResponse>($"tss/{_tssId}/client");

        return clients.Data.Select(s => s.Id.ToString()).ToList();
    }

    /// <summary>
    ///     Return list of transaction numbers which are to be found in an active state.
    /// </summary>
    /// <exception cref="InvalidOperationException">Should be called while tse status is connected or connectedWarning.</exception>
    public override List<long> ListStartedTransactions(Guid clientId)
    {
        // The service-side client guid wins over the passed local id whenever it is known.
        var cRegId = _fiskalyClientGuid ?? clientId;
        if (Status != TseStatus.Connected && Status != TseStatus.ConnectedWarning)
        {
            throw new InvalidOperationException("Tse not in status connected or connectedWarning.");
        }

        // The query restricts the list to transactions in state ACTIVE, that is, started but
        // neither finished nor cancelled.
        var transactions =
            _fiskalyConnector.Get<TransactionListResponse>($"tss/{_tssId}/client/{cRegId}/tx?states[0]=ACTIVE");

        // Transaction numbers come back from the service and are converted to long for the caller.
        return transactions.Data.Select(s => Convert.ToInt64(s.Number)).ToList();
    }

    public TransactionResponse GetTransactionResponse(Guid clientId, long transactionNumber)
    {
        var cRegId = _fiskalyClientGuid ?? clientId;
        if (Status != TseStatus.Connected && Status != TseStatus.ConnectedWarning)
        {
            throw new InvalidOperationException("Tse not in status connected or connectedWarning.");
        }

        // Reads the transaction by number under this unit, without a client segment in the URL.
        return _fiskalyConnector.Get<TransactionResponse>($"tss/{_tssId}/tx/{transactionNumber}");
    }


    #region Audit


    /// <summary>
    ///     Certificate (Hex-encoded string).
    /// </summary>
    public override string TseCertificate
    {
        get
        {
            if (_tss == null)
            {
                return null;
            }

            // The unit's PEM certificate is converted by the base class helper; null is returned
            // until a unit record is loaded.
            return GetCertificateFromPem(_tss.Certificate);
        }
    }

    /// <summary>
    ///     Export full tar file.
    /// </summary>
    /// <param name="outputStream">Output stream, for example a FileStream object pointing to tar file.</param>
    /// <param name="adminPin">Admin pin to be submitted, implementation of interfaces can request admin pin prior to export. If the tse</param>
    ///     does not require admin logon, pin will be ignored.
    /// <returns>Export identifier.</returns>
    public override Guid ExportFullTar(Stream outputStream, string adminPin = null)
    {
        // The cloud export needs no admin login, so a supplied PIN only produces a warning.
        if (adminPin != null)
        {
            _logger.LogWarning("Admin pin submitted, will be ignored.");
        }

        // Both dates are null, so the three-parameter overload runs the unbounded export branch.
        return ExportFullTar(outputStream, null, null);
    }

    /// <summary>
    ///     Method to perform tar export.
    /// </summary>
    /// <param name="outputStream">Output stream, for example a FileStream object pointing to tar file.</param>
    /// <param name="fromDate">The inclusive beginning of the time period of the TAR file</param>
    /// <param name="tillDate">The inclusive end of the time period of the TAR file</param>
    /// <returns>Export identifier to be commited after hashing operation.</returns>
    public Guid ExportFullTar(Stream outputStream, DateTimeOffset? fromDate = null, DateTimeOffset? tillDate = null)
    {
        // A fresh guid names the export on the service, is used to poll its state and download its
        // file, and is returned to the caller.
        var exportId = Guid.NewGuid();
        _logger.LogInformation($"Start export at fiskaly with id '{exportId}'");
        TseExportResponse exportResponse = null;

        // A date range is sent only when both ends are given; if either is missing the whole unit
        // is exported.
        if (fromDate == null || tillDate == null)
        {
            exportResponse = _fiskalyConnector.Put<TseExportResponse>($"tss/{_tssId}/export/{exportId}");
        }
        else
        {
            // Both dates go out as Unix seconds in the query string; for example, an offset one
            // hour after the epoch becomes 3600.
            exportResponse = _fiskalyConnector.Put<TseExportResponse>($"tss/{_tssId}/export/{exportId}",
                null,
                new Parameter("start_date", fromDate.Value.ToUnixTimeSeconds(), ParameterType.QueryString, true),
                new Parameter("end_date", tillDate.Value.ToUnixTimeSeconds(), ParameterType.QueryString, true));
        }

        var timer = new Stopwatch();
        timer.Start();
        // The PUT response may already report COMPLETED, in which case polling is skipped and the
        // download starts at once.
        while (exportResponse.State != "COMPLETED")
        {
            // Each round re-reads the export state, then waits 500 ms before checking the time
            // limit and the failure states.
            exportResponse = _fiskalyConnector.Get<TseExportResponse>($"tss/{_tssId}/export/{exportId}");
            Thread.Sleep(500);
            // The limit of 600000 ms equals ten minutes of polling, counted from the first poll.
            if (timer.ElapsedMilliseconds > 600000)
            {
                throw new TimeoutException($"Timeout for export with id '{exportId}' exporting tar data reached.");
            }

            if (exportResponse.State == "ERROR")
            {
                throw new InvalidOperationException(
                    $"Error {exportResponse.Exception} exporting tar data at export id {exportId}.");
            }

            if (exportResponse.State == "CANCELED")
            {
                throw new OperationCanceledException($"Export operation with id '{exportId}' was canceled");
            }
        }

        // The finished TAR file is streamed into the caller's stream, which the caller keeps
        // ownership of.
        _fiskalyConnector.GetDownloadStream($"tss/{_tssId}/export/{exportId}/file", outputStream);
        _logger.LogInformation($"Export with id '{exportId}' successfully finished.");

        return exportId;
    }

    /// <summary>
    ///     Finishes the export and optionally deletes the files on the TSE.
    /// </summary>
    public override void CommitTarExport(Guid exportId, bool deleteData = false)
    {
        // Nothing to do at cloud implementation.
    }


    /// <summary>
    ///     Decommission (deregister) a client on the TSE.
    /// </summary>
    /// <returns>Success.</returns>
    public override bool DecomissionClientImplementation(string tseClientId)
    {
        _logger.LogInformation("Deregistering (Decomissioning) client " + tseClientId + "...");
        if (Status != TseStatus.Connected && Status != TseStatus.ConnectedWarning)
        {
            throw new InvalidOperationException("Tse not in status connected or connectedWarning.");
        }

        try
        {
            // Deregistering is an admin operation, so an admin session is opened first with the
            // PIN given to the constructor.
            _fiskalyConnector.Post($"tss/{_tssId}/admin/auth",
                new { admin_pin = _fiskalyAdminPin });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Admin login failed for client {tseClientId}. Exception: " + ex.Message);
            return false;
        }

        // Only the state field is sent, so the PATCH changes nothing else on the client.
        var clientData = new ClientUpdateRequest
        {
            State = FiskalyClientState.DEREGISTERED
        };

        try
        {
            var response =
                _fiskalyConnector.Patch<ClientUpdateResponse>(
                    $"tss/{_tssId}/client/{tseClientId}", clientData);
            // Success is judged from the state the service reports back, not from the call
            // completing without error.
            if (response.State == FiskalyClientState.DEREGISTERED)
            {
                _logger.LogInformation($"Client {tseClientId} was deregistered");
                return true;
            }

            _logger.LogInformation($"Client could not be deregistered! Status of {tseClientId} is {response.State}");
            return false;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Decommissioning failed for client {tseClientId}. Exception: " + ex.Message);
            return false;
        }
    }

    /// <summary>
    ///     Close Tss.
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public override void CloseTse()
    {
        _logger.LogInformation("Closing Tss " + _tssId + "...");

        // Any client returned by the listing blocks closing; the listing also throws if Status is
        // not connected.
        var count = ListRegisteredClients()?.Count ?? 0;
        if (count > 0)
        {
            _logger.LogError($"Cannot close Tss {_tssId}, there are still {count} clients active on that tss.");
            throw new InvalidOperationException(
                $"Cannot close Tss {_tssId}, there are still {count} clients active on that tss.");
        }

        try
        {
            // If the admin login fails, the unit is not closed and an exception is thrown.
            _fiskalyConnector.Post($"tss/{_tssId}/admin/auth",
                new { admin_pin = _fiskalyAdminPin });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Admin login failed for client {_tssId}. Exception: " + ex.Message);
            throw new InvalidOperationException($"Cannot close Tss {_tssId}, admin login failed.", ex);
        }

        // Closing is a PATCH that moves the unit back to state UNINITIALIZED while the admin
        // session is open.
        var closeTssData = new TssCloseRequest
        {
            State = FiskalyTssState.UNINITIALIZED
        };

        var response =
            _fiskalyConnector.Patch<TssCloseResponse>($"tss/{_tssId}", closeTssData);

        _logger.LogInformation($"Successfully closed Tss. The new Tss state is {response.State}");
    }


    #endregion Audit
    #region Test TSE production

    /// <summary>
    /// Id of the cloud unit. It is fixed at construction and used in every request path.
    /// </summary>
    private readonly string _tssId;

    #endregion Test TSE production

    #region Login

    /// <summary>
    /// Stays null until a connection attempt completes without throwing; _ConnectFiskaly assigns it
    /// only at its end.
    /// </summary>
    private FiskalyConnector _fiskalyConnector;
    /// <summary>
    /// Cached unit record; state, metadata, certificate and signature format are read from it
    /// instead of being fetched again.
    /// </summary>
    private Fiskaly.Model.Tss _tss;

    private readonly string _fiskalyApiKey;
    private readonly string _fiskalyApiSecret;
    private readonly ProxyConfiguration _proxyConfiguration;

    /// <summary>
    /// Service-side client guid read from unit metadata. When set, it replaces the local client id
    /// in transaction requests.
    /// </summary>
    private Guid? _fiskalyClientGuid;
    /// <summary>
    /// Request timeout in ms, already limited to 100 to 10000 by the constructor before the
    /// connector is built.
    /// </summary>
    private int _connectionTimeout;

    /// <summary>
    /// Admin PIN used to open the admin session for deregistering clients and closing the unit.
    /// </summary>
    private string _fiskalyAdminPin;

    /// <summary>
    ///     Connect to fiskaly cloud.
    /// </summary>
    private Fiskaly.Model.Tss _ConnectFiskaly(bool throwAuthenticationException = false,
        bool throwTssDeletedException = false)
    {
        // A connector is kept only after a connection attempt that did not throw. Once a unit has
        // been loaded, every call returns the cached _tss without asking the service for its state again.
        if (_fiskalyConnector != null && _tss != null)
        {
            return _tss;
        }

        // Kept local so that a connector whose attempt threw is never stored in _fiskalyConnector.
        FiskalyConnector conn = null;
        try
        {
            // RequestIdParameter is set on the connector so that requests carry a request id under
            // that name.
            conn = new FiskalyConnector(_fiskalyApiKey, _fiskalyApiSecret, _logger, Fiskaly.Constants.BaseAddress, _connectionTimeout, _proxyConfiguration)
            {
                RequestIdParameter = "RequestId"
            };
            // Status is set to Connected before the unit is read, so a read that fails is handled
            // by the catch blocks that lower it.
            Status = TseStatus.Connected;
            _tss = conn.Get<Fiskaly.Model.Tss>("tss/" + _tssId);

            // A deleted, disabled or evicted unit throws only when the caller asks for it.
            // Otherwise the record is cached and the state is left to other checks.
            if (
                (_tss.State == "DELETED" || _tss.State == "DISABLED" || _tss.State == "EVICTED") &&
                throwTssDeletedException)
            {
                throw new TssDeletedException();
            }

            // DEFECTIVE replaces the Connected status set above, but the record is still cached
            // and returned.
            if (_tss.State == "DEFECTIVE")
            {
                Status = TseStatus.Defective;
            }

            // Metadata maps the local ClientId string to the service-side client guid, written
            // there by _InitializeTse.
            if (_tss.Metadata.ContainsKey(ClientId.ToString()))
            {
                _fiskalyClientGuid = Guid.Parse(_tss.Metadata[ClientId.ToString()]);
            }

            TseSerial = _tss.CertificateSerial;
        }
        catch (AuthenticationException ex)
        {
            // Bad credentials mark the unit Critical. The exception is rethrown only for
            // ConnectTest; otherwise the method continues and keeps the connector.
            Status = TseStatus.Critical;
            _logger.LogCritical(ex, ex.Message);
            if (throwAuthenticationException)
            {
                throw;
            }
        }
        catch (TimeoutException ex)
        {
            // A timeout leaves Status as Disconnected without throwing, and the connector is still
            // stored, so later calls reuse it and retry the read.
            _logger.LogWarning(ex, "Timeout connecting to fiskaly.");
            Status = TseStatus.Disconnected;
        }
        catch (TssDeletedException)
        {
            // This catch has to come before the general Exception catch, or a deleted unit would
            // be logged as a plain connection error.
            Status = TseStatus.Critical;
            throw;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error connecting to fiskaly.");
            Status = TseStatus.Critical;
            throw;
        }

        // Reached only when no exception escaped, including after a swallowed timeout or
        // authentication error.
        _fiskalyConnector = conn;
        return _tss;
    }

    #endregion Login

    #region Set-up

    /// <summary>
    ///     Set-up admin & create client.
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    private static Fiskaly.Model.Tss _InitializeTse(Guid clientId, string uniqueCashRegisterId, string tseId,
        string tseAdminPin, string tseAdminPuk, FiskalyConnector fiskalyConnector, ILogger logger,
        out Guid fiskalyClientGuid)
    {
        // The caller's timeout is saved so the finally block can restore it whatever happens in
        // set-up.
        var commandTimeout = fiskalyConnector.CommandTimeout;
        try
        {
            // Set-up calls get a 30000 ms timeout while they run.
            fiskalyConnector.CommandTimeout = 30000;
            var tss = fiskalyConnector.Get<Fiskaly.Model.Tss>("tss/" + tseId);
            if (tss == null)
            {
                throw new InvalidOperationException("Tss with id '" + tseId + "' in fiskaly cloud not found.");
            }

            // State changes run in order, each step feeding the next check. A new unit goes
            // CREATED to UNINITIALIZED, then to INITIALIZED, and then gets a client.
            if (tss.State == "CREATED")
            {
                logger.LogInformation("Fiskaly - Tse in state created at tse with id '" + tseId + "'");

                logger.LogInformation("Fiskaly - set state to uninitialized at tse with id '" + tseId + "'");
                tss = fiskalyConnector.Patch<Fiskaly.Model.Tss>("tss/" + tseId,
                    new
                    {
                        state = "UNINITIALIZED",
                    });
            }

            if (tss.State == "UNINITIALIZED")
            {
                // The PUK unlocks the admin account and sets the new PIN, which is then used to
                // log in before the state can be changed.
                logger.LogInformation("Fiskaly - unblock and set admin pin at tse with id '" + tseId + "'");
                //Set ADMIN
                fiskalyConnector.Patch("tss/" + tseId + "/admin",
                    new
                    {
                        admin_puk = tseAdminPuk,
                        new_admin_pin = tseAdminPin
                    });
                logger.LogInformation("Fiskaly - admin pin set at tse with id '" + tseId + "'");

                logger.LogInformation("Fiskaly - logon as admin at tse with id '" + tseId + "'");
                // The inner finally logs the admin out whether or not the switch to INITIALIZED
                // succeeds; an error is logged and rethrown.
                fiskalyConnector.Post($"tss/{tseId}/admin/auth", new { admin_pin = tseAdminPin });
                try
                {
                    logger.LogInformation("Fiskaly - set state to initialized at tse with id '" + tseId + "'");
                    tss = fiskalyConnector.Patch<Fiskaly.Model.Tss>("tss/" + tseId, new { state = "INITIALIZED" });
                    logger.LogInformation("Fiskaly - state set to initialized at tse with id '" + tseId + "'");
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, @"Error at initialized tse.");
                    throw;
                }
                finally
                {
                    logger.LogInformation("Fiskaly - logout admin on tse '" + tseId + "'");
                    fiskalyConnector.Post($"tss/{tseId}/admin/logout", new { });
                }

                logger.LogInformation("Fiskaly - Tse with id '" + tseId + "' successfully initialized.");
            }

            //create the client at tse
            if (tss.State == "INITIALIZED")
            {
                // A client is created only when this local client id has no metadata entry yet, so
                // repeating Initialize does not add a second client.
                if (tss.Metadata == null || !tss.Metadata.ContainsKey(clientId.ToString()))
                {
                    try
                    {
                        logger.LogInformation("Fiskaly - logon as admin at tse with id '" + tseId + "'");
                        fiskalyConnector.Post($"tss/{tseId}/admin/auth", new { admin_pin = tseAdminPin });
                        // The guid for the new service-side client is chosen here and becomes the
                        // out value once creation succeeds.
                        fiskalyClientGuid = Guid.NewGuid();
                        logger.LogInformation(
                            $"Fiskaly - create client '{fiskalyClientGuid}' with serial number '{uniqueCashRegisterId}' at tse with id '{tseId}'");
                        var response = fiskalyConnector.Put<CreateClientResponse>(
                            $"tss/{tseId}/client/{fiskalyClientGuid}",
                            new CreateClientRequest { SerialNumber = uniqueCashRegisterId });
                        // The service must echo the register's serial number; any other value is
                        // treated as a failed creation.
                        if (response.SerialNumber != uniqueCashRegisterId)
                        {
                            throw new InvalidOperationException("Cannot create client on tss.");
                        }

                        logger.LogInformation("Fiskaly - client created");

                        // Existing metadata entries are kept and the new mapping is added;
                        // Dictionary.Add would throw if the key were already present.
                        var metaData = tss.Metadata ?? new Dictionary<string, string>();
                        metaData.Add(clientId.ToString(), fiskalyClientGuid.ToString());

                        logger.LogInformation(
                            $"Fiskaly - Update tss metadata to add client '{clientId}'/'{uniqueCashRegisterId}' to tse '{tseId}'");
                        // The metadata PATCH records the local-to-service client mapping that
                        // later connects and IsInitialized read.
                        fiskalyConnector.Patch("tss/" + tseId + "/metadata", metaData);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, @"Error at initialized tse.");
                        throw;
                    }
                    finally
                    {
                        logger.LogInformation("Fiskaly - logout admin on tse '" + tseId + "'");
                        fiskalyConnector.Post($"tss/{tseId}/admin/logout", new { });
                    }
                }
                else if (tss.Metadata != null && tss.Metadata.ContainsKey(clientId.ToString()))
                {
                    fiskalyClientGuid = Guid.Parse(tss.Metadata[clientId.ToString()]);
                }
                else
                {
                    fiskalyClientGuid = Guid.Empty;
                }
            }
            else
            {
                fiskalyClientGuid = Guid.Empty;
            }

            // Returns the unit record from the last state step; fiskalyClientGuid is Guid.Empty
            // whenever the unit did not reach INITIALIZED.
            return tss;
        }
        finally
        {
            // Restores the saved timeout even when a set-up step throws.
            fiskalyConnector.CommandTimeout = commandTimeout;
        }
    }

    /// <summary>
    /// Looks for a unit that already carries this client id in its metadata and has none of the
    /// excluded states. Its id is returned through tseId, or an empty string when none matches.
    /// </summary>
    internal static bool TseExists(string apiKey, string apiSecret, Guid clientId, out string tseId,
        int? connectionTimeout = null)
    {
        var conn = new FiskalyConnector(apiKey, apiSecret, NullLogger.Instance, Fiskaly.Constants.BaseAddress, connectionTimeout ?? 5000, null);
        // The list is read with a connector that discards logs and uses 5000 ms unless a timeout
        // is given.
        var data = conn.Get<FiskalyDataResponse<Fiskaly.Model.Tss>>("tss");

        // Skip old TESTTSS
        var tss = data.Data?.FirstOrDefault(f => f.Metadata.ContainsKey(clientId.ToString()) && 
                                                    f.State != "DISABLED" && 
                                                    f.State != "DELETED" && 
                                                    f.State != "EVICTED" && 
                                                    f.State != "DEFECTIVE" &&
                                                    !f.id.In("5935669c-5298-468d-9623-24f4b7ff6797","83eeea24-2f60-4711-bf04-70d038f0dae3"));

        if (tss != null)
        {
            tseId = tss.id;
            return true;
        }

        // The out value is an empty string, not null, when no unit matches.
        tseId = string.Empty;
        return false;
    }

    /// <summary>
    /// Provides a unit id for a client: it reuses the first usable unit from the list, or creates
    /// one, and runs _InitializeTse on it with fixed serial and PIN values and the unit's own
    /// AdminPuk.
    /// </summary>
    internal static string CreateTse(string apiKey, string apiSecret, Guid clientId, string storeId,
        int? connectionTimeout = null)
    {
        // Create Fiskaly-Connector
        var fiskalyConnector = new FiskalyConnector(apiKey, apiSecret,
            NullLogger.Instance, Fiskaly.Constants.BaseAddress, connectionTimeout ?? 15000, null);
        
        //Search for free tse
        var data = fiskalyConnector.Get<FiskalyDataResponse<Fiskaly.Model.Tss>>("tss");
        // Reuse requires fewer than six metadata values and none of the excluded states; null Data
        // leaves tss null and falls through to creation.
        var tss = data.Data?.FirstOrDefault(f => f.Metadata.Values.Count() < 6 && 
                                                 f.State != "DISABLED" && 
                                                 f.State != "DELETED" && 
                                                 f.State != "EVICTED" && 
                                                 f.State != "DEFECTIVE" &&
                                                 !f.id.In("5935669c-5298-468d-9623-24f4b7ff6797", "83eeea24-2f60-4711-bf04-70d038f0dae3"));
        
        if (tss != null)
        {
            // The out client guid is discarded; only the unit id is returned.
            _InitializeTse(clientId, "TEST001", tss.id, "123456",
                tss.AdminPuk, fiskalyConnector, NullLogger.Instance, out var client);
            return tss.id;
        }

        //Create a new tse
        var metaData = new Dictionary<string, string>();
        // The new unit is created with empty metadata so the client mapping can be added during
        // initialization.
        TssRequest createTssData = new Fiskaly.Model.Tss()
        {
            Metadata = metaData
        };

        // PUT to a fresh guid path creates the unit, and the returned record supplies the id and
        // AdminPuk used next.
        tss = fiskalyConnector.Put<Fiskaly.Model.Tss>($"tss/{Guid.NewGuid()}", createTssData);
        if (tss != null)
        {
            _InitializeTse(clientId, "TEST001", tss.id, "123456",
                tss.AdminPuk, fiskalyConnector, NullLogger.Instance, out var client);
            return tss.id;
        }

        // Reached only when the creation PUT returns null.
        throw new InvalidOperationException("Error creating tse.");
    }

    #endregion Set-up

    #region Transactions

    /// <summary>
    ///     Start process data transaction.
    /// </summary>
    /// <returns>TseResponse.</returns>
    protected override TseResponse StartTransactionImplementation(Guid clientId, string processType)
    {
        // An empty guid is rejected even though the service-side guid would be used in its place
        // when known.
        if (clientId == Guid.Empty)
        {
            throw new ArgumentNullException(nameof(clientId));
        }
        // Same preference as in the other transaction calls: service-side client guid first,
        // passed id otherwise.
        var cRegId = _fiskalyClientGuid ?? clientId;
        // The new transaction is addressed by a fresh guid, and the service returns the number
        // used by later revisions.
        var txId = Guid.NewGuid().ToString();
        var transaction = new TransactionPayload(cRegId, TransactionState.Active);

        // Ensures the connector and cached unit exist; once loaded, the cached record supplies the
        // certificate serial and timestamp format.
        var tss = _ConnectFiskaly();

        // The first write of a transaction is revision 1 in state ACTIVE.
        var response = _fiskalyConnector.Put<TransactionResponse>($"tss/{_tssId}/tx/{txId}?tx_revision=1",
            transaction);

        if (response == null)
        {
            _logger.LogError("No response from fiskaly.");
            throw new InvalidOperationException("No response from fiskaly.");
        }

        // Process data is empty at start; the signature, counter and times come from the service
        // response.
        return new TseResponse(response.Number, response.LatestRevision, "", processType,
            response.Signature.Value, response.Signature.Counter,
            response.TimeStart, response.TimeEnd, null, tss.CertificateSerial, tss.SignatureTimestampFormat,
            response.Signature.Algorithm, response.Signature.PublicKey, "");
    }

    /// <summary>
    /// Writes the next revision of an existing transaction in state FINISHED, carrying the
    /// request's process data, and returns the new signature.
    /// </summary>
    protected override TseResponse FinishTransactionImplementation(Guid clientId, TseRequest request)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        if (clientId == Guid.Empty)
        {
            throw new ArgumentNullException(nameof(clientId));
        }
        var cRegId = _fiskalyClientGuid ?? clientId;

        // The revision is one past the caller's last known one; for example, after a start at
        // revision 1 the finish is sent as tx_revision=2.
        var url = $"tss/{_tssId}/tx/{request.TransactionNumber}?tx_revision={request.TransactionRevision + 1}";

        var data = new TransactionPayload(cRegId,
            TransactionState.Finished, request);

        // Called before the PUT so that _fiskalyConnector is not null when the unit has not been
        // reached yet.
        var tss = _ConnectFiskaly();

        var response = _fiskalyConnector.Put<TransactionResponse>(url, data);
        // A finish without a signature is treated the same as no response, since the returned
        // TseResponse is built from signature fields.
        if (response == null || response.Signature == null)
        {
            _logger.LogError("No response from fiskaly.");
            throw new InvalidOperationException("No response from fiskaly.");
        }

        // The process type comes from the payload schema built from the request, not from the
        // caller.
        return new TseResponse(response.Number, response.LatestRevision, request.ProcessData,
            data.Schema.Data.Type,
            response.Signature.Value, response.Signature.Counter, response.TimeStart, response.TimeEnd,
            null, tss.CertificateSerial, tss.SignatureTimestampFormat,
            response.Signature.Algorithm, response.Signature.PublicKey, "");
    }

    /// <summary>
    /// Cancels an open transaction by writing its next revision in state CANCELLED for one of the
    /// three accepted process types.
    /// </summary>
    protected override TseResponse CancelTransactionImplementation(Guid clientId, int number,
        int lastRevision, string processType)
    {
        // Only these three process type strings are accepted, and any other value throws before
        // the service is contacted.
        if (processType != "Kassenbeleg-V1" && processType != "Bestellung-V1" && processType != "SonstigerVorgang")
        {
            throw new ArgumentOutOfRangeException(nameof(processType),
                "Possible types are \"Kassenbeleg-V1\", \"Bestellung-V1\" and \"SonstigerVorgang\"");
        }

        if (clientId == Guid.Empty)
        {
            throw new ArgumentNullException(nameof(clientId));
        }
        var cRegId = _fiskalyClientGuid ?? clientId;

        // As with finishing, lastRevision + 1 is sent; a transaction last at revision 1 is
        // cancelled with tx_revision=2.
        var url = $"tss/{_tssId}/tx/{number}?tx_revision={lastRevision + 1}";

        var data = new TransactionPayload(cRegId, TransactionState.Cancelled,
            processType);

        // Makes sure the connector exists and supplies the cached unit record for the certificate
        // serial and signature format.
        var tss = _ConnectFiskaly();

        var response = _fiskalyConnector.Put<TransactionResponse>(url, data);
        if (response == null)
        {
            _logger.LogError("No response from fiskaly.");
            throw new InvalidOperationException("No response from fiskaly.");
        }

        // Process data is empty for a cancellation, and the returned type is the one placed in the
        // payload schema.
        return new TseResponse(response.Number, response.LatestRevision, "",
            data.Schema.Data.Type, response.Signature.Value,
            response.Signature.Counter, response.TimeStart, response.TimeEnd, null,
            tss.CertificateSerial, tss.SignatureTimestampFormat,
            response.Signature.Algorithm, response.Signature.PublicKey, "");
    }

    #endregion Transactions
}
