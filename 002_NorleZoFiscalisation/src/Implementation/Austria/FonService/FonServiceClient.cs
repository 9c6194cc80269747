/*
 * Calls cloud REST endpoints under configuration/at/fon/{client id} through a CloudConnector: it
 * registers, recommissions, unregisters and checks security certificates and cash registers,
 * validates a DEP document, clears a server-side cache and posts an initialization message. Every
 * request goes through _Authenticator, which opens a session just for that call unless
 * Authenticate has already opened one. After Authenticate, calls reuse that session until SignOut
 * or Dispose, which clear the cache and then sign out.
 */
using System;
using System.Collections.Generic;
using NorleZo.Common;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Cloud.Implementation.Austria;
using RestSharp;

namespace NorleZo.Fiscalisation.Implementation.Austria.FonService
{
    public class FonServiceClient : IDisposable
    {        
        private readonly Guid _uniqueClientId;
        private readonly CloudConnector _cloudConnector;
        private readonly string _cloudApiKey;
        private readonly string _cloudApiSecret;
        /// <summary>
        /// True only between Authenticate and SignOut; _Authenticator reads it to decide whether a
        /// call needs its own sign-in and sign-out, but never sets it.
        /// </summary>
        private bool _isAuthenticated;
        private bool _connectionSuccessful;
        /// <summary>
        /// An empty Guid or a null connector throws ArgumentNullException. Key and secret default
        /// to empty strings, which keeps AccessAllowed false. With isTest, an isTest query
        /// parameter is added to the AdditionalParameters of the connector the caller passed in, so
        /// the caller's object is changed.
        /// </summary>
        public FonServiceClient(Guid uniqueClientId, CloudConnector cloudConnector, string cloudApiKey = "", string cloudApiSecret = "", bool isTest = false)
        {
            if (uniqueClientId == default(Guid))
            {
                throw new ArgumentNullException(nameof(uniqueClientId));
            }
            if (cloudConnector == null)
            {
                throw new ArgumentNullException(nameof(cloudConnector));
            }
            _cloudConnector = cloudConnector;
            _uniqueClientId = uniqueClientId;
            _cloudApiKey = cloudApiKey;
            _cloudApiSecret = cloudApiSecret;
            if (isTest)
            {
                _cloudConnector.AdditionalParameters.Add(new Parameter("isTest", true, ParameterType.QueryString, true));
            }
        }

        /// <summary>
        /// Returns false without any request when the key or secret is null or empty. Otherwise
        /// each read sends a GET through _Authenticator and returns the response's Activated flag.
        /// </summary>
        public bool AccessAllowed
        {
            get
            {
                if (string.IsNullOrEmpty(_cloudApiKey))
                {
                    return false;
                }

                if (string.IsNullOrEmpty(_cloudApiSecret))
                {
                    return false;
                }

                // _connectionSuccessful is never set in this class, so the cloud is asked on each
                // read.
                if (_connectionSuccessful)
                {
                    return true;
                }

                var response = _Authenticator(() => _cloudConnector.Get<BoolResponse>($"configuration/at/fon/{_uniqueClientId}"));

                return response.Activated;
            }
        }

        /// <summary>
        /// A second call does nothing. After the first call, each later call through _Authenticator
        /// reuses this session instead of signing in and out around every request.
        /// </summary>
        public void Authenticate()
        {
            if (_isAuthenticated)
            {
                return;
            }
            if (_cloudConnector != null)
            {
                _cloudConnector.Authenticate(_cloudApiKey, _cloudApiSecret);
                _isAuthenticated = true;
            }                                
        }

        /// <summary>
        /// Does nothing unless Authenticate opened a session.
        /// </summary>
        public void SignOut()
        {
            if (!_isAuthenticated)
            {
                return;
            }
            if (_cloudConnector != null)
            {
                // Runs while _isAuthenticated is still true, so _Authenticator reuses the open
                // session. If it ran after the flag reset, it would sign in and out on its own
                // before the final sign-out.
                ClearCloudFonCache();

                _cloudConnector.SignOut();
                _isAuthenticated = false;
            }
        }

        /// <summary>
        /// Sends a DELETE with a null body to the cache endpoint and returns the server's answer.
        /// </summary>
        public BoolResponse ClearCloudFonCache()
        {
            return _Authenticator(() => _cloudConnector.Delete<BoolResponse>($"configuration/at/fon/{_uniqueClientId}/cache", null));
        }

        #region Signaturzertifikat für Sicherheitseinrichtung verwalten

