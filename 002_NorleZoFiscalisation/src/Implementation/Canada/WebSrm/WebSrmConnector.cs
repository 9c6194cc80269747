/*
 * Talks to a remote WEB-SRM service over JSON to enrol, replace and delete the device's signing
 * certificate, to add or remove a user, to send signed transactions or batches, and to send a
 * signed user report. Each public call follows the same path: build a JSON body through
 * UtilesJSON, build the common HTTP headers in _GetHTTPHeaders, send to a URL picked by WebSrmUrls
 * from the test and certification flags, then parse the response. The certificate calls create a
 * fresh key pair and CSR, then join the issued certificate with that private key. Most failures
 * become ValidationException. The transaction path instead reports failures through an out error
 * value and a returned string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Logging;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Canada.Model;
using NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Model;
using NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Utils;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using NorleZo.Fiscalisation.Model.Document;
using ResponseUtilisateur = NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Model.ResponseUtilisateur;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Signing;

namespace NorleZo.Fiscalisation.Implementation.Canada.WebSrm;

/// <summary>
/// Keeps no mutable state: every field is set once in the constructor, and each call builds its own
/// headers and URL set.
/// </summary>
internal class WebSrmConnector
{
    /// <summary>
    /// Signs user reports in SendUserReport. Its SerialNumber is also passed to SendJson for user,
    /// transaction and report calls. The certificate calls pass
    /// clientConfigurationCanada.SevCertSerialNumber instead.
    /// </summary>
    private readonly X509Certificate2 _certificateSev;

    /// <summary>
    /// Together with _isCertification, picks both the URL set in WebSrmUrls and the ENVIRN header
    /// value in GetEnvironment.
    /// </summary>
    private readonly bool _isTest;
    private readonly bool _isCertification;
    /// <summary>
    /// Null or too small values are corrected in GetConnectionTimeoutMs rather than here.
    /// </summary>
    private readonly int? _connectionTimeoutMs;
    private readonly ITrustedCertificateStore _iTrustedCertificateStore;
    /// <summary>
    /// Evaluated once at construction from the local clock in yyyyMMdd form, so a long-lived
    /// connector keeps the day it was built. It is used as the certificate friendly name and the OU
    /// value whenever no friendlyName is passed.
    /// </summary>
    private readonly string _SRSCertificatUserFriendlyName = $"Cert-SEV-{DateTime.Now:yyyyMMdd}";
    private readonly ILogger _logger;

    public WebSrmConnector(X509Certificate2 certificateSev, bool isTest, bool isCertification, int? connectionTimeoutMs,
        ITrustedCertificateStore iTrustedCertificateStore,
        ILogger logger)
    {
        _certificateSev = certificateSev;
        _isTest = isTest;
        _isCertification = isCertification;
        _connectionTimeoutMs = connectionTimeoutMs;
        _iTrustedCertificateStore = iTrustedCertificateStore;
        _logger = logger;
    }

    /// <summary>
    /// Enrols a new certificate. It sends a CSR with the AJO action to the enrolment URL, then
    /// returns the private-key certificate, the service certificate, the device id, the next test
    /// case and the JSON version returned by the service.
    /// </summary>
    public (X509Certificate2, X509Certificate2, string, string, string) GetCertificates(Document? startDocument,
        FiscalClient fiscalClient, ClientConfigurationCanada clientConfigurationCanada, string? testCaseNumber = null,
        string? friendlyName = null)
    {

        try
        {
            string noQstUser = clientConfigurationCanada.QstNumberUser;
            string noDossFo = clientConfigurationCanada.BillingFileNumber;
            string sectactv = fiscalClient.BusinessSector.ToQuebecBusinessSector();
            string codauth = clientConfigurationCanada.OperatorAuthorizationCode;
            // The subject is embedded in the CSR, so the operator, sector and authorization values
            // from configuration shape the issued certificate.
            string subject = GetCertificateSubject(clientConfigurationCanada, noQstUser, noDossFo, sectactv, codauth, friendlyName);

            // Get CSR
            (AsymmetricCipherKeyPair keys, string csr) = CertificateUtils.CreateCSR2(subject);
            // No serial number is passed here because no certificate exists yet. Replace and
            // remove pass the current SevCertSerialNumber.
            string jsonEnrCertif = UtilesJSON.GetJsonCertificate(ValeursPossibles.Modif.AJO, csr, null);
            // Enrolment sends this fixed identifier in the IDAPPRL header. ReplaceCertificates and
            // RemoveCertificates send the configured DeviceIdentifier instead, and the real id
            // comes back in IdApprl.
            var idAppPrl = "0000-0000-0000";

            // Send request
            List<KeyValuePair<string, string>> httpHeaders = _GetHTTPHeaders(startDocument, fiscalClient, clientConfigurationCanada, idAppPrl, testCaseNumber);

            // The serial-number argument is null, unlike every other SendJson call in this class.
            var response = UtilesJSON.SendJson(new WebSrmUrls(_isTest, _isCertification).UrlEnrolement, httpHeaders, jsonEnrCertif, null, GetConnectionTimeoutMs(), _iTrustedCertificateStore, _logger);
            // Parse the response
            if (response.StatusCode >= 200 && response.StatusCode < 300)
            {
                // Parsed only after a 2xx status. Even then the body may carry errors, which are
                // checked next.
                ResponseCertificats responseCertificats = UtilesJSON.ParseResponseCertificates(response.ResponseJsonWEBSRM);

                // This branch passes the raw JSON to ExtendedErrorLogging, while the other methods
                // pass the parsed error list.
                if (responseCertificats.LstErreurs.Count > 0)
                {
                    var extendedErrorLogging = UtilesJSON.ExtendedErrorLogging(response.ResponseJsonWEBSRM, _logger);
                    throw new ValidationException("Error during creation of certificates (although status code seems to be ok): " + response.StatusCode + (!string.IsNullOrEmpty(extendedErrorLogging) ? " / message from RQ: " + extendedErrorLogging : ""));
                }
                else
                {
                    // Convert base64 string to byte array
                    X509Certificate2 certSEV = new X509Certificate2(CertificateUtils.GetCertificateByteArray(responseCertificats.Certificat), "", X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
                    // Setting FriendlyName throws PlatformNotSupportedException outside Windows,
                    // so each assignment is guarded.
                    if (OperatingSystem.IsWindows()) certSEV.FriendlyName = friendlyName ?? _SRSCertificatUserFriendlyName;

                    // CopyWithPrivateKey returns a new certificate with the private key from the
                    // CSR's key pair, and only that copy is returned. The cast assumes CreateCSR2
                    // yields an EC key. Any other key type throws InvalidCastException, which the
                    // outer catch logs and rethrows.
                    var certificatSEVPriv = certSEV.CopyWithPrivateKey(CertificateUtils.ConvertToDotNetECDsa((ECPrivateKeyParameters)keys.Private));
                    if (OperatingSystem.IsWindows()) certificatSEVPriv.FriendlyName = friendlyName ?? _SRSCertificatUserFriendlyName;
                    
                    X509Certificate2 certMEVWEB = new X509Certificate2(CertificateUtils.GetCertificateByteArray(responseCertificats.CertificatMEVWEB), "", X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
                    if (OperatingSystem.IsWindows()) certMEVWEB.FriendlyName = "Certificat MEVWEB";
                    
                    // Tuple order: private-key device certificate, service certificate, device id,
                    // next test case, JSON version.
                    return (certificatSEVPriv, certMEVWEB, responseCertificats.IdApprl, responseCertificats.CasEssai, responseCertificats.JsonVersi);

                }
            }
            else
            {
                _logger.LogError("Error during creation of certificates: bad status code was returned: {StatusCode}", response.StatusCode);
                var extendedErrorLogging = UtilesJSON.ExtendedErrorLogging(response.ResponseJsonWEBSRM, _logger);
                throw new ValidationException("Error during creation of certificates: bad status code was returned: " + response.StatusCode + (!string.IsNullOrEmpty(extendedErrorLogging) ? " / message from RQ: " + extendedErrorLogging : ""));
            }
        }
        catch (Exception ex)
        {
            // Logs and rethrows with the original stack, so the ValidationExceptions above reach
            // the caller unchanged.
            _logger.LogError(ex, "Exception.");
            throw;
        }
    }

    /// <summary>
    /// Same flow as GetCertificates but with the REM action against the certificates URL. It sends
    /// the current serial number and configured device identifier. No status-code check is made:
    /// success depends only on the parsed error list being empty.
    /// </summary>
    public (X509Certificate2, X509Certificate2, string, string, string) ReplaceCertificates(Document? startDocument,
        FiscalClient fiscalClient, ClientConfigurationCanada clientConfigurationCanada, string? testCaseNumber = null, string? friendlyName = null)
    {
        try
        {
            string noQstUser = clientConfigurationCanada.QstNumberUser;
            string noDossFo = clientConfigurationCanada.BillingFileNumber;
            string sectactv = fiscalClient.BusinessSector.ToQuebecBusinessSector();
            string codauth = clientConfigurationCanada.OperatorAuthorizationCode;
            string subject = GetCertificateSubject(clientConfigurationCanada, noQstUser, noDossFo, sectactv, codauth, friendlyName);

            // Get CSR
            (AsymmetricCipherKeyPair keys, string csr) = CertificateUtils.CreateCSR2(subject);
            // The current serial number identifies which certificate the service should replace.
            string jsonEnrCertif = UtilesJSON.GetJsonCertificate(ValeursPossibles.Modif.REM, csr, clientConfigurationCanada.SevCertSerialNumber);

            // Send request
            List<KeyValuePair<string, string>> httpHeaders = _GetHTTPHeaders(startDocument, fiscalClient, clientConfigurationCanada, clientConfigurationCanada.DeviceIdentifier, testCaseNumber);

            // Here the certificate is loaded with only PersistKeySet, while GetCertificates also
            // adds Exportable.
            var response = UtilesJSON.SendJson(new WebSrmUrls(_isTest, _isCertification).UrlCertificats, httpHeaders, jsonEnrCertif, clientConfigurationCanada.SevCertSerialNumber, GetConnectionTimeoutMs(), _iTrustedCertificateStore, _logger);

            // Parse the response
            ResponseCertificats responseCertificats = UtilesJSON.ParseResponseCertificates(response.ResponseJsonWEBSRM);

            if (responseCertificats.LstErreurs.Count > 0)
            {
                var extendedErrorLogging = UtilesJSON.ExtendedErrorLogging(responseCertificats.LstErreurs, _logger);
                throw new ValidationException("Error during replacing certificates: " + response.StatusCode + (!string.IsNullOrEmpty(extendedErrorLogging) ? " / message from RQ: " + extendedErrorLogging : ""));
            }
            else
            {
                // Convert base64 string to byte array
                X509Certificate2 certSEV = new X509Certificate2(
                    Convert.FromBase64String(responseCertificats.Certificat.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace(Environment.NewLine, "")),
                    "", X509KeyStorageFlags.PersistKeySet);
                if (OperatingSystem.IsWindows()) certSEV.FriendlyName = friendlyName ?? _SRSCertificatUserFriendlyName;
                
                // The new key pair from this call's CSR is attached, not the key of the
                // certificate being replaced.
                var certificatSEVPriv =
                    certSEV.CopyWithPrivateKey(CertificateUtils.ConvertToDotNetECDsa((ECPrivateKeyParameters)keys.Private));
                if (OperatingSystem.IsWindows()) certificatSEVPriv.FriendlyName = friendlyName ?? _SRSCertificatUserFriendlyName;

                // PEM armour and newlines are stripped by hand before Base64 decoding, rather than
                // through CertificateUtils.GetCertificateByteArray as in GetCertificates.
                X509Certificate2 certMEVWEB = new X509Certificate2(
                    Convert.FromBase64String(responseCertificats.CertificatMEVWEB.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace(Environment.NewLine, "")),
                    "", X509KeyStorageFlags.PersistKeySet);
                if (OperatingSystem.IsWindows()) certMEVWEB.FriendlyName = "Certificat MEVWEB";

                _logger.LogInformation("SRS Certificate: {CertSEV}", certSEV);
                _logger.LogInformation("WEB-SRM Certificate: {CertMEVWEB}", certMEVWEB);

                // If the response omits IdApprl, the configured DeviceIdentifier is returned so
                // the caller always gets a device id.
                return (certificatSEVPriv, certMEVWEB, responseCertificats.IdApprl ?? clientConfigurationCanada.DeviceIdentifier,
                    responseCertificats.CasEssai, responseCertificats.JsonVersi);

            }

        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Exception.");
            throw;
        }
    }

    /// <summary>
    /// Deletes the current certificate by sending the SUP action with no CSR. It returns true on
    /// success; any failure is thrown.
    /// </summary>
    public bool RemoveCertificates(Document endDocument, FiscalClient fiscalClient, ClientConfigurationCanada clientConfigurationCanada, string? testCaseNumber = null)
    {
        try
        {

            // Only the serial number identifies the certificate to delete, so the CSR argument is
            // null.
            string jsonSupContendor = UtilesJSON.GetJsonCertificate(ValeursPossibles.Modif.SUP, null, clientConfigurationCanada.SevCertSerialNumber);

            List<KeyValuePair<string, string>> httpHeaders = _GetHTTPHeaders(endDocument, fiscalClient, clientConfigurationCanada, clientConfigurationCanada.DeviceIdentifier, testCaseNumber);

            var response = UtilesJSON.SendJson(new WebSrmUrls(_isTest, _isCertification).UrlCertificats, httpHeaders, jsonSupContendor, clientConfigurationCanada.SevCertSerialNumber, GetConnectionTimeoutMs(), _iTrustedCertificateStore, _logger);

            ResponseCertificats responseCertificats = UtilesJSON.ParseResponseCertificates(response.ResponseJsonWEBSRM);

            // As in ReplaceCertificates, only the parsed error list decides failure, not the HTTP
            // status.
            if (responseCertificats.LstErreurs.Count > 0)
            {
                _logger.LogError("Error during deletion of certificates: {StatusCode}", response.StatusCode);

                var extendedErrorLogging = UtilesJSON.ExtendedErrorLogging(responseCertificats.LstErreurs, _logger);
                throw new ValidationException("Error during deletion of certificates: " + response.StatusCode + (!string.IsNullOrEmpty(extendedErrorLogging) ? " / message from RQ: " + extendedErrorLogging : ""));
            }

            return true;
        }
        catch (Exception ex)
        {
            // Every exception, including the ValidationException thrown just above, is wrapped in
            // a new ValidationException, so callers see the original only as InnerException.
            Console.Error.WriteLine(ex);
            throw new ValidationException("Exception during deletion of certificates.", ex);
        }
    }

    /// <summary>
    /// One method serves both directions: isRemove picks the SUP or AJO action and the wording of
    /// the log and error messages. The returned bool is always true, since every failure throws.
    /// </summary>
    public (bool, string, string, string, string) AddRemoveUser(bool isRemove, Document document, FiscalClient fiscalClient, ClientConfigurationCanada clientConfigurationCanada,
        string userName, string? noGstUser, string? noQstUser, string deviceIdentifier, string? testCaseNumber = null)
    {
        try
        {
            string action = isRemove ? ValeursPossibles.Modif.SUP : ValeursPossibles.Modif.AJO;
            string jsonAjoutRetrUtil = UtilesJSON.GetJsonUser(action, userName, noGstUser, noQstUser);
            List<KeyValuePair<string, string>> httpHeaders = _GetHTTPHeaders(document, fiscalClient, clientConfigurationCanada, deviceIdentifier, testCaseNumber);

            // User calls identify the certificate by _certificateSev.SerialNumber, not by the
            // configured SevCertSerialNumber.
            var response = UtilesJSON.SendJson(new WebSrmUrls(_isTest, _isCertification).UrlUtilisateurs, httpHeaders, jsonAjoutRetrUtil, _certificateSev.SerialNumber, GetConnectionTimeoutMs(), _iTrustedCertificateStore, _logger);

            // Parse the response
            ResponseUtilisateur responseUtilisateur = UtilesJSON.ParseResponseUtilisateur(response.ResponseJsonWEBSRM);

            // Check the response
            if (response.StatusCode < 200 || response.StatusCode >= 300)
            {
                // The body is parsed before the status check so that its error list can be added
                // to the bad-status message.
                _logger.LogError(isRemove ? "Error during deletion of relation to user: bad status code was returned: {StatusCode}" : "Error during creation of relation to user: bad status code was returned: {StatusCode}", response.StatusCode);

                var extendedErrorLogging = UtilesJSON.ExtendedErrorLogging(responseUtilisateur.LstErreurs, _logger);
                throw new ValidationException((isRemove ? "Error during deletion of relation to user: bad status code was returned: " : "Error during creation of relation to user: bad status code was returned: ") + response.StatusCode + (!string.IsNullOrEmpty(extendedErrorLogging) ? " / message from RQ: " + extendedErrorLogging : ""));
            }

            // A 2xx response can still carry errors. These get the same handling with a shorter
            // message.
            if (responseUtilisateur.LstErreurs.Count > 0)
            {
                _logger.LogError(isRemove ? "Error during deletion of relation to user: {StatusCode}" : "Error during creation of relation to user: {StatusCode}", response.StatusCode);

                var extendedErrorLogging = UtilesJSON.ExtendedErrorLogging(responseUtilisateur.LstErreurs, _logger);
                throw new ValidationException((isRemove ? "Error during deletion of relation to user: " : "Error during creation of relation to user: ") + response.StatusCode + (!string.IsNullOrEmpty(extendedErrorLogging) ? " / message from RQ: " + extendedErrorLogging : ""));
            }

            _logger.LogInformation("Next test case : {ReponseUtilisateurCasEssai}", responseUtilisateur.CasEssai);
            _logger.LogInformation("Validity GST Number : {ReponseUtilisateurNoTPS}", responseUtilisateur.NoTPS);
            _logger.LogInformation("Validity QST Number : {ReponseUtilisateurNoTVQ}", responseUtilisateur.NoTVQ);
            _logger.LogInformation("JSON version : {ReponseUtilisateurJsonVersi}", responseUtilisateur.JsonVersi);

            // Tuple order: success flag, next test case, GST number validity, QST number validity,
            // JSON version.
            return (true, responseUtilisateur.CasEssai, responseUtilisateur.NoTPS, responseUtilisateur.NoTVQ, responseUtilisateur.JsonVersi);
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex);
            throw;
        }
    }

    /// <summary>
    /// Shared by the two public overloads, one of which passes null for the other payload. A single
    /// transaction is wrapped in the same payload shape a batch uses. The method never throws after
    /// its argument check: failures come back through error, and the return value is the response
    /// body, an empty string or the raw body. error stays null only on the success path.
    /// </summary>
    private string SendTransactionWithoutProcessing(Canada.Model.Transaction? canadaTransaction, NorleZo.Fiscalisation.Implementation.Canada.Batch.TransactionPayloadWrapper? batch, FiscalClient fiscalClient, ClientConfigurationCanada clientConfigurationCanada, string deviceIdentifier, out CommunicationsErrorResponse error)
    {
        // This check sits outside the try, so the ArgumentNullException reaches the caller instead
        // of becoming an error value.
        if (canadaTransaction == null && batch == null)
        {
            throw new ArgumentNullException("You have to send either a transaction or a batch");
        }

        try
        {
            error = null;
            
            // The signature headers come from one transaction. For a batch, the CurrentTransaction
            // inside its RequestTransaction supplies them.
            Canada.Model.Transaction? transactionUsedForHeader = canadaTransaction;
            if (batch != null)
            {
                transactionUsedForHeader = batch.RequestTransaction.CurrentTransaction;
            }

            // A single transaction is wrapped with TransactionLot set to null, so the service
            // receives the same JSON structure as for a batch.
            string jsonTransaction = batch != null ? 
                Newtonsoft.Json.JsonConvert.SerializeObject(batch) : 
                Newtonsoft.Json.JsonConvert.SerializeObject(new NorleZo.Fiscalisation.Implementation.Canada.Batch.TransactionPayloadWrapper 
                { 
                    RequestTransaction = new NorleZo.Fiscalisation.Implementation.Canada.Batch.RequestTransaction 
                    { 
                        CurrentTransaction = canadaTransaction!, 
                        TransactionLot = null 
                    }
                });

            // With no document and no test case number, _GetHTTPHeaders falls back to the default
            // CASESSAI value.
            Document? document = null;

            List<KeyValuePair<string, string>> httpHeaders = _GetHTTPHeaders(document, fiscalClient, clientConfigurationCanada, deviceIdentifier);
            httpHeaders.Add(new KeyValuePair<string, string>("NOTPS", clientConfigurationCanada.GstNumberUser));
            httpHeaders.Add(new KeyValuePair<string, string>("NOTVQ", clientConfigurationCanada.QstNumberUser));
            
            // The null-forgiving operators assume the header transaction carries a signature and
            // thumbprint. If either is missing, the NullReferenceException is caught below and
            // becomes error code -1.
            httpHeaders.Add(new KeyValuePair<string, string>("SIGNATRANSM", transactionUsedForHeader!.SrsSignatures!.Signature));
            httpHeaders.Add(new KeyValuePair<string, string>("EMPRCERTIFTRANSM", transactionUsedForHeader.SrsCertificateThumbprint!));
            
            var response = UtilesJSON.SendJson(new WebSrmUrls(_isTest, _isCertification).UrlTransactions, httpHeaders, jsonTransaction, _certificateSev.SerialNumber, GetConnectionTimeoutMs(), _iTrustedCertificateStore, _logger);

            // Checks run in order: status 500 or above returns the body as is, status 300 to 499
            // returns the body or an empty string, and a transport exception with a lower status
            // also returns the body or an empty string.
            if (response.StatusCode >= 500)
            {
                error = new CommunicationsErrorResponse
                {
                    StatusCode = response.StatusCode,
                    Error = response.StatusDescription
                };
                _logger.LogError($"WebSrmConnector: Error while sending data: {error}");
                return response.ResponseJsonWEBSRM;
            }
            else if (response.StatusCode >= 300)
            {
                error = new CommunicationsErrorResponse
                {
                    StatusCode = response.StatusCode,
                    Error = response.StatusDescription
                };
                _logger.LogError($"WebSrmConnector: Error while sending data: {error}");
                return !string.IsNullOrEmpty(response.ResponseJsonWEBSRM) ? response.ResponseJsonWEBSRM : "";
            }
            else if (response.ResponseExceptionWEBSRM != null)
            {
                // Reached only when the status is below 300 but SendJson recorded an exception, so
                // the exception message becomes the error text.
                error = new CommunicationsErrorResponse
                {
                    StatusCode = response.StatusCode,
                    Error = response.ResponseExceptionWEBSRM.Message
                };
                _logger.LogError($"WebSrmConnector: Error while sending data: {error}");
                return !string.IsNullOrEmpty(response.ResponseJsonWEBSRM) ? response.ResponseJsonWEBSRM : "";
            }
            return response.ResponseJsonWEBSRM;

        }
        catch (Exception ex)
        {
            // Any exception after the argument check is turned into StatusCode -1 with the
            // exception message, and an empty string is returned.
            _logger.LogError(ex, "Exception.");
            error = new CommunicationsErrorResponse { StatusCode = -1, Error = ex.Message };
            return "";
        }
    }

    /// <summary>
    /// Sends one transaction. Passing null here makes both payloads null, so the shared method
    /// throws ArgumentNullException.
    /// </summary>
    public string SendTransactionWithoutProcessing(Canada.Model.Transaction? canadaTransaction, FiscalClient fiscalClient, ClientConfigurationCanada clientConfigurationCanada, string deviceIdentifier, out CommunicationsErrorResponse error) =>
        SendTransactionWithoutProcessing(canadaTransaction, (NorleZo.Fiscalisation.Implementation.Canada.Batch.TransactionPayloadWrapper?)null, fiscalClient, clientConfigurationCanada, deviceIdentifier, out error);
    
    /// <summary>
    /// Sends a batch. A null batch throws ArgumentNullException in the same way.
    /// </summary>
    public string SendTransactionWithoutProcessing(NorleZo.Fiscalisation.Implementation.Canada.Batch.TransactionPayloadWrapper? batch, FiscalClient fiscalClient, ClientConfigurationCanada clientConfigurationCanada, string deviceIdentifier, out CommunicationsErrorResponse error) =>
        SendTransactionWithoutProcessing((Canada.Model.Transaction?)null, batch, fiscalClient, clientConfigurationCanada, deviceIdentifier, out error);

    /// <summary>
    /// Signs the user report with the device certificate and sends it to the document URL. Unlike
    /// the other public methods it has no try/catch, so transport and parsing exceptions reach the
    /// caller directly.
    /// </summary>
    internal void SendUserReport(DocumentRUT docRUT,
        FiscalClient fiscalClient, ClientConfigurationCanada clientConfigurationCanada, string? testCaseNumber = null)
    {
        // Compute signature with the entire doc RUT
        byte[] signatureCollecteurValue = UtilesECDSA.GetSignature(docRUT.GetDocumentConcateneSignature(), _certificateSev);

        // Replace signature field with the real signature
        docRUT.SI = Convert.ToBase64String(signatureCollecteurValue);
        // Order matters here: the signature is computed over the report before SI is set, and the
        // JSON is built only after SI is set. Building it earlier would send the report without
        // its signature.
        string jsonDocRUT = UtilesJSON.GetJsonDocument(ValeursPossibles.TypDoc.RUT, docRUT.GetDocumentConcateneJSonRequest());

        // Debug
        _logger.LogInformation("Json: {Json}", UtilesJSON.IndentJson(jsonDocRUT));

        // No document is passed, so CASESSAI comes from testCaseNumber or falls back to the
        // default.
        List<KeyValuePair<string, string>> httpHeaders = _GetHTTPHeaders(null, fiscalClient, clientConfigurationCanada, clientConfigurationCanada.DeviceIdentifier, testCaseNumber);
        // The tax number headers come from the report itself, while
        // SendTransactionWithoutProcessing takes them from configuration.
        httpHeaders.Add(new KeyValuePair<string, string>("NOTPS", docRUT.RT));
        httpHeaders.Add(new KeyValuePair<string, string>("NOTVQ", docRUT.TQ));
        
        // Send
        var response = UtilesJSON.SendJson(new WebSrmUrls(_isTest, _isCertification).UrlDocument, httpHeaders, jsonDocRUT, _certificateSev.SerialNumber, GetConnectionTimeoutMs(), _iTrustedCertificateStore, _logger);

        // Parse the response
        ResponseDocument responseDocument = UtilesJSON.ParseResponseDocument(response.ResponseJsonWEBSRM);

        // Check the response
        if (responseDocument.LstErreurs.Count > 0)
        {
            _logger.LogError("Error during sending user report: {StatusCode}", response.StatusCode);

            var extendedErrorLogging = UtilesJSON.ExtendedErrorLogging(responseDocument.LstErreurs, _logger);
            throw new ValidationException("Error during sending user report: " + response.StatusCode + (!string.IsNullOrEmpty(extendedErrorLogging) ? " / message from RQ: " + extendedErrorLogging : ""));
        }

        _logger.LogInformation("Next test case : {ResponseDocumentCasEssai}", responseDocument.CasEssai);
        _logger.LogInformation("Document number : {ResponseDocumentNoDoc}", responseDocument.NoDoc);
    }

    /// <summary>
    /// Builds the common headers in a fixed order. Each header is added only if its
    /// UtilesValidation check accepts the value, so an invalid value is left out silently rather
    /// than raising an error. Callers then append their own extra headers to the returned list.
    /// </summary>
    private List<KeyValuePair<string, string>> _GetHTTPHeaders(Document? document, FiscalClient fiscalClient, ClientConfigurationCanada clientConfigurationCanada, string deviceIdentifier,
        string? testCaseNumber = null)
    {
        var httpHeaders = new List<KeyValuePair<string, string>>();

        try
        {
            // APPRLINIT is always the SEV constant, and ENVIRN follows GetEnvironment.
            string envirn = GetEnvironment();
            string apprlInit = ValeursPossibles.ApprlInit.SEV;

            if (UtilesValidation.ValiderENVIRN(envirn))
            {
                httpHeaders.Add(new KeyValuePair<string, string>("ENVIRN", envirn));
            }

            // Precedence: an explicit testCaseNumber, then the document's TestCaseNumber, then
            // "000.000". For example, testCaseNumber null with a null document yields "000.000".
            string caseNumber = !string.IsNullOrEmpty(testCaseNumber) ? testCaseNumber : !string.IsNullOrEmpty(document?.TestCaseNumber) ? document.TestCaseNumber : "000.000";

            if (UtilesValidation.ValiderCASESSAI(caseNumber))
            {
                httpHeaders.Add(new KeyValuePair<string, string>("CASESSAI", caseNumber));
            }

            if (UtilesValidation.ValiderAPPRLINIT(apprlInit))
            {
                httpHeaders.Add(new KeyValuePair<string, string>("APPRLINIT", apprlInit));
            }

            // IDAPPRL comes from the caller's argument rather than from configuration, so
            // enrolment can send its fixed identifier.
            if (UtilesValidation.ValiderIDAPPRL(deviceIdentifier))
            {
                httpHeaders.Add(new KeyValuePair<string, string>("IDAPPRL", deviceIdentifier));
            }

            if (UtilesValidation.ValiderIDSEV(clientConfigurationCanada.SrsId))
            {
                httpHeaders.Add(new KeyValuePair<string, string>("IDSEV", clientConfigurationCanada.SrsId!));
            }
            // If ApplicationVersionId is null or empty, the sixteen-zero default is sent as
            // IDVERSI.
            string idApprl = !string.IsNullOrEmpty(clientConfigurationCanada?.ApplicationVersionId) ? clientConfigurationCanada.ApplicationVersionId : "0000000000000000";

            if (UtilesValidation.ValiderIDVERSI(idApprl)) // Empty string to send the 0000 default value
            {
                httpHeaders.Add(new KeyValuePair<string, string>("IDVERSI", idApprl));
            }

            if (UtilesValidation.ValiderCODCERTIF(clientConfigurationCanada.CertificationCode))
            {
                httpHeaders.Add(new KeyValuePair<string, string>("CODCERTIF", clientConfigurationCanada.CertificationCode));
            }

            if (UtilesValidation.ValiderIDPARTN(clientConfigurationCanada.RqPartnerId))
            {
                httpHeaders.Add(new KeyValuePair<string, string>("IDPARTN", clientConfigurationCanada.RqPartnerId));
            }
            // A missing cash register, software or version gives "N/A", and a missing
            // ApplicationVersionPrevious below gives "0".
            string versi = !string.IsNullOrEmpty(fiscalClient?.CashRegister?.Software?.Version) ? fiscalClient.CashRegister.Software.Version : "N/A";

            if (UtilesValidation.ValiderVERSI(versi))
            {
                httpHeaders.Add(new KeyValuePair<string, string>("VERSI", versi));
            }
            string versiparn = !string.IsNullOrEmpty(clientConfigurationCanada?.ApplicationVersionPrevious) ? clientConfigurationCanada.ApplicationVersionPrevious : "0";

            if (UtilesValidation.ValiderVERSIPARN(versiparn))
            {
                httpHeaders.Add(new KeyValuePair<string, string>("VERSIPARN", versiparn));
            }
        }
        catch (FormatException ex)
        {
            _logger.LogError(ex, "Format exception.");
            throw;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Exception.");
            throw;
        }

        return httpHeaders;
    }

    /// <summary>
    /// Certification takes precedence: _isCertification true gives ESSAI whatever _isTest is.
    /// Otherwise _isTest true gives DEV and false gives PROD.
    /// </summary>
    private string GetEnvironment()
    {
        if (!_isCertification)
        {
            if (!_isTest)
            {
                return ValeursPossibles.Envirn.PROD;
            }

            return ValeursPossibles.Envirn.DEV;
        }
        return ValeursPossibles.Envirn.ESSAI;
    }

    /// <summary>
    /// A null timeout uses DefaultConnectionTimeoutMs. Any configured value below
    /// MinConnectionTimeoutMs is raised to that minimum, and larger values pass through unchanged.
    /// </summary>
    private int GetConnectionTimeoutMs()
    {
        if (!_connectionTimeoutMs.HasValue) return Constants.Constants.DefaultConnectionTimeoutMs;
        return _connectionTimeoutMs >= Constants.Constants.MinConnectionTimeoutMs ? _connectionTimeoutMs.Value : Constants.Constants.MinConnectionTimeoutMs; 
    }

    /// <summary>
    /// Builds the CSR subject as semicolon-separated key=value pairs. Province and country are
    /// fixed to QC and CA, and OU falls back to _SRSCertificatUserFriendlyName.
    /// </summary>
    private string GetCertificateSubject(ClientConfigurationCanada clientConfigurationCanada,
        string noQstUser, string noDossFo, string sectactv, string codauth, string? friendlyName = null)
    {
        // Numéro du SRS enregistré avec Qc
        string cn = clientConfigurationCanada.OperatorIdentificationNumber;
        // Numéro d'identification du modèle de SRS
        string o = sectactv + "-" + codauth;
        // NoTVQ
        string sn = noQstUser;
        // Nom de l'institution et le modèle+version du SRS
        string ou = friendlyName ?? _SRSCertificatUserFriendlyName;
        // NoDossFo
        string gn = noDossFo;
        // Fuseau horaire du lieu où est exploité le SRS
        string l = clientConfigurationCanada.LocationTimeZone.Replace("-4:00", "-04:00").Replace("-5:00", "-05:00");
        // Province où est exploité le SRS
        string s = "QC";
        // Pays où est exploité le SRS
        string c = "CA";
        // The time zone was padded just above: a LocationTimeZone of "UTC-5:00" becomes
        // "UTC-05:00", while an already padded "-05:00" does not contain "-5:00" and stays as is.
        var subject = new System.Text.StringBuilder();
        subject.AppendFormat("CN={0};O={1};SN={2};OU={3};GN={4};L={5};S={6};C={7}", cn, o, ou, sn, gn, l, s, c);
        return subject.ToString();
    }
}
