/*
 * Connects the Lithuanian fiscal flow to the i.EKA web services and to the security module. A
 * transport certificate, looked up by serial number, is used to build new uploader or
 * data-management connectors. Documents are serialized to XML and submitted, and the processing
 * state of a request can be polled. Whenever i.EKA hands back a settings cryptogram, it is written
 * to a single cached security-module proxy. Any security-module error code other than OK is logged
 * and thrown, which stops the operation.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using NorleZo.Fiscalisation.Implementation.Lithuania.iEka;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams;
using NorleZo.Fiscalisation.Implementation.Lithuania.Communication;
using System.Security.Cryptography.X509Certificates;
using NorleZo.Fiscalisation.Signing;

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    internal class iEkaUtilityService
    {
        /// <summary>
        /// Static, so every instance of this service shares the lock even though each instance
        /// caches its own proxy; proxy creation is serialized across all instances.
        /// </summary>
        private static readonly object _smMethodCallProxyLock = new object();

        /// <summary>
        /// Set on the first successful GetSecurityModuleProxy call and reused after that; nothing
        /// in this class clears it.
        /// </summary>
        private SmMethodCallProxy _smMethodCallProxy;
        private readonly ITrustedCertificateStore _trustedCertificateStore;
        private readonly ClientConfigurationLithuania _clientConfigurationLithuania;
        private ILogger _logger;

        public iEkaUtilityService(ILogger logger, ClientConfigurationLithuania clientConfigurationLithuania, ITrustedCertificateStore trustedCertificateStore)
        {
            _clientConfigurationLithuania = clientConfigurationLithuania;
            _trustedCertificateStore = trustedCertificateStore;
            _logger = logger;
        }


        /// <summary>
        /// The proxy is created only while none is cached, so both flags matter only until creation
        /// succeeds; later calls get the cached proxy whatever they pass. The module is chosen by
        /// the terminal parameter's identification number.
        /// </summary>
        internal SmMethodCallProxy GetSecurityModuleProxy(bool useNewAvailableStickIfNotFound = false, bool returnExistingIfAlreadyInUse = false)
        {
            lock (_smMethodCallProxyLock)
            {
                if (_smMethodCallProxy == null)
                {
                    _smMethodCallProxy = SmMethodCallProxy.CreateSmMethodCallProxyForSecurityModule(_clientConfigurationLithuania.LithuaniaTerminalParameter.SecurityModuleIdentificationNo, useNewAvailableStickIfNotFound, returnExistingIfAlreadyInUse);
                }
                // Creation can yield null; then nothing is cached, so the next call tries again,
                // and this call throws a bilingual message.
                if (_smMethodCallProxy == null)
                {
                    throw new InvalidOperationException("Lost connection with the security module! Stop the cash register, check the connection between the security module and the cash register, and try again! / Prarastas ryšys su saugumo moduliu! Sustabdykite kasos aparatą, patikrinkite saugumo modulio ryšį su kasos aparatu ir bandykite dar kartą!");
                }
                return _smMethodCallProxy;
            }
        }

        /// <summary>
        /// Asks the data-management service for the cryptogram that matches this register's
        /// registration number and ID, and loads it into the security module. A null response
        /// leaves the module untouched.
        /// </summary>
        internal void RefreshCryptogram()
        {
            var iEkaConnector = GetIekaDataManagementConnector();
            var ResponseCrypto = iEkaConnector.GetSettingsCryptogram(_clientConfigurationLithuania.CashRegisterRegistrationNo, _clientConfigurationLithuania.CashRegisterRegistrationId);
            if (ResponseCrypto != null)
            {
                var smMethodCallProxy = GetSecurityModuleProxy(false);
                // Cryptogram and signature are passed with the DER encoding code; a non-OK answer
                // throws through CheckAndLogStickError.
                SmResponse<ByteAnswerData> smResponse = smMethodCallProxy.SetSettingsCrypto(EncodingFormatCode.Der, ResponseCrypto.settingsCryptogram, ResponseCrypto.settingsCryptogramSignature, 0);
                CheckAndLogStickError(smResponse.AnswerData.Error, "SetSettingsCrypto of receipt to security module failed");
            }
        }

        /// <summary>
        /// Each call looks the certificate up again and returns a new connector; none is cached.
        /// </summary>
        internal CashRegisterDataManagementConnector GetIekaDataManagementConnector()
        {
            X509Certificate2 transportCertificate = GetTransportCertificate();
            return new CashRegisterDataManagementConnector(true, transportCertificate);
        }

        internal CashRegisterUploaderConnector GetIekaCashRegisterUploaderConnector()
        {
            X509Certificate2 transportCertificate = GetTransportCertificate();
            return new CashRegisterUploaderConnector(true, transportCertificate);
        }

        /// <summary>
        /// A null collection and an empty one both end in the exception below; with several matches
        /// the first one is used.
        /// </summary>
        internal X509Certificate2 GetTransportCertificate()
        {
            X509Certificate2Collection certificateBySerialNumber = _trustedCertificateStore.GetCertificateBySerialNumber(_clientConfigurationLithuania.TransportCertificateSerialNumber, false);
            X509Certificate2? X509Certificate2 = certificateBySerialNumber?.FirstOrDefault();
            if (X509Certificate2 == null)
            {
                throw new InvalidOperationException("Failed to get transport certificate from store.");
            }

            return X509Certificate2;
        }

        /// <summary>
        /// Any code other than OK is logged with its value and then thrown as a plain
        /// exception, which ends the current operation.
        /// </summary>
        internal void CheckAndLogStickError(LithuaniaSecurityModuleErrorCode errorCode, string errorText)
        {
            // The log line carries the code, but the thrown text does not, e.g. "SetSettingsCrypto
            // of receipt to security module failed!".
            if (errorCode != LithuaniaSecurityModuleErrorCode.OK)
            {
                _logger.LogError($"{errorText} with errorCode ({errorCode})");
                throw new Exception(errorText + "!");
            }
        }

        /// <summary>
        /// Polls i.EKA for one request number. While the request is still waiting it returns early.
        /// Otherwise it gathers the reported errors, loads any returned cryptogram into the module,
        /// and copies the raw state fields into the result.
        /// </summary>
        internal ResponseProcessResult GetResponseFromIeka(string iekaRequestNr)
        {
            ResponseProcessResult responseProcessResult = new ResponseProcessResult() { ResponseWasError = false, ResponseNotYetAvailable = false };
            string errorText = string.Empty;

            // An empty string is rejected here as well as null, both with ArgumentNullException.
            if (string.IsNullOrEmpty(iekaRequestNr))
            {
                throw new ArgumentNullException("iekaRequestNr");
            }

            var iEkaConnector = GetIekaCashRegisterUploaderConnector();

            var result = iEkaConnector.CheckState(iekaRequestNr);

            // The early return sets only the not-yet-available flag and ErrorText; the state
            // fields stay unset and no cryptogram is applied.
            if (result.Item1.state == iEka.CashRegisterUploaderService.State.WaitingForProcessing)
            {
                responseProcessResult.ResponseNotYetAvailable = true;
                responseProcessResult.ErrorText = "waiting for processing at iEKA";
                return responseProcessResult;
            }


            // Each error line uses the description at index 1, so every error must carry at least
            // two descriptions. Two errors give two newline-terminated lines, and ResponseWasError
            // becomes true.
            if (result.Item2 != null && result.Item2.Count > 0)
            {
                foreach (var error in result.Item2)
                {
                    errorText += $"ErrorCode: {error.errorCode}, Message: {error.descriptions[1].description}\n";
                    _logger.LogError("ErrorCode: {ErrorCode}, Message: {Message}", error.errorCode, error.descriptions[1].description);
                }
                responseProcessResult.ResponseWasError = true;
            }
            else
            {
                errorText = "success";
            }
            
            // The cryptogram is applied even when errors were reported; a module failure throws
            // here, so no result is returned.
            if (result.Item3 != null)
            {
                var smMethodCallProxy = GetSecurityModuleProxy(false);
                SmResponse<ByteAnswerData> smResponse = smMethodCallProxy.SetSettingsCrypto(EncodingFormatCode.Der, result.Item3.settingsCryptogram, result.Item3.settingsCryptogramSignature, 0);
                CheckAndLogStickError(smResponse.AnswerData.Error, "SetSettingsCrypto of receipt to security module failed");
            }


            // The raw fields from the state answer are copied alongside the summary text so
            // callers can inspect per-document statuses.
            responseProcessResult.ErrorText = errorText;
            responseProcessResult.OperationStatus = result.Item1.operationStatus;
            responseProcessResult.Errors = result.Item1.errors;
            responseProcessResult.State = result.Item1.state;
            responseProcessResult.StateErrors = result.Item1.stateErrors;
            responseProcessResult.StateDate = result.Item1.stateDate;
            responseProcessResult.DocumentsStatuses = result.Item1.documentsStatuses;

            return responseProcessResult;

        }

        /// <summary>
        /// Builds one XML payload. If firstZReport is given, only it is serialized and sent as a
        /// fiscal day, and client and iekaDocuments go unused. Otherwise the documents are wrapped
        /// in a package with a header and submitted. Returns the request ID and the registration
        /// number.
        /// </summary>
        internal (string, string) SendIekaDocuments(Configuration.FiscalClient client, Model.Document[] iekaDocuments, Model.FiscalDayDocument firstZReport, string iekaRequestNr)
        {
            // The proxy is fetched before serializing or sending, so a missing security module
            // throws before anything reaches i.EKA.
            var smMethodCallProxy = GetSecurityModuleProxy(false);
            using (StringWriter textWriter = new Utf8StringWriter())
            {
                if (firstZReport != null)
                {
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Model.FiscalDayDocument));
                    serializer.Serialize(textWriter, firstZReport);
                }
                else
                {
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Model.PackageDocuments));
                    Model.PackageDocuments packageDocuments = new Model.PackageDocuments();
                    packageDocuments.packageHeader = GetIekaPackageHeader(client, _clientConfigurationLithuania);
                    packageDocuments.documents = iekaDocuments;
                    serializer.Serialize(textWriter, packageDocuments);
                }
                var xmlString = textWriter.ToString();
                textWriter.Close();

                // The serialized text is re-encoded as UTF-8 bytes, which is the form both submit
                // calls take.
                var stringBytes = Encoding.UTF8.GetBytes(xmlString);
                var iEkaConnector = GetIekaCashRegisterUploaderConnector();
                string iekaRequestID;
                string registrationNo;
                iEka.CashRegisterUploaderService.SettingsCryptogram settingsCryptogram;
                // The same branch condition as during serialization picks the matching endpoint,
                // so the payload type and the endpoint always agree.
                if (firstZReport != null)
                {
                    (iekaRequestID, registrationNo, settingsCryptogram) = iEkaConnector.SubmitFiscalDay(stringBytes, iekaRequestNr);
                }
                else
                {
                    (iekaRequestID, registrationNo, settingsCryptogram) = iEkaConnector.SubmitDocuments(stringBytes, iekaRequestNr);
                }

                // A cryptogram returned by the submission is loaded immediately; a module error
                // throws, and the request ID is then never returned to the caller.
                if (settingsCryptogram != null)
                {
                    SmResponse<ByteAnswerData> smResponse = smMethodCallProxy.SetSettingsCrypto(EncodingFormatCode.Der, settingsCryptogram.settingsCryptogram, settingsCryptogram.settingsCryptogramSignature, 0);
                    CheckAndLogStickError(smResponse.AnswerData.Error, "SetSettingsCrypto of receipt to security module failed");
                }

                return (iekaRequestID, registrationNo);
            }
        }

        /// <summary>
        /// Fills the package header from the configuration and the client. The file version is a
        /// fixed string.
        /// </summary>
        public static Model.PackageHeader GetIekaPackageHeader(Configuration.FiscalClient client, ClientConfigurationLithuania clientConfig)
        {
            // VATRegistrationNumber is kept only when it starts with "LT", checked
            // case-insensitively via ToUpper. For example, "lt123" stays "lt123" in its original
            // case, while "DE123" becomes null.
            var packageHeader = new Model.PackageHeader()
            {
                certID = clientConfig.IekaSecurityModuleCertificateId,
                cashRegisterRegistrationNo = clientConfig.CashRegisterRegistrationNo,
                securityModuleRegistrationNo = clientConfig.SecurityModuleRegistrationNo,
                fileVersion = "i.EKA SM 1.2.",
                softwareCompanyName = client.CashRegister.Software.SoftwareCompany,
                softwareName = client.CashRegister.Software.Brand,
                softwareVersion = client.CashRegister.Software.Version,
                registrationNumber = client.CompanyBusinessIdenticationNumber,
                VATRegistrationNumber = (client.CompanyVatNumber.ToUpper().StartsWith("LT") ? client.CompanyVatNumber : null)
            };
            return packageHeader;
        }


    }
}