        /// <summary>
        /// Prüfung ob Signaturzertifikat für Sicherheitseinrichtung angemeldet ist
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public BoolResponse GetSecurityCertificateActivated(string securityCertificate, bool expectedResponse)
        {
            if (string.IsNullOrEmpty(securityCertificate))
            {
                throw new ArgumentNullException(nameof(securityCertificate));
            }

            // Both values travel as query-string parameters of a GET; expectedResponse is passed
            // to the server unchanged.
            return _Authenticator(() => _cloudConnector.Get<BoolResponse>($"configuration/at/fon/{_uniqueClientId}/certificate",
                new Parameter("securitycertificate", securityCertificate, ParameterType.QueryString, true),
                new Parameter("expectedResponse", expectedResponse, ParameterType.QueryString, true)));
        }

        /// <summary>
        /// Signaturzertifikat für Sicherheitseinrichtung anmelden
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public ResultResponse RegisterSecurityCertificate(string securityCertificate, SecurityCertificateType certificateType,
            SecurityCertificateIssuer issuer, DateTime? requestDateTime = null)
        {
            if (string.IsNullOrEmpty(securityCertificate))
            {
                throw new ArgumentNullException(nameof(securityCertificate));
            }

            // The POST body is null. Certificate, type, issuer and request time all go in the
            // query string, and the requestDateTime parameter object is built even when the value
            // is null.
            return _Authenticator(() => _cloudConnector.Post<ResultResponse>($"configuration/at/fon/{_uniqueClientId}/certificate", null,
                new Parameter("securityCertificate", securityCertificate, ParameterType.QueryString, true),
                new Parameter("certificateType", certificateType, ParameterType.QueryString, true),
                new Parameter("issuer", issuer, ParameterType.QueryString, true),
                new Parameter("requestDateTime", requestDateTime, ParameterType.QueryString, true)));
        }

        /// <summary>
        /// Signaturzertifikat für Sicherheitseinrichtung wiederinbetriebnehmen
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public ResultResponse RecommissioningSecurityCertificate(string securityCertificate, DateTime recommissionDate, DateTime? requestDateTime = null)
        {
            if (string.IsNullOrEmpty(securityCertificate))
            {
                throw new ArgumentNullException(nameof(securityCertificate));
            }

            // A PUT with no body. The recommission date is required; the request time is optional.
            return _Authenticator(() => _cloudConnector.Put<ResultResponse>($"configuration/at/fon/{_uniqueClientId}/certificate", null,
                new Parameter("securityCertificate", securityCertificate, ParameterType.QueryString, true),
                new Parameter("recommissionDate", recommissionDate, ParameterType.QueryString, true),
                new Parameter("requestDateTime", requestDateTime, ParameterType.QueryString, true)));
        }

        /// <summary>
        /// Abmelden des Signaturzertifikat für Sicherheitseinrichtung
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public ResultResponse UnregisterSecurityCertificate(long securityCertificate, SecurityCertificateDropoutReason reason,
            DateTime? fromDate = null, DateTime? requestDateTime = null)
        {
            // The certificate is identified by a number here, so zero counts as missing and is
            // rejected.
            if (securityCertificate == default(long))
            {
                throw new ArgumentNullException(nameof(securityCertificate));
            }

            return _Authenticator(() => _cloudConnector.Delete<ResultResponse>($"configuration/at/fon/{_uniqueClientId}/certificate", null,
                new Parameter("securityCertificate", securityCertificate, ParameterType.QueryString, true),
                new Parameter("reason", reason, ParameterType.QueryString, true),
                new Parameter("fromDate", fromDate, ParameterType.QueryString, true),
                new Parameter("requestDateTime", requestDateTime, ParameterType.QueryString, true)));
        }

        #endregion

        #region Registrierkasse anmelden bzw. verwalten

        /// <summary>
        /// Anmelden einer Registrierkasse
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public ResultResponse RegisterCashRegister(string cashRegisterId, string aesKey, DateTime? requestDateTime = null)
        {
            if (string.IsNullOrEmpty(cashRegisterId))
            {
                throw new ArgumentNullException(nameof(cashRegisterId));
            }
            if (string.IsNullOrEmpty(aesKey))
            {
                throw new ArgumentNullException(nameof(aesKey));
            }
            
            // The AES key is sent as the POST body, while the register id goes in the query
            // string.
            return _Authenticator(() => _cloudConnector.Post<ResultResponse>($"configuration/at/fon/{_uniqueClientId}/cashregister", aesKey,
                new Parameter("cashRegisterId", cashRegisterId, ParameterType.QueryString, true),
                new Parameter("requestDateTime", requestDateTime, ParameterType.QueryString, true)));
        }

