/*
 * Wraps a generated WCF client in three synchronous calls, each keyed by a cash register
 * registration number and ID: register a security module certificate with its symmetric keys and
 * encrypted settings, update them, and fetch a settings cryptogram. The base class builds the
 * client once in the constructor, from the security-module endpoint store and the supplied
 * certificate, and every method reuses it. All three calls handle failure the same way: an OK
 * reply returns its payload; any exception from the call or from reading the reply is wrapped in
 * an InvalidOperationException; and a non-OK reply throws one that includes the status and the
 * text from GetErrorFromResponse.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.iEka.CashRegisterDataManagementSMService;
using NorleZo.Fiscalisation.Model.Helper;
using System;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka
{
    public class CashRegisterDataManagementConnector : IekaConnectorBase<CashRegisterDataManagementSMWebServiceClient, CashRegisterDataManagementSMWebService>
    {
        /// <summary>
        /// Passes the security-module endpoint store to the base, which checks the certificate and
        /// the store and builds ServiceClient before this body runs, so a null certificate throws
        /// ArgumentNullException here.
        /// </summary>
        public CashRegisterDataManagementConnector(bool isTest, X509Certificate2 certificate) : base(CashRegisterSecurityModuleService, isTest, certificate)
        {

        }

        /// <summary>
        /// Sends the certificate and the four key and signature arrays unchanged, nests the
        /// encrypted settings and their signature in one SecurityModuleSettings object, and returns
        /// the certificate ID from the reply together with its settings cryptogram.
        /// </summary>
        public (string certificateId, SettingsCryptogram settingsCryptogram) RegisterSecurityModuleCertificate(string cashRegisterRegistrationNo, string cashRegisterRegistrationID, byte[] certificate,
            byte[] symmetricKeyReceiptDocuments, byte[] symmetricKeyReceiptDocumentsSignature, byte[] symmetricKeyFiscalPreOrderDocument,
            byte[] symmetricKeyFiscalPreOrderDocumentSignature, byte[] securityModuleEncryptedSettings, byte[] securityModuleSettingsSignature)
        {
            // Declared outside the try so the throw after the catch can still read the reply's
            // status and error.
            RegisterSecurityModuleCertificateResponse response = null;

            try
            {
                response = ServiceClient.RegisterSecurityModuleCertificate(
                    new RegisterSecurityModuleCertificateRequest
                    {
                        cashRegisterRegistrationNo = cashRegisterRegistrationNo,
                        cashRegisterRegistrationID = cashRegisterRegistrationID,
                        securityModuleCertificate = certificate,
                        symmetricKeyReceiptDocuments = symmetricKeyReceiptDocuments,
                        symmetricKeyReceiptDocumentsSignature = symmetricKeyReceiptDocumentsSignature,
                        symmetricKeyFiscalPreOrderDocument = symmetricKeyFiscalPreOrderDocument,
                        symmetricKeyFiscalPreOrderDocumentSignature = symmetricKeyFiscalPreOrderDocumentSignature,
                        securityModuleSettings = new SecurityModuleSettings
                        {
                            settings = securityModuleEncryptedSettings,
                            settingsSignature = securityModuleSettingsSignature
                        }
                    });

                // A null reply makes this access throw NullReferenceException, which the catch
                // below wraps; a non-OK status skips the return and falls through to the throw
                // after the catch.
                if (response.status == OperationStatus.OK)
                {
                    return (response.certID, response.settingsCryptogram);
                }
            }
            catch (Exception e)
            {
                // Transport failures, service faults and null replies all end up here, with the
                // original exception kept as InnerException.
                throw new InvalidOperationException("RegisterSecurityModuleCertificate failed!", e);
            }

            // Reached only when a reply arrived with a non-OK status; for example, error code 17
            // with one description "bad key" makes the message end in "and iEka Error - Error
            // Code: 17 Descriptions: bad key;".
            throw new InvalidOperationException($"RegisterSecurityModuleCertificate failed with Status: {response?.status} and {GetErrorFromResponse(response?.error)}");
        }

        /// <summary>
        /// Builds the same request shape and handles errors like RegisterSecurityModuleCertificate
        /// but calls the update operation; the parameter is spelled cashRegisterRegistrationId here
        /// yet fills the same cashRegisterRegistrationID field.
        /// </summary>
        public (string certificateId, SettingsCryptogram settingsCryptogram) UpdateSecurityModuleCertificate(string cashRegisterRegistrationNo, string cashRegisterRegistrationId, byte[] certificate,
            byte[] symmetricKeyReceiptDocuments, byte[] symmetricKeyReceiptDocumentsSignature, byte[] symmetricKeyFiscalPreOrderDocument,
            byte[] symmetricKeyFiscalPreOrderDocumentSignature, byte[] securityModuleEncryptedSettings, byte[] securityModuleSettingsSignature)
        {
            UpdateSecurityModuleCertificateResponse response = null;

            try
            {
                response = ServiceClient.UpdateSecurityModuleCertificate(
                    new UpdateSecurityModuleCertificateRequest
                    {
                        cashRegisterRegistrationNo = cashRegisterRegistrationNo,
                        cashRegisterRegistrationID = cashRegisterRegistrationId,
                        securityModuleCertificate = certificate,
                        symmetricKeyReceiptDocuments = symmetricKeyReceiptDocuments,
                        symmetricKeyReceiptDocumentsSignature = symmetricKeyReceiptDocumentsSignature,
                        symmetricKeyFiscalPreOrderDocument = symmetricKeyFiscalPreOrderDocument,
                        symmetricKeyFiscalPreOrderDocumentSignature = symmetricKeyFiscalPreOrderDocumentSignature,
                        securityModuleSettings = new SecurityModuleSettings
                        {
                            settings = securityModuleEncryptedSettings,
                            settingsSignature = securityModuleSettingsSignature
                        }
                    });

                if (response.status == OperationStatus.OK)
                {
                    return (response.certID, response.settingsCryptogram);
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("UpdateSecurityModuleCertificate failed!", e);
            }

            throw new InvalidOperationException($"UpdateSecurityModuleCertificate failed with Status: {response?.status} and {GetErrorFromResponse(response?.error)}");
        }

        /// <summary>
        /// Sends only the two registration identifiers and returns just the cryptogram, with the
        /// same OK, wrap and throw pattern as the certificate calls.
        /// </summary>
        public SettingsCryptogram GetSettingsCryptogram(string cashRegisterRegistrationNo, string cashRegisterRegistrationId)
        {
            GetSettingsCryptogramResponse response = null;

            try
            {
                response = ServiceClient.GetSettingsCryptogram(new GetSettingsCryptogramRequest { cashRegisterRegistrationID = cashRegisterRegistrationId, cashRegisterRegistrationNo = cashRegisterRegistrationNo });

                if (response.status == OperationStatus.OK)
                {
                    return response.settingsCryptogram;
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("GetSettingsCryptogram failed!", e);
            }

            throw new InvalidOperationException($"GetSettingsCryptogram failed with Status: {response?.status} and {GetErrorFromResponse(response?.error)}");
        }

        /// <summary>
        /// Turns this service's single Error into one line of text; a null error gives an empty
        /// string, so the failure message then ends in "and " with nothing after it.
        /// </summary>
        private static string GetErrorFromResponse(Error error)
        {
            if (error == null)
            {
                return string.Empty;
            }

            var errorMessage = new System.Text.StringBuilder();

            errorMessage.Append($"iEka Error - Error Code: " + error.errorCode);

            // Descriptions is checked with Count here, unlike the uploader's array; if it is null
            // or empty, only the error code appears.
            if (error.descriptions != null && error.descriptions.Count > 0)
            {
                errorMessage.Append($" Descriptions:");

                foreach (var description in error.descriptions)
                {
                    // Each description adds " text;", so two descriptions "a" and "b" produce "
                    // Descriptions: a; b;".
                    errorMessage.Append(" " + description.errorMessage + ";");
                }
            }

            return errorMessage.ToString();
        }
    }
}
