/*
 * Implements a TSE on top of a Swissbit cloud connector reached over HTTP. Construction validates
 * the settings and connects: an OAuth client-credentials token is requested, then the TSS details
 * are fetched and supply the serial, certificate and signature metadata. Start, finish and cancel
 * each go through _TransactionRequest into _DoAuthenticatedRequest, which turns HTTP failures into
 * the exception types that _ReConnect catches. Tar export has two steps: ExportFullTar downloads
 * data up to a cutoff time and remembers it under an export id, and CommitTarExport later
 * acknowledges that same cutoff. The token, connector URL, TSS details and status are instance
 * state shared by all calls.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using RestSharp;
    using RestSharp.Authenticators;
    using NorleZo.Fiscalisation.Implementation.Germany.Tse.Model;
    using NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud;

    public class SwissbitCloudTse : TseBase
    {
        /// <summary>
        /// Starts as the configured URL or the default. If it is "AUTO", it is replaced by the
        /// first port that answered, so later reconnects skip the port scan.
        /// </summary>
        private string _connectorUrl;
        /// <summary>
        /// Maps an export id from ExportFullTar to the cutoff time it used. CommitTarExport reads
        /// and removes the entry, so each successful export can be acknowledged at most once.
        /// </summary>
        private Dictionary<Guid, DateTime> _exportTarData = new Dictionary<Guid, DateTime>();
        private readonly string _ersCode;
        /// <summary>
        /// Set only by a successful _TryReconnect; its Expired flag decides whether ConnectTest and
        /// OAuth requests fetch a new token.
        /// </summary>
        private AccessTokenModel _accessToken;
        /// <summary>
        /// Null until a reconnect reads "tssdetails" successfully; TseCertificate and
        /// _GetResponseFromTransactionResponse depend on it.
        /// </summary>
        private TssDetails _tssDetails;
        /// <summary>
        /// Fallback serial, used whenever the cloud serial cannot be read.
        /// </summary>
        private string _configuredTseSerial;
        /// <summary>
        /// Backing value for Status; written directly, so setting it does not trigger a reconnect.
        /// </summary>
        private TseStatus _internalStatus;

        /// <summary>
        /// The base constructor runs first, then the checks below. ConnectTest is called at the
        /// end, so creating an instance already makes network calls but does not throw when the
        /// connector is unreachable.
        /// </summary>
        public SwissbitCloudTse(Guid clientId, string tseSerial, ILogger logger, string ersCode, string uniqueCashRegisterId, string connectorUrl = null) : base(clientId, logger, uniqueCashRegisterId)
        {
            if (string.IsNullOrEmpty(tseSerial))
            {
                throw new ArgumentNullException(nameof(tseSerial));
            }

            if (string.IsNullOrEmpty(ersCode))
            {
                throw new ArgumentNullException(nameof(ersCode));
            }

            if (string.IsNullOrEmpty(uniqueCashRegisterId))
            {
                throw new ArgumentNullException(nameof(uniqueCashRegisterId));
            }

            // A null or empty connector URL falls back to the local connector on port 20001, the
            // first port the "AUTO" scan also tries.
            if (string.IsNullOrEmpty(connectorUrl))
            {
                this._connectorUrl = "http://localhost:20001";
            }
            else
            {
                this._connectorUrl = connectorUrl;
            }

            this._ersCode = ersCode;
            this._configuredTseSerial = tseSerial;

            // A new instance has no token yet, so this always goes on to _ReConnect and sets
            // TseSerial and Status.
            this.ConnectTest();
        }

        public override bool IsInitialized
        {
            get
            {
                // Exceptions from ListRegisteredClients are caught here, and any exception yields
                // true rather than false; only a successful list without this register's id
                // returns false.
                try
                {
                    var clients = this.ListRegisteredClients();
                    if (clients == null)
                    {
                        return false;
                    }

                    return clients.Any(a => a == this.UniqueCashRegisterId);
                }
                catch (Exception)
                {
                    // tse error
                    return true;
                }
            }
        }

        public override bool ExportTarAtClosing { get => true; }

        public override DateTime? TseCertificateDate
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Reads the leaf certificate from the last TSS details fetched. It returns null if no
        /// reconnect has ever succeeded.
        /// </summary>
        public override string TseCertificate
        {
            get
            {
                if (this._tssDetails == null)
                {
                    return null;
                }

                return GetCertificateFromPem(this._tssDetails.LeafCertificate);
            }
        }

        public override TseStatus Status
        {
            // Each read runs a full _ReConnect: a new token request plus a TSS details request.
            // Every "Status == Disconnected" check below therefore costs network round trips.
            get
            {
                this._ReConnect();
                return this._internalStatus;
            }

            protected set
            {
                this._internalStatus = value;
            }
        }

        public override string BsiCertificationId
        {
            get
            {
                return "0000-0000";
            }
        }

        public override DateTimeOffset? InitializationDate
        {
            get
            {
                return DateTimeOffset.MinValue;
            }
        }

        public override DateTimeOffset? CertificateExpirationDate
        {
            get
            {
                return DateTimeOffset.MaxValue;
            }
        }

        public override TseType? Type
        {
            get
            {
                return TseType.Cloud;
            }
        }

        public override string TseImplementationType
        {
            get
            {
                return "SwissbitCloud";
            }
        }

        public override string TseImplementationVersion
        {
            get
            {
                return "1";
            }
        }

        public override Guid? TseId
        {
            get
            {
                return null;
            }
        }

        public override byte[] TseData
        {
            get
            {
                return null;
            }
        }

        public override void ConnectTest()
        {
            // Returns early while a token exists and has not expired, even if Status is
            // Disconnected at that moment.
            if (this._accessToken != null && !this._accessToken.Expired) { return; }

            this._ReConnect();
        }

        private void _ReConnect()
        {
            bool reconnected = false;

            // The "AUTO" check ignores case. Ports 20001 through 20010 are tried in order, each
            // with the 2000 ms timeout from _TryReconnect, so a full miss can take about 20
            // seconds plus connection overhead.
            if (!string.IsNullOrEmpty(_connectorUrl) && _connectorUrl.ToUpper() == "AUTO")
            {
                this._logger.LogInformation("Auto search for local swissbit connector enabled, searching from port 20001 to 20010. Several error messages can occur.");
                for (int port = 20001; port < 20011; port++)
                {
                    string url = $"http://localhost:{port}";

                    reconnected = this._TryReconnect(url);
                    if (reconnected)
                    {
                        _connectorUrl = url;
                        break;
                    }
                }
            }
            else
            {
                reconnected = this._TryReconnect(this._connectorUrl);
            }

            if (reconnected)
            {
                try
                {
                    // A token alone does not count as connected; the TSS details must also load.
                    // The catch blocks below match the exceptions _DoAuthenticatedRequest throws
                    // for 504, 500 and other failures. NullReferenceException covers a reply with
                    // no data, where SerialNumberHex cannot be read. Other exception types escape
                    // this method.
                    this._tssDetails = this._DoAuthenticatedRequest<TssDetails>("tssdetails");
                    this.TseSerial = this._tssDetails.SerialNumberHex;
                    // This is reached only after TseSerial has been taken from the cloud's hex
                    // serial.
                    this.Status = TseStatus.Connected;
                }
                catch (TimeoutException)
                {
                    this.TseSerial = this._configuredTseSerial;
                    this.Status = TseStatus.Disconnected;
                }
                catch (ApplicationException)
                {
                    this.TseSerial = this._configuredTseSerial;
                    this.Status = TseStatus.Disconnected;
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is NullReferenceException)
                {
                    this.TseSerial = this._configuredTseSerial;
                    this.Status = TseStatus.Disconnected;
                }
            }
            else
            {
                this.TseSerial = this._configuredTseSerial;
                this.Status = TseStatus.Disconnected;
            }
        }


        private bool _TryReconnect(string connectorUrl)
        {
            // Requests a token with the OAuth client-credentials grant. Basic authentication uses
            // UniqueCashRegisterId as the user and the ERS code as the password.
            var client = new RestClient(connectorUrl);
            var request = new RestRequest("oauth/token", Method.POST);
            request.AddHeader("content-type", "application/x-www-form-urlencoded");
            request.AddHeader("cache-control", "no-cache");
            request.AddParameter("application/x-www-form-urlencoded", "grant_type=client_credentials", ParameterType.RequestBody);

            request.Timeout = 2000;

            client.Authenticator = new HttpBasicAuthenticator(this.UniqueCashRegisterId, this._ersCode);

            var response = client.Post<AccessTokenModel>(request);

            // Only a 200 reply stores the token. On failure the previous _accessToken is kept as
            // it is.
            if (response.IsSuccessful && response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                this._accessToken = response.Data;

                return true;
            }

            this._logger.LogError($"Unable to connect with swissbit cloud connector for '{this.UniqueCashRegisterId}' on url '{connectorUrl}': {response.ErrorMessage}");

            return false;
        }

        public override void Initialize(Guid clientId, [Required] string uniqueCashRegisterId, TseConfiguration configuration, Action<TseConfiguration> storeTseConfiguration, bool replace)
        {

        }

        /// <summary>
        /// The client list call uses Basic authentication as the admin user, so it works without an
        /// OAuth token. Errors are not caught here and reach the caller.
        /// </summary>
        public override List<string> ListRegisteredClients()
        {
            if (this.Status == TseStatus.Disconnected)
            {
                this.ConnectTest();
            }

            var response = this._DoAuthenticatedRequest<List<ListClientResponse>>("clients", Method.GET, AuthenticationMethod.Basic);
            if (response != null)
            {
                // A null body, such as an empty 204 reply, gives an empty list rather than null.
                return response.Select(s => s.ClientId).ToList();
            }

            return new List<string>();
        }

        public override List<long> ListStartedTransactions(Guid clientId)
        {
            try
            {
                if (this.Status == TseStatus.Disconnected)
                {
                    this.ConnectTest();
                }

                // Lists the transactions for this register's client id only; the clientId argument
                // plays no part in the query.
                var response = this._DoAuthenticatedRequest<List<ListTransactionsResponse>>("transactions", Method.GET, AuthenticationMethod.Oauth, null, new Parameter("clientId", this.UniqueCashRegisterId, ParameterType.QueryString));
                if (response != null)
                {
                    return response.Select(s => s.TransactionNumber).ToList();
                }

                return new List<long>();
            }
            catch (KeyNotFoundException)
            {
                return new List<long>();
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, "Error getting transaction list.");

                return new List<long>();
            }
        }

        public override Guid ExportFullTar(System.IO.Stream outputStream, string adminPin = null)
        {
            try
            {
                if (this.Status == TseStatus.Disconnected)
                {
                    this.ConnectTest();
                }

                var exportId = Guid.NewGuid();

                // The cutoff is five minutes before the current local time. It is formatted with
                // "zzz", so the query carries the local UTC offset as ±hh:mm. The same stored
                // value is sent again when the export is acknowledged.
                var endTime = DateTime.Now.AddMinutes(-5);

                var responseData = this._DoUntypedAuthenticatedRequest("export/transactions/time", Method.GET, AuthenticationMethod.Oauth, null, new Parameter("clientId", this.UniqueCashRegisterId, ParameterType.QueryString), new Parameter("endDate", endTime.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture), ParameterType.QueryString));

                // The response body is read as Base64 and decoded into tar bytes. An empty body
                // writes nothing and records nothing, so a later commit for this id does nothing.
                if (!string.IsNullOrEmpty(responseData))
                {
                    var exportData = Convert.FromBase64String(responseData);
                    outputStream.Write(exportData, 0, exportData.Length);

                    // Recorded only after the bytes reach the stream, so a failed write leaves no
                    // entry to acknowledge.
                    this._exportTarData.Add(exportId, endTime);
                }

                return exportId;
            }
            catch (KeyNotFoundException)
            {
                // A not-found reply returns a fresh id that was never recorded; nothing is
                // written, and committing this id has no effect.
                return Guid.NewGuid();
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, "Error getting tar data from tse.");
                throw;
            }
        }

        public override void CommitTarExport(Guid exportId, bool deleteData = false)
        {
            // Without deleteData nothing is acknowledged, and the export entry stays in the map.
            if (!deleteData) { return; }

            try
            {
                if (this.Status == TseStatus.Disconnected)
                {
                    this.ConnectTest();
                }

                // Unknown ids are ignored silently. The acknowledgement POSTs a plain-text "ACK"
                // to the same endpoint with the cutoff stored at export time, so exactly the range
                // that was downloaded is confirmed.
                if (this._exportTarData.ContainsKey(exportId))
                {
                    this._DoUntypedAuthenticatedRequest("export/transactions/time", Method.POST, AuthenticationMethod.Oauth, null, new Parameter("clientId", this.UniqueCashRegisterId, ParameterType.QueryString), new Parameter("endDate", this._exportTarData[exportId].ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture), ParameterType.QueryString), new Parameter(string.Empty, "ACK", "text/plain", ParameterType.RequestBody));

                    // Removed only after the POST returns. If it throws, the entry stays and the
                    // commit can be retried.
                    this._exportTarData.Remove(exportId);
                }
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, "Error acknowlegde tar data from tse.");
                throw;
            }
        }

        protected override TseResponse CancelTransactionImplementation(Guid clientId, int transactionNumber, int lastRevision, string processType)
        {
            // Cancel finishes the transaction with a fixed process-data string and the caller's
            // processType. lastRevision does not appear in the request.
            return this._TransactionRequest($"transaction/{transactionNumber}", processType, "AVBelegabbruch^0.00_0.00_0.00_0.00_0.00^", Method.PUT, transactionNumber);
        }

        protected override TseResponse FinishTransactionImplementation(Guid clientId, TseRequest request)
        {
            return this._TransactionRequest($"transaction/{request.TransactionNumber}", request.ProcessType, request.ProcessData, Method.PUT, request.TransactionNumber);
        }

        /// <summary>
        /// The POST carries empty process type and data. No transaction number is passed, so the
        /// number in the result comes from the cloud's reply.
        /// </summary>
        protected override TseResponse StartTransactionImplementation(Guid clientId, string processType)
        {
            return this._TransactionRequest("transaction", "", "", Method.POST);
        }

        /// <summary>
        /// Maps the typed reply. A successful 200 or 204 returns the deserialized data, which can
        /// be null when the body is empty. A failed 504 throws TimeoutException and a failed 500
        /// throws ApplicationException. Every other outcome, including a success with any other
        /// status, is logged and ends in InvalidOperationException.
        /// </summary>
        private TResponseData _DoAuthenticatedRequest<TResponseData>(string url, RestSharp.Method method = RestSharp.Method.GET, AuthenticationMethod authenticationMethod = AuthenticationMethod.Oauth, object body = null, params Parameter[] parameters)
        {
            RestRequest request;
            var client = this._getClientForAuthenticatedRequest(url, method, authenticationMethod, body, out request, parameters);

            var responseData = client.Execute<TResponseData>(request);
            if (responseData.IsSuccessful)
            {
                switch (responseData.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                    case System.Net.HttpStatusCode.NoContent:
                        return responseData.Data;
                    case System.Net.HttpStatusCode.NotFound:
                        throw new KeyNotFoundException(responseData.ErrorMessage);
                }
            }
            else
            {
                if (responseData.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                {
                    this._logger.LogError("Communication error with swissbit cloud - gateway timeout. Error message from cloud connector: '" + responseData.Content + "'.");

                    throw new TimeoutException("Connection to swissbit cloud timed out.");
                }

                if (responseData.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                {
                    this._logger.LogError("Communication error with swissbit cloud - internal server error. Error message from cloud connector: '" + responseData.Content + "'.");

                    throw new ApplicationException(responseData.ErrorMessage);
                }
            }

            this._logger.LogError(responseData.ErrorException, "Error at request '" + url + "' to swissbit cloud.");

            throw new InvalidOperationException(responseData.ErrorMessage);
        }

        /// <summary>
        /// Unlike the typed variant, this checks only the status code and returns the raw body
        /// text. A transport failure or any status other than 200, 204 or 404 throws
        /// InvalidOperationException. Its message is the client's error message, or the response
        /// body when that message is empty.
        /// </summary>
        private string _DoUntypedAuthenticatedRequest(string url, RestSharp.Method method = RestSharp.Method.GET, AuthenticationMethod authenticationMethod = AuthenticationMethod.Oauth, object body = null, params Parameter[] parameters)
        {
            RestRequest request;
            var client = this._getClientForAuthenticatedRequest(url, method, authenticationMethod, body, out request, parameters);

            var responseData = client.Execute(request);
            switch (responseData.StatusCode)
            {
                case System.Net.HttpStatusCode.OK:
                case System.Net.HttpStatusCode.NoContent:
                    return responseData.Content;
                case System.Net.HttpStatusCode.NotFound:
                    throw new KeyNotFoundException(responseData.ErrorMessage);
            }

            var errorMessage = responseData.ErrorMessage;
            if (string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = responseData.Content;
            }

            throw new InvalidOperationException(errorMessage);
        }

        private RestClient _getClientForAuthenticatedRequest(string url, Method method, AuthenticationMethod authenticationMethod, object body, out RestRequest restRequest, params Parameter[] parameters)
        {
            // A missing or expired token is refreshed only for OAuth calls; Basic calls do not
            // need it. If the refresh fails, _accessToken is unchanged.
            if (this._accessToken == null || this._accessToken.Expired)
            {
                if (authenticationMethod == AuthenticationMethod.Oauth)
                {
                    this.ConnectTest();
                }
            }

            restRequest = new RestRequest(url, method, DataFormat.Json);
            restRequest.AddHeader("cache-control", "no-cache");
            if (body != null)
            {
                restRequest.AddJsonBody(body);
            }

            if (parameters != null && parameters.Length > 0)
            {
                // Extra query, body or header parameters are appended as they are, after the
                // optional JSON body.
                restRequest.Parameters.AddRange(parameters);
            }

            var client = this._CreateRequestClient(authenticationMethod);

            return client;
        }

        /// <summary>
        /// Builds a new client per call against the current _connectorUrl, so a port found by the
        /// "AUTO" scan is used from then on. An OAuth call with no token is sent without any
        /// authenticator.
        /// </summary>
        private RestClient _CreateRequestClient(AuthenticationMethod authenticationMethod)
        {
            var client = new RestClient(this._connectorUrl);
            if (authenticationMethod == AuthenticationMethod.Basic)
            {
                client.Authenticator = new HttpBasicAuthenticator("admin", this._ersCode);
            }
            else if (authenticationMethod == AuthenticationMethod.Oauth && this._accessToken != null)
            {
                client.Authenticator = new JwtAuthenticator(this._accessToken.AccessToken);
            }
            
            return client;
        }

        private long _GetUnixTimeStamp(DateTime value)
        {
            // The result depends on the DateTime's Kind. A Utc value is taken as is, while Local
            // and Unspecified values use the machine's local offset. For example, one minute after
            // the Unix epoch in UTC gives 60.
            return new DateTimeOffset(value).ToUnixTimeSeconds();
        }

        private TseResponse _GetResponseFromTransactionResponse(TransactionResponse transactionResponse, string processType, string processData)
        {
            // The cloud's log time is used for both the start and the end timestamp, and the
            // revision is always 0. The transaction number is cast to int. Time format, algorithm
            // and public key come from the cached TSS details, so these must have been loaded by a
            // successful reconnect.
            return new TseResponse((int)transactionResponse.TransactionNumber, 0, processData, processType, transactionResponse.SignatureValue, transactionResponse.SignatureCounter,
                this._GetUnixTimeStamp(transactionResponse.LogTime), this._GetUnixTimeStamp(transactionResponse.LogTime), "", this.TseSerial, this._tssDetails.TimeFormat,
                this._tssDetails.Algorithm, this._tssDetails.PublicKey, "");
        }


        private TseResponse _TransactionRequest(string url, string processType, string processData, RestSharp.Method method, long? transactionNumber = null)
        {
            // Process data is UTF-8 encoded and then Base64 encoded inside the JSON body. For
            // example, "AB" becomes "QUI=".
            var requestBody = JsonConvert.SerializeObject(new { clientId = this.UniqueCashRegisterId, processType = processType, processData = Convert.ToBase64String(Encoding.UTF8.GetBytes(processData)) });
            try
            {
                var response = this._DoAuthenticatedRequest<TransactionResponse>(url, method, AuthenticationMethod.Oauth, requestBody);
                if (transactionNumber.HasValue && response != null)
                {
                    // For PUT requests the caller's transaction number replaces whatever number
                    // the reply carries.
                    response.TransactionNumber = transactionNumber.Value;
                }

                if (response != null)
                {
                    return this._GetResponseFromTransactionResponse(response, processType, processData);
                }

                throw new InvalidOperationException("No response.");
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, "Unable to communicate with swissbit cloud tse.");
                // Any failure, including a null reply, marks the TSE disconnected before
                // rethrowing. The direct setter avoids a reconnect here.
                this.Status = TseStatus.Disconnected;
                throw;
            }
        }

        public override bool DecomissionClientImplementation(string tseClientId)
        {
            throw new NotImplementedException();
        }

        public override void CloseTse()
        {
            throw new NotImplementedException();
        }
    }
}