        /// <summary>
        /// Wiederinbetriebnahme einer Registrierkasse
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public ResultResponse RecommissioningCashRegister(string cashRegisterId, DateTime recommissionDate, DateTime? requestDateTime = null)
        {
            if (string.IsNullOrEmpty(cashRegisterId))
            {
                throw new ArgumentNullException(nameof(cashRegisterId));
            }

            return _Authenticator(() => _cloudConnector.Put<ResultResponse>($"configuration/at/fon/{_uniqueClientId}/cashregister", null,
                new Parameter("cashRegisterId", cashRegisterId, ParameterType.QueryString, true),
                new Parameter("recommissionDate", recommissionDate, ParameterType.QueryString, true),
                new Parameter("requestDateTime", requestDateTime, ParameterType.QueryString, true)));
        }

        /// <summary>
        /// Abmelden einer Registrierkasse
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public ResultResponse UnregisterCashRegister(string cashRegisterId, CashRegisterDropoutReason reason,
            DateTime? fromDate = null, DateTime? requestDateTime = null)
        {
            if (string.IsNullOrEmpty(cashRegisterId))
            {
                throw new ArgumentNullException(nameof(cashRegisterId));
            }

            // A DELETE on the cashregister endpoint. The reason is required, while fromDate and
            // requestDateTime may be null.
            return _Authenticator(() => _cloudConnector.Delete<ResultResponse>($"configuration/at/fon/{_uniqueClientId}/cashregister", null,
                new Parameter("cashRegisterId", cashRegisterId, ParameterType.QueryString, true),
                new Parameter("reason", reason, ParameterType.QueryString, true),
                new Parameter("fromDate", fromDate, ParameterType.QueryString, true),
                new Parameter("requestDateTime", requestDateTime, ParameterType.QueryString, true)));
        }

        /// <summary>
        /// Prüfung ob die Registrierkasse angemeldet ist
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public BoolResponse GetCashRegisterActivated(string cashRegisterId, bool expectedResponse)
        {
            if (string.IsNullOrEmpty(cashRegisterId))
            {
                throw new ArgumentNullException(nameof(cashRegisterId));
            }

            return _Authenticator(() => _cloudConnector.Get<BoolResponse>($"configuration/at/fon/{_uniqueClientId}/cashregister",
                new Parameter("cashRegisterId", cashRegisterId, ParameterType.QueryString, true),
                new Parameter("expectedResponse", expectedResponse, ParameterType.QueryString, true)));
        }

        #endregion

        #region Document validation

        /// <summary>
        /// Sends the whole DEP document text as a single query-string parameter of a GET.
        /// </summary>
        public BoolResponse CheckDocumentValidation(string depDocument)
        {
            if (string.IsNullOrEmpty(depDocument))
            {
                throw new ArgumentNullException(nameof(depDocument));
            }

            return _Authenticator(() => _cloudConnector.Get<BoolResponse>($"configuration/at/fon/{_uniqueClientId}/document/validate",
                new Parameter("depDocument", depDocument, ParameterType.QueryString, true)));
        }

        /// <summary>
        /// Posts a ClientInitializationCompletedMessage whose parameters are in the order terminal,
        /// store number, store name. The bool the server returns is discarded.
        /// </summary>
        public void SendInitializedMessage(string terminalNumber, string storeNumber, string storeName)
        {
            _Authenticator(() => _cloudConnector.Post<bool>($"information/message/{_uniqueClientId}", new CloudMessage()
            {
                MessageTypeName = "ClientInitializationCompletedMessage",
                Parameter = new List<string>() {terminalNumber, storeNumber, storeName}
            }));
        }
        #endregion


        /// <summary>
        /// If Authenticate was called, this clears the cache and signs out. Otherwise it does
        /// nothing, because per-call sessions are already closed.
        /// </summary>
        public void Dispose()
        {
            SignOut();
        }

        /// <summary>
        /// The flag is copied before the try. If it was false, the method signs in, runs the call
        /// and signs out in finally, even when sign-in or the call throws. If it was true, the call
        /// runs on the existing session and nothing is signed out.
        /// </summary>
        private TReturn _Authenticator<TReturn>(Func<TReturn> method)
        {
            var isAuthenticated = _isAuthenticated;
            try
            {
                if (!_isAuthenticated)
                {
                    _cloudConnector.Authenticate(_cloudApiKey, _cloudApiSecret);
                }

                return method.Invoke();
            }
            finally
            {
                if (!isAuthenticated)
                {
                    _cloudConnector.SignOut();
                }
            }
        }
    }
}
