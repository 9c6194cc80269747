/*
 * Handles setup of a Lithuanian cash register and its security module through a cloud connector.
 * It registers the terminal, stores or renews the transport certificate, writes registration,
 * owner and version parameters to the module, and installs the module's certificates. For the
 * module's own certificate, the module creates the signing request, the cloud signs it, and the
 * result is set and activated. ClientConfiguration is the shared state: registration fills its
 * numbers, _StoreNewTransportCertificate persists it, and the module setup methods read those
 * numbers back. It also files an initial Z report into the authcom done folder as a zip and JSON
 * pair, then offers both files for cloud upload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Lithuania;

/// <summary>
/// Represents a connector to a Lithuania trusted module unit
/// </summary>
public sealed partial class TrustedFiscalModuleLithuania
    : TrustedFiscalModuleImplementationBase<ClientConfigurationLithuania, LithuaniaFiscalisationRequiredAttribute, LithuaniaFiscalProperties>, IDisposable
{
    /// <summary>
    /// Writes a Z report as if it had already gone through authority communication. A zip holding
    /// the wrapped report and a JSON with a success answer are written side by side in the current
    /// UTC year's done folder. iekaRequestNr must be a GUID string; otherwise Guid.Parse throws
    /// after the folder is created but before any file is written.
    /// </summary>
    private void _SaveInitialZReportToAuthcomDoneFolder(
        object zReport, Guid documentGuid, string iekaRequestNr,
        string trackingNumber, string requestNumber)
    {
        var clientStoragePath = GetClientStoragePath();
        var currentYear = DateTime.UtcNow.Year.ToString();
        var doneDirectory = Path.Combine(
            clientStoragePath, "authcom",
            Shared.Communication.FileStorage.FiscalStatusFolderNames.DoneFolder(currentYear));

        // CreateDirectory does nothing when the folder already exists, so repeated calls in the
        // same year reuse it.
        Directory.CreateDirectory(doneDirectory);

        // The report is wrapped with a ZReport document type and no item type. The wrapper is
        // serialized into transferJson, and that string is then serialized again inside the outer
        // transfer object, so the zip entry holds JSON that contains a JSON string.
        var transferData = new Implementation.Lithuania.iEka.IekaAuthorityCommunicationTransferData
        {
            IekaDocumentType = Implementation.Lithuania.Model.IekaDocumentType.ZReport,
            IekaItemType = null,
            IekaDocument = zReport
        };
        var transferJson = JsonConvert.SerializeObject(transferData);
        var communicationData = new Shared.Communication.Model.AuthorityCommunicationTransferData(transferJson);

        // The same instant is used for the file name and for EntityDateTime in the done answer, so
        // both files describe one completion time.
        var completionTime = DateTimeOffset.UtcNow;
        // The format gives 17 digits (year down to milliseconds). With the D-formatted request
        // GUID, the name becomes "<17 digits>_<8-4-4-4-12 guid>.zip".
        var timestamp = completionTime.ToString("yyyyMMddHHmmssfff");
        var requestGuid = Guid.Parse(iekaRequestNr);

        // Create zip file with document name, timestamp and request guid
        var zipFileName = $"{timestamp}_{requestGuid:D}{".zip"}";
        var zipFilePath = Path.Combine(doneDirectory, zipFileName);

        // Write transfer data
        var transferDataJson = JsonConvert.SerializeObject(communicationData);
        // The catch only rethrows. A failure while creating or writing the zip stops the method
        // before the done JSON is written or either file is uploaded.
        try
        {
            // FileMode.Create replaces a file of the same name. The using declarations are
            // disposed in reverse order at the end of the try block: the writer flushes, the entry
            // closes, and the archive writes its directory. The zip is therefore complete before
            // the JSON beside it is written or the upload copies it.
            using var zipStream = new FileStream(zipFilePath, FileMode.Create, FileAccess.Write);
            using var zipArchive = new System.IO.Compression.ZipArchive(zipStream, System.IO.Compression.ZipArchiveMode.Create, false, System.Text.Encoding.UTF8);

            // The single entry is named after the document GUID with a .raw extension, not after
            // the request GUID used in the zip's name.
            var entryName = $"{documentGuid:D}{".raw"}";
            var zipEntry = zipArchive.CreateEntry(entryName);
            using var entryStream = zipEntry.Open();
            using var writer = new StreamWriter(entryStream, System.Text.Encoding.UTF8);
            writer.Write(transferDataJson);
        }
        catch
        {
            throw;
        }

        // Create done response
        string doneResponse = JsonConvert.SerializeObject(new
        {
            status = "SUCCESS",
            trackingNumber = trackingNumber,
            sessionId = requestNumber,
            requestId = iekaRequestNr
        });

        // The done answer lists exactly one document, the given documentGuid, marked as not failed
        // and with no details.
        var doneData = new Shared.Communication.Model.AuthorityFinalResponse
        {
            RawResponse = doneResponse,
            DocumentAnswers = new List<Shared.Communication.Model.AuthorityDocumentAnswer>
            {
                new()
                {
                    DocumentIdentifier = documentGuid,
                    EntityDateTime = completionTime,
                    HasError = false,
                    ResponseDetails = null
                }
            }
        };

        // Write done response JSON
        var doneJsonPath = Path.ChangeExtension(zipFilePath, ".json");
        Common.IO.FileOperation.WriteAllTextWithoutBuffering(doneJsonPath, JsonConvert.SerializeObject(doneData));

        // The zip is offered before the JSON. Upload problems are logged inside the upload method
        // and never reach the caller.
        _UploadInitialZReportFileToCloud(zipFilePath);
        _UploadInitialZReportFileToCloud(doneJsonPath);
    }

    /// <summary>
    /// Copies one local file into the cloud service's upload directory under a renamed name and
    /// registers it. A missing cloud service, a missing license, or an unknown extension ends the
    /// method with a log entry. Any exception is caught and logged, so the caller always continues.
    /// </summary>
    private void _UploadInitialZReportFileToCloud(string filePath)
    {
        try
        {
            if (CloudService == null)
            {
                _logger.LogWarning("CloudService is not available. Skipping cloud upload for initial ZReport file.");
                return;
            }

            // If the license lookup returns null, licenseId also becomes null through the
            // null-conditional operator, and the empty check below stops the upload.
            var licenses = NorleZo.Common.Licensing.ClientLicensing.GetClientLicenseAccessLicenses(
                Client.UniqueClientId, Client.LicenseConsumerId, Client.LicenseKey);
            // Only the first license string beginning with "CloudArchive" is used as the license
            // id for the upload.
            var licenseId = licenses?.FirstOrDefault(w => w.StartsWith("CloudArchive"));

            if (string.IsNullOrEmpty(licenseId))
            {
                _logger.LogWarning("No cloud archive license found. Skipping cloud upload for initial ZReport file.");
                return;
            }

            // The extension is lower-cased, so ".ZIP" and ".Json" are handled like their
            // lower-case forms.
            var extension = Path.GetExtension(filePath).ToLower();
            string targetFileName;

            switch (extension)
            {
                case ".zip":
                    // The full file name is kept and a suffix is added, e.g. "123_x.zip" becomes
                    // "V_123_x.zip.acdata".
                    targetFileName = $"{"V"}_{Path.GetFileName(filePath)}.{"acdata"}";
                    break;
                case ".json":
                    // The done JSON gets the "U" prefix and ".acdone" suffix, e.g. "123_x.json"
                    // becomes "U_123_x.json.acdone".
                    targetFileName = $"{"U"}_{Path.GetFileName(filePath)}.{"acdone"}";
                    break;
                default:
                    _logger.LogError($"Unsupported file extension '{extension}' for cloud upload.");
                    return;
            }

            var tempFilePath = CloudService.GetLocalClientTempUploadDirectory(Client.UniqueClientId);
            var targetPath = Path.Combine(tempFilePath, targetFileName);
            // The original stays in the done folder and only a copy is handed to the cloud
            // service. Overwrite is on, so a repeated call for the same file replaces the earlier
            // copy.
            File.Copy(filePath, targetPath, true);

            CloudService.AddNewFile(
                Client.UniqueClientId, CloudApiKey, CloudApiSecret, licenseId, targetPath);
        }
        catch (Exception exc)
        {
            _logger.LogError(exc, $"Could not upload initial ZReport file to cloud: {filePath}");
        }
    }

    /// <summary>
    /// Registers the terminal with the cloud, using the security module's serial number, only while
    /// no transport certificate serial number is stored. A stored serial number turns the call into
    /// a no-op. After a successful run, _StoreNewTransportCertificate sets that serial number, so
    /// later calls return early.
    /// </summary>
    private void _RegisterCashregister(Fiscalisation.CloudConnector cloudConnector, string serialNumber)
    {
        if (!string.IsNullOrEmpty(ClientConfiguration.TransportCertificateSerialNumber))
            return;
        var registerResponse = cloudConnector.Post<RegisterTerminalLtResponse>(
            $"configuration/lt/terminal/{Client.UniqueClientId}/register",
            new RegisterTerminalLtRequest
            {
                SecurityModuleSeriesNo = serialNumber,
            });

        // These registration numbers change only the in-memory configuration at this point. They
        // are saved by the StoreConfiguration call at the end of _StoreNewTransportCertificate, so
        // if storing the certificate fails they are not saved by this method.
        ClientConfiguration.CashRegisterRegistrationNo = registerResponse.CashRegisterRegistrationNo;
        ClientConfiguration.CashRegisterRegistrationId = registerResponse.CashRegisterRegistrationID;
        ClientConfiguration.SecurityModuleRegistrationNo = registerResponse.SecurityModuleRegistrationNo;

        _StoreNewTransportCertificate(registerResponse);
    }

    /// <summary>
    /// Asks the cloud for a new transport certificate for this client. The request has no body.
    /// </summary>
    private void _UpdateTransportCertificate(Fiscalisation.CloudConnector cloudConnector, X509Certificate2 oldCertificate)
    {
        var registerResponse = cloudConnector.Post<RegisterTerminalLtResponse>(
            $"configuration/lt/terminal/{Client.UniqueClientId}/update-transport-certificate", null);

        // The old certificate is removed only after the cloud call has returned. If the request
        // throws, the certificate store still holds the previous certificate.
        if (oldCertificate != null) _trustedCertificateStore.RemoveCertificate(oldCertificate);

        _StoreNewTransportCertificate(registerResponse);
    }

    /// <summary>
    /// Takes a registration or update response, stores its PFX in the trusted certificate store,
    /// and records the certificate's serial number in the saved configuration.
    /// </summary>
    private void _StoreNewTransportCertificate(RegisterTerminalLtResponse registerTerminalResponse)
    {
        // The PFX password comes encrypted in the response. It is decrypted with a key helper
        // derived from the client's unique id, and an empty string is passed as the third
        // argument.
        var transportModuleCertificatePassword = Common.Security.PasswordEncryption.DecryptPasswordString(
            registerTerminalResponse.TransportModuleCertificatePrivateKeySecretEncrypted,
            TrustedFiscalModule.GetExternalCertificateKeySecHelper(Client.UniqueClientId),
            string.Empty);

        // The PFX arrives as Base64. Invalid Base64 throws FormatException here, before anything
        // is stored.
        var certificateBytes = Convert.FromBase64String(registerTerminalResponse.TransportModuleCertificatePfx);
        _trustedCertificateStore.StoreCertificate(
            certificateBytes, transportModuleCertificatePassword);

        // The same bytes and password are loaded a second time only to read the serial number.
        // That serial number is what _RegisterCashregister checks to skip registration.
        var newCertificate = new X509Certificate2(certificateBytes, transportModuleCertificatePassword);
        ClientConfiguration.TransportCertificateSerialNumber = newCertificate.SerialNumber;

        // Saves the whole configuration, including any registration numbers set just before by
        // _RegisterCashregister.
        StoreConfiguration(ClientConfiguration);
    }

    /// <summary>
    /// Sends the certificate signing request created on the security module to the cloud and
    /// returns the signed certificate as PEM text. A null response or an empty PEM throws
    /// InvalidOperationException, so the caller never sets an empty certificate.
    /// </summary>
    private string _RequestGenerateSmCertificate(Fiscalisation.CloudConnector cloudConnector, byte[] certificateRequest)
    {
        var generateResponse = cloudConnector.Post<GenerateSecurityModuleLtResponse>(
            $"configuration/lt/terminal/{Client.UniqueClientId}/generate-sm-certificate",
            new GenerateSecurityModuleLtRequest
            {
                CertificateRequest = certificateRequest
            });

        if (generateResponse == null || string.IsNullOrEmpty(generateResponse.SecurityModuleCertificatePem))
        {
            throw new InvalidOperationException("Failed to get security module certificate from cloud.");
        }

        return generateResponse.SecurityModuleCertificatePem;
    }

    /// <summary>
    /// Fetches the public iEKA certificates for this client. The request fails with
    /// InvalidOperationException when the response is missing or when any of the SM root, data root
    /// or data sign PEM strings is empty.
    /// </summary>
    private GetPublicSecurityModuleCertificatsResponse _DownloadPublicSecurityModuleCerificates(Fiscalisation.CloudConnector cloudConnector)
    {
        var publicCertificatesResponse = cloudConnector.Get<GetPublicSecurityModuleCertificatsResponse>(
            $"configuration/lt/terminal/{Client.UniqueClientId}/public-security-module-certificates");

        if (publicCertificatesResponse == null ||
            string.IsNullOrEmpty(publicCertificatesResponse.IekaSmRootCertificatePem) ||
            string.IsNullOrEmpty(publicCertificatesResponse.IekaDataRootCertificatePem) ||
            string.IsNullOrEmpty(publicCertificatesResponse.IekaDataSignCertificatePem))
        {
            throw new InvalidOperationException("Failed to get public certificates from cloud.");
        }

        return publicCertificatesResponse;
    }

    /// <summary>
    /// Brings the security module's stored parameters in line with the client configuration and
    /// company data. Each parameter is read first and written only when it differs, so a module
    /// that already matches receives no writes. Any exception except one from the tax payer id
    /// write is logged and rethrown, which stops the remaining steps. Values written before the
    /// failure stay on the module.
    /// </summary>
    private void _SetStickData()
    {
        var securityModuleProxy = _iEkaUtilityService.GetSecurityModuleProxy(true);
        try
        {
            var settingsAns = securityModuleProxy.GetSettings();
            // The identification number can be written only while the module reports "N/A". Any
            // other value that differs from the configuration throws, because the number cannot be
            // changed once set.
            if (!settingsAns.AnswerData.SmIdentificationNr.Equals(ClientConfiguration.LithuaniaTerminalParameter.SecurityModuleIdentificationNo))
            {
                if (settingsAns.AnswerData.SmIdentificationNr.Equals("N/A"))
                {
                    _logger.LogInformation($"Setting SecurityModuleidentificationNo to security module ({ClientConfiguration.LithuaniaTerminalParameter.SecurityModuleIdentificationNo})");
                    var setSmIdentificationNoAns = securityModuleProxy.
                        SetSecurityModuleIdentificationNr(ClientConfiguration.LithuaniaTerminalParameter.SecurityModuleIdentificationNo);
                }
                else
                {
                    throw new InvalidOperationException("Security module can't be initialzed because SecurityModuleIdentificationNo already set and can't be changed");
                }
            }

            var securityModuleRegistrationNo = securityModuleProxy.GetParamValue<int>(
                SecurityModule.Communication.RequestParams.ParamIdCode.SmRegistrationNr);
            // The configured number is lower-cased and stripped of "sm-" before parsing, e.g.
            // "SM-12345" becomes 12345. A value that does not parse becomes 0, and 0 is then
            // compared and possibly written.
            var strippedSecurityModuleRegistrationNo = uint.TryParse(ClientConfiguration.SecurityModuleRegistrationNo
                .ToLowerInvariant()
                .Replace("sm-", ""),
                out var parsedRegNr) ? parsedRegNr : 0;
            if (securityModuleRegistrationNo != strippedSecurityModuleRegistrationNo)
            {
                _logger.LogInformation($"Setting SecurityModuleRegistraionNo to security module ({strippedSecurityModuleRegistrationNo})");
                var setSmRegNrAns = securityModuleProxy.SetSecurityModuleRegistrationNo(strippedSecurityModuleRegistrationNo);
                _iEkaUtilityService.CheckAndLogStickError(setSmRegNrAns.AnswerData.Error, $"Setting SecurityModuleRegistrationNo to security module failed");
            }

            var ownerIdentificationNr = securityModuleProxy.GetParamValue<long>(
                SecurityModule.Communication.RequestParams.ParamIdCode.OwnerCode);
            // The company business id must be all digits to parse. Otherwise 0 is used as the
            // owner code.
            var strippedOwnerIdentificationNr = long.TryParse(FiscalClient.CompanyBusinessIdenticationNumber, out var parsedOwnerId)
                ? parsedOwnerId
                : 0;
            if (ownerIdentificationNr != strippedOwnerIdentificationNr)
            {
                _logger.LogInformation($"Setting SetOwnerCode to security module ({FiscalClient.CompanyBusinessIdenticationNumber})");
                var setOwnerCodeAns = securityModuleProxy.SetOwnerCode((ulong)strippedOwnerIdentificationNr);
                _iEkaUtilityService.CheckAndLogStickError(setOwnerCodeAns.AnswerData.Error, $"Setting SetOwnerCode to security module failed");
            }

            var taxPayerIdentificationNr = securityModuleProxy.GetParamValue<long>(
                SecurityModule.Communication.RequestParams.ParamIdCode.OwnerVatId);
            // The VAT number is lower-cased and every "lt" is removed, e.g. "LT123456789" becomes
            // 123456789. Unparsable input gives 0.
            var strippedTaxPayerIdentificationNr = long.TryParse(FiscalClient.CompanyVatNumber.ToLowerInvariant().Replace("lt", ""), out var parsedTaxPayerId)
                ? parsedTaxPayerId
                : 0;
            if (taxPayerIdentificationNr != strippedTaxPayerIdentificationNr)
            {
                // Errors from writing the tax payer id are caught and logged only at debug level,
                // so the cash register number and version steps still run.
                try
                {
                    _logger.LogInformation($"Setting TaxPayersId to security module ({strippedTaxPayerIdentificationNr})");
                    var taxPayerIdAns = securityModuleProxy.SetTaxPayersId((ulong)strippedTaxPayerIdentificationNr);
                    _iEkaUtilityService.CheckAndLogStickError(taxPayerIdAns.AnswerData.Error, $"Setting TaxPayersId to security module failed");
                }
                catch (Exception)
                {
                    _logger.LogDebug($"Known excpetion at TaxPayersId {strippedTaxPayerIdentificationNr}");
                }
            }

            var cashRegisterRegNr = securityModuleProxy.GetParamValue<string>(
                SecurityModule.Communication.RequestParams.ParamIdCode.CashRegistrationNr);
            // The comparison is ordinal string equality, so a difference only in case or spacing
            // causes a write.
            if (cashRegisterRegNr != ClientConfiguration.CashRegisterRegistrationNo)
            {
                _logger.LogInformation($"Setting SetCashRegisterRegistrationNr to security module ({ClientConfiguration.CashRegisterRegistrationNo})");
                var cashRegisterRegNoAns = securityModuleProxy.SetCashRegisterRegistrationNo(
                    ClientConfiguration.CashRegisterRegistrationNo);
                _iEkaUtilityService.CheckAndLogStickError(cashRegisterRegNoAns.AnswerData.Error, $"Setting SetCashRegisterRegistrationNr to security module failed");
            }

            var cashRegisterRegId = securityModuleProxy.GetParamValue<string>(
                SecurityModule.Communication.RequestParams.ParamIdCode.CashRegistrationId);
            if (cashRegisterRegId != ClientConfiguration.CashRegisterRegistrationId)
            {
                _logger.LogInformation($"Setting SetCashRegisterRegistrationId to security module ({ClientConfiguration.CashRegisterRegistrationId})");
                var cashRegisterRegIdAns = securityModuleProxy.SetCashRegisterRegistrationId(
                    ClientConfiguration.CashRegisterRegistrationId);
                _iEkaUtilityService.CheckAndLogStickError(cashRegisterRegIdAns.AnswerData.Error, $"Setting SetCashRegisterRegistrationId to security module failed");
            }

            var securityModuleSoftwareVersionId = securityModuleProxy.GetParamValue<int>(
                SecurityModule.Communication.RequestParams.ParamIdCode.IekaSoftVersion);
            if (securityModuleSoftwareVersionId != ClientConfiguration.LithuaniaTerminalParameter.SecurityModuleSoftwareVersionId)
            {
                _logger.LogInformation($"Setting SetSecurityModuleIekaFirmwareVersionId to security module ({ClientConfiguration.LithuaniaTerminalParameter.SecurityModuleSoftwareVersionId})");
                var smSoftVersionIdAns = securityModuleProxy.
                    SetSecurityModuleIekaFirmwareVersionId(
                        (uint)ClientConfiguration.LithuaniaTerminalParameter.SecurityModuleSoftwareVersionId);
                _iEkaUtilityService.CheckAndLogStickError(smSoftVersionIdAns.AnswerData.Error, $"Setting SetSecurityModuleIekaFirmwareVersionId to security module failed");
            }

            // The hardware version is read through its own getter rather than GetParamValue, and
            // is widened to long to compare with the configured value.
            var securityModuleHardwareVersionId = (long)securityModuleProxy.
                    GetSecurityModuleIekaHardwareVersionId().
                    AnswerData.Value;
            if (securityModuleHardwareVersionId != ClientConfiguration.LithuaniaTerminalParameter.SecurityModuleHardwareVersionId)
            {
                _logger.LogInformation($"Setting SetSecurityModuleIekaHardwareVersionId to security module ({ClientConfiguration.LithuaniaTerminalParameter.SecurityModuleHardwareVersionId})");
                var smHardVersionIdAns = securityModuleProxy.
                    SetSecurityModuleIekaHardwareVersionId(
                        (uint)ClientConfiguration.LithuaniaTerminalParameter.SecurityModuleHardwareVersionId);
                _iEkaUtilityService.CheckAndLogStickError(smHardVersionIdAns.AnswerData.Error, $"Setting SetSecurityModuleIekaHardwareVersionId to security module failed");
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error setting security module data");
            throw;
        }
    }

    /// <summary>
    /// Makes sure every certificate slot on the security module is marked with the given flag,
    /// installing the missing ones. The public certificates are downloaded only when a public slot
    /// needs them, and at most once per call. Returns true only when a new module key pair was
    /// created, its certificate was signed by the cloud, and it was set and activated. Enum.HasFlag
    /// throws ArgumentException if flag is not the same enum type as the status fields.
    /// </summary>
    private bool _GenerateAndSetSecurityModuleCertificates(Fiscalisation.CloudConnector cloudConnector, Enum flag)
    {
        // returns whether the security module certificate was generated and set

        var securityModuleCertificateGenerated = false;
        GetPublicSecurityModuleCertificatsResponse publicCertificatesResponse = null;
        var securityModuleProxy = _iEkaUtilityService.GetSecurityModuleProxy(false);

        // Each step of the chain is null-conditional, so a missing status at any level ends as
        // null and throws before anything is written.
        var certificateStatus = securityModuleProxy.
            GetStatus()?
            .StatusData?
            .CertificateStatus;
        if (certificateStatus == null)
        {
            throw new InvalidOperationException("Failed to get certificate status from security module!");
        }
        try
        {
            if (!certificateStatus.IekaSmRoot.HasFlag(flag))
            {
                // This check is what makes the download lazy. Later slots reuse the response
                // fetched for an earlier slot.
                if (publicCertificatesResponse == null)
                    publicCertificatesResponse = _DownloadPublicSecurityModuleCerificates(cloudConnector);

                _logger.LogInformation("Setting IekaSmRootCertificate to security module");
                var setIekaSmRootCertificateAns = securityModuleProxy.SetCertificate(SecurityModule.Communication.RequestParams.CertificateTypeCode.IekaSecurityModuleRoot, publicCertificatesResponse.IekaSmRootCertificatePem);
                _iEkaUtilityService.CheckAndLogStickError(setIekaSmRootCertificateAns.AnswerData.Error, $"Set ieka root module certificate failed");
            }

            if (!certificateStatus.IEkaDataRoot.HasFlag(flag))
            {
                if (publicCertificatesResponse == null)
                    publicCertificatesResponse = _DownloadPublicSecurityModuleCerificates(cloudConnector);

                _logger.LogInformation("Setting IekaDataRootCertificate to security module");
                var setIekaDataRootCertificateAns = securityModuleProxy.SetCertificate(SecurityModule.Communication.RequestParams.CertificateTypeCode.IekaDataRoot, publicCertificatesResponse.IekaDataRootCertificatePem);
                _iEkaUtilityService.CheckAndLogStickError(setIekaDataRootCertificateAns.AnswerData.Error, $"Set ieka data root module certificate failed");
            }

            if (!certificateStatus.IEkaSignature.HasFlag(flag))
            {
                if (publicCertificatesResponse == null)
                    publicCertificatesResponse = _DownloadPublicSecurityModuleCerificates(cloudConnector);

                _logger.LogInformation("Setting IekaDataSignCertificate to security module");
                var setIekaDataSignCertificateAns = securityModuleProxy.SetCertificate(SecurityModule.Communication.RequestParams.CertificateTypeCode.IekaDataSign, publicCertificatesResponse.IekaDataSignCertificatePem);
                _iEkaUtilityService.CheckAndLogStickError(setIekaDataSignCertificateAns.AnswerData.Error, $"Set ieka sign module certificate failed");
            }

            // The partner slot is filled from IntermediateSmCertificatePem, using the same cached
            // download as the other public slots.
            if (!certificateStatus.Partner.HasFlag(flag))
            {
                if (publicCertificatesResponse == null)
                    publicCertificatesResponse = _DownloadPublicSecurityModuleCerificates(cloudConnector);

                _logger.LogInformation("Setting IntermediateCertificate to security module");
                var setIntermediateCertificateAns = securityModuleProxy.SetCertificate(SecurityModule.Communication.RequestParams.CertificateTypeCode.Partner, publicCertificatesResponse.IntermediateSmCertificatePem);
                _iEkaUtilityService.CheckAndLogStickError(setIntermediateCertificateAns.AnswerData.Error, $"Set partner module certificate failed");
            }

            // The key pair is created on the module itself, which returns a signing request. The
            // subject reads like "C=<alpha-2 code>,ST=<country name>,L=<city>,O=<company
            // name>,CN=<cash register number> SM CERT".
            if (!certificateStatus.SecurityModule.HasFlag(flag))
            {
                _logger.LogInformation("Generation securityModuleCertificate request");
                byte[] certificateRequestBytes = null;
                try
                {
                    var isoCountryCode = Common.Globalization.CultureInfo.GetIsoAlpha2Code(
                        FiscalClient.CompanyAddress.CountryCode, FiscalClient.CompanyAddress.CountryCode);
                    var countryName = Common.Globalization.CultureInfo.GetCountryName(
                        FiscalClient.CompanyAddress.CountryCode, FiscalClient.CompanyAddress.CountryCode);
                    var generateCertificateRequestAns = securityModuleProxy.GenerateSmrsaKeyPair(
                        $"C={isoCountryCode},ST={countryName},L={FiscalClient.CompanyAddress.City},O={FiscalClient.CompanyName},CN={ClientConfiguration.CashRegisterRegistrationNo} SM CERT");
                    // A nonzero error code, a null request or an empty request all count as
                    // failure and throw. The inner catch logs once more and rethrows, and the
                    // outer catch logs a third time before rethrowing.
                    if (generateCertificateRequestAns.AnswerData.Error != 0 ||
                        generateCertificateRequestAns.AnswerData.Value == null ||
                        generateCertificateRequestAns.AnswerData.Value.Length == 0)
                    {
                        _logger.LogError($"Generate CSR failed with errorCode ({generateCertificateRequestAns.AnswerData.Error})");
                        throw new Exception($"Generate CSR failed!");
                    }
                    certificateRequestBytes = generateCertificateRequestAns.AnswerData.Value;
                }
                catch (Exception)
                {
                    _logger.LogError($"Failed to get CSR from security module");
                    throw;
                }

                // The signing request goes to the cloud, and the PEM it returns is the certificate
                // set on the module next.
                var securityModuleCertificate = _RequestGenerateSmCertificate(cloudConnector, certificateRequestBytes);

                _logger.LogInformation("Setting securityModuleCertificate to security module");
                var setIntermediateCertificateAns = securityModuleProxy.SetCertificate(SecurityModule.Communication.RequestParams.CertificateTypeCode.SecurityModule, securityModuleCertificate);
                _iEkaUtilityService.CheckAndLogStickError(setIntermediateCertificateAns.AnswerData.Error, $"Set security module certificate failed");

                // Activation follows setting the certificate. The result flag becomes true only
                // after the activation call has returned and its answer has been checked.
                _logger.LogInformation("Activate securityModuleCertificate to security module");
                var activateSecurityModuleCertificateAns = securityModuleProxy.ActivateSmCertificate();
                _iEkaUtilityService.CheckAndLogStickError(activateSecurityModuleCertificateAns.AnswerData.Error, $"Activation of security module failed");

                securityModuleCertificateGenerated = true;
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error setting certificates to security module");
            throw;
        }

        return securityModuleCertificateGenerated;
    }
}
