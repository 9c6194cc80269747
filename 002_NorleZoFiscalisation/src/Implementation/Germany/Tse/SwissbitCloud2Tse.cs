/*
 * Implements a TseBase for a cloud TSE by sending every operation through a _tseApi client created
 * in the constructor. The constructor validates its inputs and loads the device status into
 * _tseState right away. The properties read that cached state. It also supplies the log time
 * format, signature algorithm and public key copied into each TseResponse. Transaction start,
 * finish and cancel each load the state first if it is missing, then send their request under
 * UniqueCashRegisterId. Exports are started, polled until they leave Pending, downloaded into a
 * caller stream, and later deleted through CommitTarExport or CleanupExports.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Model;
using System;
using System.Collections.Generic;
using NorleZo.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using RestSharp;
using SwissbitCloud2TseApi = NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.SwissbitCloud2TseApi;
using InfoResponse = NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model.InfoResponse;
using System.ComponentModel.DataAnnotations;
using TseHealthState = NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model.TseHealthState;
using TseInitializationState = NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model.TseInitializationState;
using ExportStatus = NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model.AsyncJobStatus;
using ExportStatusResponse = NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model.ExportStatusResponse;
using TransactionResponse = NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model.TransactionResponse;
using StartTransactionRequest = NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model.StartTransactionRequest;
using FinishTransactionRequest = NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model.FinishTransactionRequest;
using TseRegisterClientRequest = NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model.TseRegisterClientRequest;
using TseDeregisterClientRequest = NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model.TseDeregisterClientRequest;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse
{
    public sealed class SwissbitCloud2Tse : TseBase
    {
        /// <summary>
        /// API client built once from the serial, access token, test flag, timeout and proxy; every
        /// remote call in this class goes through it.
        /// </summary>
        private readonly SwissbitCloud2TseApi _tseApi;
        /// <summary>
        /// Last device status read by _CheckTseState, whose InitializationState may later be
        /// changed locally without a new request. It stays null when the first status request times
        /// out, because that exception is swallowed.
        /// </summary>
        private InfoResponse _tseState;

        /// <summary>
        /// Rejects an empty serial, access token or client id before any request is made. It then
        /// loads the status with throwStateException set, so a defective, stopped or disabled
        /// device fails construction, while a timeout only leaves _tseState null and Status
        /// Disconnected.
        /// </summary>
        public SwissbitCloud2Tse(
            string tseSerialNumber,
            string tseAccessToken,
            Guid clientId,
            ILogger logger,
            string uniqueCashRegisterId,
            bool isTest,
            int commandTimeout = 30000,
            ProxyConfiguration proxyConfiguration = null) : base(clientId, logger, uniqueCashRegisterId)
        {

            if (string.IsNullOrEmpty(tseSerialNumber))
            {
                throw new ArgumentNullException(nameof(tseSerialNumber));
            }

            if (string.IsNullOrEmpty(tseAccessToken))
            {
                throw new ArgumentNullException(nameof(tseAccessToken));
            }

            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            TseSerial = tseSerialNumber;

            _tseApi = new SwissbitCloud2TseApi(tseSerialNumber, tseAccessToken, isTest, logger, commandTimeout, proxyConfiguration);

            _CheckTseState(throwStateException: true);
        }

        #region Properties

        /// <summary>
        /// True only when a status has been loaded and reports Initialized; _CheckTseState
        /// downgrades that value when this register is missing from the client list.
        /// </summary>
        public override bool IsInitialized => _tseState != null && _tseState.InitializationState == TseInitializationState.Initialized;

        public override bool ExportTarAtClosing => true;

        /// <summary>
        /// Converts the Unix-seconds expiry to a UTC DateTime; with no cached state, or an expiry
        /// of 0 or less, it reports DateTime.MaxValue.
        /// </summary>
        public override DateTime? TseCertificateDate =>
            _tseState != null && _tseState.CertificateExpirationDate > 0
                ? DateTimeOffset.FromUnixTimeSeconds(_tseState.CertificateExpirationDate).UtcDateTime
                : DateTime.MaxValue;

        public override string BsiCertificationId => "0000-0000"; // Not known

        /// <summary>
        /// Interprets CreatedAt from the cached status as Unix seconds with a zero UTC offset.
        /// </summary>
        public override DateTimeOffset? InitializationDate => DateTimeOffset.FromUnixTimeSeconds(_tseState.CreatedAt);

        /// <summary>
        /// Uses the same Unix-seconds source as TseCertificateDate but without the MaxValue
        /// substitution, so an expiry of 0 yields the Unix epoch.
        /// </summary>
        public override DateTimeOffset? CertificateExpirationDate =>
            DateTimeOffset.FromUnixTimeSeconds(_tseState.CertificateExpirationDate);

        public override TseType? Type => TseType.Cloud;

        public override string TseImplementationType => "SwissbitCloud2";

        public override string TseImplementationVersion => "1";

        public override Guid? TseId => null;

        public override byte[] TseData => null;

        /// <summary>
        /// The cash register id also serves as the TSE client id; it is the value sent with every
        /// transaction request.
        /// </summary>
        public override string TseClientId => UniqueCashRegisterId;

        #endregion

        #region Public methods

        /// <summary>
        /// Reloads the status and rethrows authentication failures instead of only marking Status
        /// Critical; a timeout still only sets Disconnected.
        /// </summary>
        public override void ConnectTest()
        {
            _CheckTseState(throwAuthenticationException: true);
        }

        /// <summary>
        /// Registers the given uniqueCashRegisterId only when it is absent from the remote client
        /// list; configuration, storeTseConfiguration and replace are not used here.
        /// </summary>
        public override void Initialize(Guid clientId,
            [Required]
            string uniqueCashRegisterId,
            TseConfiguration configuration,
            Action<TseConfiguration> storeTseConfiguration,
            bool replace)
        {
            // A null client list counts as "not registered", so registration is attempted.
            var listResponse = _tseApi.ListClients();
            if (listResponse == null || !listResponse.Contains(uniqueCashRegisterId))
            {
                _tseApi.RegisterClient(new TseRegisterClientRequest(uniqueCashRegisterId));
                // Updates the cached state directly, which avoids a second status request after
                // registration; without a cached state the status is loaded instead.
                if (_tseState != null)
                {
                    _tseState.InitializationState = TseInitializationState.Initialized;
                }
                else
                {
                    _CheckTseState();
                }
            }
        }

        /// <summary>
        /// List all registered clients
        /// </summary>
        /// <returns><see cref="List{String}"/></returns>
        public override List<string> ListRegisteredClients() => _tseApi.ListClients();

        /// <summary>
        /// List all started transactions
        /// </summary>
        /// <returns>List</returns>
        public override List<long> ListStartedTransactions(Guid clientId) => _tseApi.ListStartedTransactions().Select(i => (long)i).ToList();

        /// <summary>
        /// Null until a status has been loaded.
        /// </summary>
        public override string TseCertificate => this._tseState?.CertificateChain;

        /// <summary>
        /// Delegates to Export and returns its id; a supplied adminPin is only logged, since Export
        /// takes no pin.
        /// </summary>
        public override Guid ExportFullTar(
            Stream outputStream,
            string adminPin = null)
        {
            if (adminPin != null)
            {
                _logger.LogWarning("Admin pin submitted, will be ignored.");
            }

            return Export(outputStream);
        }

        /// <summary>
        /// Starts an export and polls its status every 5000 ms until it leaves Pending. Only a
        /// final Success status leads to the download into outputStream. Any other final status
        /// throws InvalidOperationException.
        /// </summary>
        public Guid Export(Stream outputStream)
        {
            var exportStartResponse = _tseApi.StartExport();
            var exportId = exportStartResponse.Id;

            // The API id is a string; when it does not parse as a GUID, a fresh random GUID is
            // returned instead, so the returned value then differs from the id used remotely.
            if (!Guid.TryParse(exportId, out var exportGuid))
            {
                exportGuid = Guid.NewGuid();
            }

            _logger.LogInformation($"Export started at SwissbitCloud2Tse with id '{exportId}' and guid '{exportGuid}'");
            ExportStatusResponse exportStatusResponse;
            var sw = new Stopwatch();
            sw.Start();
            while (true)
            {
                exportStatusResponse = _tseApi.ExportStatus(exportId);
                if (exportStatusResponse.Status != ExportStatus.Pending)
                {
                    break;
                }
                // Checked after each status request, so the poll that first sees more than 600000
                // ms elapsed throws. With 5000 ms waits that is about the 122nd poll, roughly ten
                // minutes in.
                if (sw.ElapsedMilliseconds > 600000)
                {
                    throw new TimeoutException($"Timeout for export with id '{exportId}' expired.");
                }
                Thread.Sleep(5000);
            }

            if (exportStatusResponse.Status != ExportStatus.Success)
            {
                throw new InvalidOperationException($"Error export with id '{exportId}' failed.");
            }

            // Reached only for Success; the URL from the final status response is used to copy the
            // export into outputStream.
            _tseApi.GetDownloadStream(exportStatusResponse.DownloadUrl, outputStream);
            _logger.LogInformation($"Export with id '{exportId}' successfully finished.");
            return exportGuid;
        }

        /// <summary>
        /// Deletes the remote export whose id is the GUID's default string form, lowercase with
        /// hyphens; deleteData is not used.
        /// </summary>
        public override void CommitTarExport(Guid exportId, bool deleteData = false)
        {
            _tseApi.DeleteExport(exportId.ToString());
        }

        /// <summary>
        /// Deletes every listed export that has finished, whether it succeeded or failed; exports
        /// still Pending are left in place.
        /// </summary>
        public void CleanupExports()
        {
            var exportList = _tseApi.ListExports();
            foreach (var export in exportList)
            {
                if (export.Status == ExportStatus.Failure
                    || export.Status == ExportStatus.Success)
                {
                    _tseApi.DeleteExport(export.Id);
                }
            }
        }

        /// <summary>
        /// Deregisters the given client id and reports true whenever the call returns without
        /// throwing.
        /// </summary>
        public override bool DecomissionClientImplementation(string tseClientId)
        {
            _tseApi.DeregisterClient(new TseDeregisterClientRequest(tseClientId));
            return true;
        }

        /// <summary>
        /// Disables the secure element itself through the API; this is separate from deregistering
        /// a single client.
        /// </summary>
        public override void CloseTse()
        {
            _tseApi.DisableSecureElement();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Opens a transaction for UniqueCashRegisterId with empty process data; clientId is only
        /// checked for being non-empty and is not sent.
        /// </summary>
        protected override TseResponse StartTransactionImplementation(
            Guid clientId,
            string processType)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            _EnsureTseState();

            var startTransactionResponse = _tseApi.StartTransaction(new StartTransactionRequest(UniqueCashRegisterId, "", processType));

            if (startTransactionResponse == null)
            {
                _logger.LogError("No response from swissbit.");
                throw new InvalidOperationException("No response from swissbit.");
            }

            // Builds a revision-0 result with empty process data and passes the signature creation
            // time twice. The time format, signature algorithm and public key come from the cached
            // status, which _EnsureTseState guaranteed is non-null.
            var response = new TseResponse(
                startTransactionResponse.TransactionNumber,
                0,
                "",
                processType,
                startTransactionResponse.SignatureValue,
                startTransactionResponse.SignatureCounter,
                startTransactionResponse.SignatureCreationTime,
                startTransactionResponse.SignatureCreationTime,
                null,
                TseSerial,
                _tseState.LogTimeFormat,
                _tseState.SignatureAlgorithm,
                _tseState.PublicKey,
                ""
            );

            return response;
        }

        /// <summary>
        /// Finishes request.TransactionNumber, sending ProcessData as Base64 of its UTF-8 bytes;
        /// for example "AB" is sent as "QUI=". A null ProcessData throws from Encoding.GetBytes
        /// before any request is made.
        /// </summary>
        protected override TseResponse FinishTransactionImplementation(
            Guid clientId,
            TseRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            _EnsureTseState();

            var startTransactionResponse = _tseApi.FinishTransaction(new FinishTransactionRequest(
                UniqueCashRegisterId,
                Convert.ToBase64String(Encoding.UTF8.GetBytes(request.ProcessData)),
                request.ProcessType,
                request.TransactionNumber));

            // A response without a signature value is rejected the same way as no response at all.
            if (startTransactionResponse == null || startTransactionResponse.SignatureValue == null)
            {
                _logger.LogError("No response from swissbit.");
                throw new InvalidOperationException("No response from swissbit.");
            }

            // Revision-1 result carrying the original, unencoded ProcessData. It passes 0 where
            // the start result passes the creation time a second time.
            var response = new TseResponse(
                startTransactionResponse.TransactionNumber,
                1,
                request.ProcessData,
                request.ProcessType,
                startTransactionResponse.SignatureValue,
                startTransactionResponse.SignatureCounter,
                0,
                startTransactionResponse.SignatureCreationTime,
                null,
                TseSerial,
                _tseState.LogTimeFormat,
                _tseState.SignatureAlgorithm,
                _tseState.PublicKey,
                ""
            );

            return response;
        }

        /// <summary>
        /// Cancels by finishing transaction number with empty process data through the same
        /// FinishTransaction call; lastRevision is not used.
        /// </summary>
        protected override TseResponse CancelTransactionImplementation(
            Guid clientId,
            int number,
            int lastRevision,
            string processType)
        {
            // Only these three process types pass. Anything else, including null, throws
            // ArgumentOutOfRangeException before the client id is checked.
            if (processType != "Kassenbeleg-V1" &&
                processType != "Bestellung-V1" &&
                processType != "SonstigerVorgang")
            {
                throw new ArgumentOutOfRangeException(nameof(processType), "Possible types are \"Kassenbeleg-V1\", \"Bestellung-V1\" and \"SonstigerVorgang\"");
            }

            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            _EnsureTseState();

            var startTransactionResponse = _tseApi.FinishTransaction(new FinishTransactionRequest(UniqueCashRegisterId,
                "",
                processType,
                number));

            if (startTransactionResponse == null)
            {
                _logger.LogError("No response from swissbit.");
                throw new InvalidOperationException("No response from swissbit.");
            }

            var response = new TseResponse(
                startTransactionResponse.TransactionNumber,
                1,
                "",
                processType,
                startTransactionResponse.SignatureValue,
                startTransactionResponse.SignatureCounter,
                0,
                startTransactionResponse.SignatureCreationTime,
                null,
                TseSerial,
                _tseState.LogTimeFormat,
                _tseState.SignatureAlgorithm,
                _tseState.PublicKey,
                ""
            );

            return response;
        }

        /// <summary>
        /// Reloads _tseState and sets Status to Connected before the request; the catch blocks
        /// overwrite Status on failure. An Initialized state is downgraded locally to Uninitialized
        /// when this register is not in the client list, which makes IsInitialized false.
        /// </summary>
        private void _CheckTseState(bool throwAuthenticationException = false, bool throwStateException = false)
        {
            try
            {
                Status = TseStatus.Connected;
                _tseState = _tseApi.TseStatus();

                // The health and disabled checks apply only when throwStateException is set, as in
                // the constructor. Otherwise a defective or disabled device is still cached
                // without error.
                if (throwStateException && (_tseState.HealthState == TseHealthState.Defect || _tseState.HealthState == TseHealthState.Stopped))
                {
                    throw new InvalidOperationException("TSE is defect or stopped!");
                }

                if (throwStateException && _tseState.InitializationState == TseInitializationState.Disabled)
                {
                    throw new InvalidOperationException("TSE is disabled!");
                }

                // The client list is requested only for an Initialized device, and a null list
                // counts as not registered.
                if (_tseState.InitializationState == TseInitializationState.Initialized)
                {
                    var listResponse = _tseApi.ListClients();
                    if (listResponse == null || !listResponse.Contains(UniqueCashRegisterId))
                    {
                        _tseState.InitializationState = TseInitializationState.Uninitialized;
                    }
                }
            }
            catch (AuthenticationException e)
            {
                // Authentication failures mark Status Critical and are rethrown only on request.
                // The cached state is whatever was assigned before the failure.
                Status = TseStatus.Critical;
                _logger.LogCritical(e, e.Message);
                if (throwAuthenticationException)
                {
                    throw;
                }
            }
            catch (TimeoutException e)
            {
                // Timeouts are never rethrown. Callers such as _EnsureTseState must detect a
                // still-null state themselves.
                _logger.LogWarning(e, "Timeout connecting to swissbit.");
                Status = TseStatus.Disconnected;
            }
            catch (Exception e)
            {
                // Any other exception, including the InvalidOperationExceptions raised above for
                // defective, stopped or disabled devices, marks Status Critical and is rethrown.
                _logger.LogError(e, "Error connecting to swissbit.");
                Status = TseStatus.Critical;
                throw;
            }
        }

        /// <summary>
        /// Loads the device state when it is not cached yet, so a transaction is only sent once
        /// the state needed for the response is available.
        /// </summary>
        private void _EnsureTseState()
        {
            if (_tseState == null)
            {
                _CheckTseState();
            }

            // A second check is needed because _CheckTseState swallows timeouts and some
            // authentication failures, which can leave the state null.
            if (_tseState == null)
            {
                throw new InvalidOperationException("TSE state could not be loaded.");
            }
        }

        #endregion
    }
}
