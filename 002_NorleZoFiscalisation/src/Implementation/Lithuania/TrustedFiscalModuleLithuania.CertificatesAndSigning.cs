/*
 * Registers the security module certificate with the iEka data-management service and turns
 * end-of-day and receipt documents into signed fiscal documents. Registration reads two symmetric
 * keys, the settings cryptogram and the module certificate from the stick through one proxy. It
 * sends them to iEka, stores the returned certificate id in ClientConfiguration and writes the
 * returned settings cryptogram back to the stick. The two signing methods build a fiscal document
 * and fill SignDocumentRequestParams from it and from the stick settings. They sign through the
 * proxy, copy the signature and info block back into the document, and wrap the result in a
 * FiscalResponseLithuania.
 */
using System;
using System.ServiceModel;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NorleZo.Common;
using NorleZo.Fiscalisation.Implementation.Lithuania.iEka;
using NorleZo.Fiscalisation.Implementation.Lithuania.Model;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Document = NorleZo.Fiscalisation.Model.Document.Document;
using System.Net.Http;
using System.Text.Json;

namespace NorleZo.Fiscalisation.Implementation.Lithuania;

public sealed partial class TrustedFiscalModuleLithuania : TrustedFiscalModuleImplementationBase<
    ClientConfigurationLithuania,
    LithuaniaFiscalisationRequiredAttribute,
    LithuaniaFiscalProperties>, IDisposable
{
    /// <summary>
    /// Returns null early when not updating and a certificate id is already stored. On update it
    /// also returns null, because only the register branch reads lastUpdate. Any failure while
    /// talking to iEka or writing back to the stick is rethrown as one exception with the cause as
    /// inner exception. Errors from _GenerateSymetricKey are not caught here and leave the method
    /// unwrapped.
    /// </summary>
    private DateTimeOffset? _RegisterSecurityModuleCertificateAtIeka(bool update)
    {
        // A stored IekaSecurityModuleCertificateId makes first-time registration a no-op. Passing
        // update = true skips this guard so the certificate is sent again.
        if (!update && !string.IsNullOrEmpty(ClientConfiguration.IekaSecurityModuleCertificateId))
        {
            return null;
        }

        SmMethodCallProxy smMethodCallProxy = _iEkaUtilityService.GetSecurityModuleProxy(false, false);

        // The receipt key (isOrder = false) and the order key (isOrder = true) are both required
        // by iEka and are fetched separately.
        var symetricKey = _GenerateSymetricKey(smMethodCallProxy, false);

        var orderSymetricKey = _GenerateSymetricKey(smMethodCallProxy, true);
        SmResponse<EncryptedValueAndSignatureAnswerData> settingsCrypto = null;

        try
        {
            // Exceptions here are only logged, so the method can still gather the other pieces and
            // report every missing item in one check below.
            _logger.LogInformation("Getting setting cryptogram from security module in DER format.");
            settingsCrypto = smMethodCallProxy.GetSettingsCrypto(
                EncodingFormatCode.Der,
                0
            );
            _iEkaUtilityService.CheckAndLogStickError(settingsCrypto.AnswerData.Error, "Get Settings Crypto failed!");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "GetSettingsCrypto failed with exception!");
        }

        SmResponse<StringAnswerData>? smCertificateResponse = null;

        try
        {
            _logger.LogInformation("Getting security module from stick.");
            // The certificate comes back as a string in AnswerData.Value. An empty value is
            // treated as missing in the combined check.
            smCertificateResponse = smMethodCallProxy.GetCertificate(
                CertificateTypeCode.SecurityModule,
                0
            );
            _iEkaUtilityService.CheckAndLogStickError(smCertificateResponse.AnswerData.Error,
                "Get certificate for security module from security module failed!");

        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Get certificate for security module from security module failed with exception!");
        }

        // Nothing is sent to iEka unless all four pieces are present. A single missing one aborts
        // registration with a generic exception.
        if (symetricKey == null || orderSymetricKey == null || settingsCrypto == null ||
            string.IsNullOrEmpty(smCertificateResponse?.AnswerData?.Value))
        {
            _logger.LogError(
                $"Can't get receiptSymentricKey or SymentricKey or SettingsCrypto or SmCertificate");
            throw new Exception(
                "Can't get all informations from securtiy module for registration of secuirty module certificate at Ieka!");
        }

        // The certificate text is sent as its UTF-8 bytes as returned by the stick, without
        // further decoding.
        byte[] certificateBytes = Encoding.UTF8.GetBytes(smCertificateResponse.AnswerData.Value);
        DateTimeOffset? lastUpdate = null;
        var iekaConnector = _iEkaUtilityService.GetIekaDataManagementConnector();

        try
        {
            (string, iEka.CashRegisterDataManagementSMService.SettingsCryptogram) iekaRegisterFiscalResult;
            // Update and register take the same arguments and differ only in the iEka operation
            // called. Both return the certificate id and a settings cryptogram.
            if (update)
            {
                
                iekaRegisterFiscalResult = iekaConnector.UpdateSecurityModuleCertificate(
                    ClientConfiguration.CashRegisterRegistrationNo,
                    ClientConfiguration.CashRegisterRegistrationId,
                    certificateBytes,
                    symetricKey.AnswerData.EncryptedValue,
                    symetricKey.AnswerData.ValueSignature,
                    orderSymetricKey.AnswerData.EncryptedValue,
                    orderSymetricKey.AnswerData.ValueSignature,
                    settingsCrypto.AnswerData.EncryptedValue,
                    settingsCrypto.AnswerData.ValueSignature
                );
            }
            else
            {
                iekaRegisterFiscalResult = iekaConnector.RegisterSecurityModuleCertificate(
                    ClientConfiguration.CashRegisterRegistrationNo,
                    ClientConfiguration.CashRegisterRegistrationId,
                    certificateBytes,
                    symetricKey.AnswerData.EncryptedValue,
                    symetricKey.AnswerData.ValueSignature,
                    orderSymetricKey.AnswerData.EncryptedValue,
                    orderSymetricKey.AnswerData.ValueSignature,
                    settingsCrypto.AnswerData.EncryptedValue,
                    settingsCrypto.AnswerData.ValueSignature
                );
                
                // lastUpdate is taken from the returned cryptogram when iEka supplies one, and
                // stays null otherwise.
                lastUpdate =  iekaRegisterFiscalResult.Item2?.lastUpdate;
            }

            // The id is stored and persisted before the cryptogram is written to the stick. If
            // SetSettingsCrypto then fails, the id stays saved, so a later non-update call returns
            // early at the guard above.
            ClientConfiguration.IekaSecurityModuleCertificateId = iekaRegisterFiscalResult.Item1;
            StoreConfiguration(ClientConfiguration);
            // Writes the iEka-issued settings cryptogram and its signature to the stick in DER,
            // the same format used when reading it.
            var smResponse = smMethodCallProxy.SetSettingsCrypto(
                EncodingFormatCode.Der,
                iekaRegisterFiscalResult.Item2.settingsCryptogram,
                iekaRegisterFiscalResult.Item2.settingsCryptogramSignature,
                0
            );
            _iEkaUtilityService.CheckAndLogStickError(smResponse.AnswerData.Error, "SetSettingsCrypto to security module failed");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Register security module at ieka failed with exception!");
            throw new Exception("Register security module at ieka failed!", ex);
        }

        return lastUpdate;
    }
    /// <summary>
    /// Tries to generate a new key first. If that call throws, it falls back to reading the stick's
    /// existing key of the same kind. The fallback sits outside the try, so its exceptions reach
    /// the caller.
    /// </summary>
    private SmResponse<EncryptedValueAndSignatureAnswerData> _GenerateSymetricKey(SmMethodCallProxy smMethodCallProxy, bool isOrder)
    {
        var keyName = isOrder ? "order" : "receipt";
        SmResponse<EncryptedValueAndSignatureAnswerData> symetricKey = null;

        try
        {
            _logger.LogInformation("GenerateSymmetricKey for " + keyName);
            symetricKey = smMethodCallProxy.GenerateSymmetricKey(isOrder, 0);
            _iEkaUtilityService.CheckAndLogStickError(symetricKey.AnswerData.Error,
                "Generate symetric key for " + keyName + " failed");
        }
        catch
        {
            _logger.LogInformation("GenerateSymetricKey for " + keyName +
                                   " failed with no response, try to get symetrickey!");
        }

        // The fallback runs only when generation produced no response object at all.
        if (symetricKey == null)
        {
            _logger.LogInformation("GetSymetricKey " + keyName);
            symetricKey = smMethodCallProxy.GetSymmetricKey(isOrder, 0);
            _iEkaUtilityService.CheckAndLogStickError(symetricKey.AnswerData.Error, "Get symetric key for " + keyName + " failed");
        }

        return symetricKey;
        
    }

    /// <summary>
    /// Builds the end-of-day fiscal document, signs it on the stick and returns it together with
    /// the response used for printing. Only EndOfDay documents are accepted. cancelDocument only
    /// affects the printing fields.
    /// </summary>
    private (FiscalDayDocument, FiscalResponse fiscalResponse) _ConvertAndSignZReport(
        Document document,
        bool cancelDocument = false)
    {
        if (document.DocumentType != DocumentType.EndOfDay)
        {
            throw new ArgumentException("Document type has to be end of day!");
        }
        
        SmMethodCallProxy smMethodCallProxy = _iEkaUtilityService.GetSecurityModuleProxy(false, false);
        // Adds one to the stick's day fiscal document counter, read before signing. The receipt
        // path reads the same counter after signing without adding one.
        var lastDayFiscalDocNr = smMethodCallProxy.GetParamValue<int>(ParamIdCode.DayFiscalDocNr) + 1;
        var lastNumberOfNonFiscalDocuments = smMethodCallProxy.GetParamValue<int>(ParamIdCode.DayNonFiscalDocNr);
        SmResponse<GetSettingsAnswerData> smStickInformation = smMethodCallProxy.GetSettings(0);

        SmDocumentInfoBase documentInfoFiscal = smMethodCallProxy.GetSmDocumentInfo(IekaDocumentType.ZReport);

        _logger.LogInformation($"documentInfoFiscal (z-report): {documentInfoFiscal}");
        // responseValues supplies the cancelled-receipt quantity and amount for the day document
        // and is also passed unchanged into the response.
        var responseValues = GetResponseParams(documentInfoFiscal, document);
       var fiscalDayDocument = CreateFiscalDayDocument(FiscalClient,ClientConfiguration, document, documentInfoFiscal,
            responseValues.DayCanceledReceiptsDocumentsQuantity, responseValues.DayCanceledReceiptsDocumentsAmount, TrustedFiscalModule, _logger);

        // DocumentType 0x01 marks end of day, against 0x00 for receipts. The sign of GTSales
        // decides which amount is filled: 12.50 sets PositiveAmount to the converted value and
        // NegativeAmount to 0, while -3 sets PositiveAmount to 0 and converts the negative total.
        // A non-numeric SmIdentificationNr throws InvalidCastException.
        var signDocumentParams = new SignDocumentRequestParams()
        {
            CashRegisterRegistrationNr = ClientConfiguration.CashRegisterRegistrationNo,
            SmIdentificationNr = uint.TryParse(smStickInformation.AnswerData.SmIdentificationNr, out var smIdentificationNr)
                ? smIdentificationNr
                : throw new InvalidCastException("Can't cast smidentificationNr to uint"),
            GeneralDocumentNr = Convert.ToUInt32(fiscalDayDocument.documentHeader.documentNumber),
            DocumentType = (uint)0x01, // End of day document type
            DocumentDateTime = fiscalDayDocument.documentHeader.documentDateTime,
            Hash = fiscalDayDocument.documentHeader.documentHash,
            DocumentNr = Convert.ToUInt32(fiscalDayDocument.documentHeader.specificDocumentTypeNumber.fiscalDayNumber),
            PositiveAmount = (uint)(fiscalDayDocument.fiscalDay.counters.GTSales >= 0
                ? _ConvertStickDecimal(fiscalDayDocument.fiscalDay.counters.GTSales)
                : 0),
            VatPositiveAmount = _ConvertStickDecimal(fiscalDayDocument.fiscalDay.counters.GTSalesTaxAmount),
            NegativeAmount = fiscalDayDocument.fiscalDay.counters.GTSales < 0
                ? _ConvertStickDecimal(fiscalDayDocument.fiscalDay.counters.GTSales)
                : (uint)0
        };

        // The VAT number is lowercased and every "lt" is removed before parsing. For example
        // "LT123456789" becomes 123456789. If the rest is not numeric, OwnerVatId is left unset
        // and signing continues.
        if (!string.IsNullOrEmpty(FiscalClient.CompanyVatNumber)
            && ulong.TryParse(FiscalClient.CompanyVatNumber.ToLowerInvariant().Replace("lt", ""),
                out var iekaVatNumber))
        {
            signDocumentParams.OwnerVatId = iekaVatNumber;
        }

        //Generate SIGN Result
        var signResult = smMethodCallProxy.SignDocument(signDocumentParams, 0);
        // The stick error is checked before the signature and info block are copied into the
        // document header.
        _iEkaUtilityService.CheckAndLogStickError(signResult.AnswerData.Error, "Signing of z-report failed");
        fiscalDayDocument.documentHeader.documentSignature = signResult.AnswerData.Signature;
        fiscalDayDocument.documentHeader.documentInfoBlockCrypto = signResult.AnswerData.InfoBlock;

        // Here the slip code is formatted from DocumentCode, while the receipt path formats it
        // from SlipSignature.
        string slipCode = _FormatDocumentCode(signResult.AnswerData.DocumentCode);

        Dictionary<string, string> printingFields = null;
        printingFields = PopulatePrintingFields(document, null, cancelDocument: cancelDocument);
        // True when the transport certificate check reports true, or when any of the five
        // certificate statuses returned by the signing call carries WillExpireSoon. Missing status
        // data makes the pattern match fail, which counts as false.
        var isCertificateExpiresSoon = _CheckTransportCertificateValidity(out _) ||
           signResult?.StatusData?.CertificateStatus is
           { } e && (e.IekaSmRoot.HasFlag(CertificateStatusCode.WillExpireSoon) ||
                     e.IEkaDataRoot.HasFlag(CertificateStatusCode.WillExpireSoon) ||
                     e.IEkaSignature.HasFlag(CertificateStatusCode.WillExpireSoon) ||
                     e.Partner.HasFlag(CertificateStatusCode.WillExpireSoon) ||
                     e.SecurityModule.HasFlag(CertificateStatusCode.WillExpireSoon));
        
        // A Z-report response has no tax positions, a zero timestamp and an empty QR string. It
        // also carries the closing time, the tax change data and the expiry flag.
        var fiscalResponse = FiscalResponseLithuania.GetFiscalResponseLithuania(
            fiscalDayDocument.documentHeader.documentNumber, null, 0,
            Convert.ToBase64String(signResult.AnswerData.Signature),
            ClientConfiguration.CashRegisterRegistrationNo,
            printingFields,
            string.Empty, ClientConfiguration.SecurityModuleRegistrationNo, signResult.AnswerData.DocumentCode,
            slipCode, string.Empty, fiscalDayDocument.documentHeader.specificDocumentTypeNumber.fiscalDayNumber,
            fiscalDayDocument.documentHeader.documentHash, "", signResult.AnswerData.SlipSignature,
            lastDayFiscalDocNr, lastNumberOfNonFiscalDocuments, isCertificateExpiresSoon,
            fiscalDayDocument.fiscalDay.fiscalDayTaxData.taxChangeNumber,
            fiscalDayDocument.fiscalDay.fiscalDayTaxData.lastTaxChangeDateTime,
            document.BookDate,
            TrustedFiscalModule.GetLastClosingDateTime(),
            responseValues
            );

        return (fiscalDayDocument, fiscalResponse);
    }

    /// <summary>
    /// Builds and signs a receipt fiscal document. Unlike the Z-report path it does not check the
    /// document type. reprintType and cancelDocument only change the printing fields.
    /// </summary>
    private (Model.Document, FiscalResponse fiscalResponse) _ConvertAndSignReceipt(
        Document document,
        ReprintType? reprintType = null,
        bool cancelDocument = false)
    {
        SmMethodCallProxy smMethodCallProxy = _iEkaUtilityService.GetSecurityModuleProxy(false,false);

        SmResponse<GetSettingsAnswerData> smStickInformation = smMethodCallProxy.GetSettings(0);

        SmDocumentInfoBase documentInfoFiscal = smMethodCallProxy.GetSmDocumentInfo(IekaDocumentType.FiscalDocument);

        _logger.LogInformation($"documentInfoFiscal (receipt): {documentInfoFiscal}");

        // The terminal's AddressId is passed as its string form for the receipt document.
        var receiptFiscalDocument =
            GetReceiptDocument(document, documentInfoFiscal, ClientConfiguration.LithuaniaTerminalParameter.AddressId.ToString(), ClientConfiguration, _logger);

        // The fields follow the same scheme as the Z-report, using the receipt number within the
        // fiscal day as DocumentNr. The positive and negative amounts are split on the sign of
        // totalSalesAmount.
        var signDocumentParams = new SignDocumentRequestParams()
        {
            CashRegisterRegistrationNr = ClientConfiguration.CashRegisterRegistrationNo,

            SmIdentificationNr = uint.TryParse(smStickInformation.AnswerData.SmIdentificationNr, out var smIdentificationNr)
                ? smIdentificationNr
                : throw new InvalidCastException("Can't cast smidentificationNr to uint"),

            GeneralDocumentNr = Convert.ToUInt32(receiptFiscalDocument.documentHeader.documentNumber),

            DocumentType = (uint)0x00,

            DocumentDateTime = receiptFiscalDocument.documentHeader.documentDateTime,

            Hash = receiptFiscalDocument.documentHeader.documentHash,

            DocumentNr = Convert.ToUInt32(receiptFiscalDocument.documentHeader.specificDocumentTypeNumber.receiptNumberInFiscalDay),

            PositiveAmount = (uint)(((Receipt)receiptFiscalDocument.Item).documentFiscalAmounts.salesOperationData.totalSalesAmount >= 0
                ? _ConvertStickDecimal(((Receipt)receiptFiscalDocument.Item).documentFiscalAmounts.salesOperationData.totalSalesAmount) : 0),

            VatPositiveAmount = _ConvertStickDecimal(((Receipt)receiptFiscalDocument.Item).documentFiscalAmounts.salesOperationData
                .totalSalesTaxAmount),

            NegativeAmount = ((Receipt)receiptFiscalDocument.Item).documentFiscalAmounts.salesOperationData.totalSalesAmount < 0
                ? _ConvertStickDecimal(((Receipt)receiptFiscalDocument.Item).documentFiscalAmounts.salesOperationData.totalSalesAmount)
                : (uint)0,
        };

        // The VAT number is handled the same way as for the Z-report: "lt" is stripped and the
        // rest is parsed as ulong, otherwise OwnerVatId is omitted.
        if (!string.IsNullOrEmpty(FiscalClient.CompanyVatNumber)
            && ulong.TryParse(FiscalClient.CompanyVatNumber.ToLowerInvariant().Replace("lt", ""),
                out var iekaVatNumber))
        {
            signDocumentParams.OwnerVatId = iekaVatNumber;
        }

        var signResult = smMethodCallProxy.SignDocument(signDocumentParams, 0);
        _iEkaUtilityService.CheckAndLogStickError(signResult.AnswerData.Error, "Signing of receipt failed");

        receiptFiscalDocument.documentHeader.documentSignature = signResult.AnswerData.Signature;
        receiptFiscalDocument.documentHeader.documentInfoBlockCrypto = signResult.AnswerData.InfoBlock;
        // The document code is stored as bytes decoded from the stick's hex string.
        // Convert.FromHexString throws on odd-length or non-hex input.
        receiptFiscalDocument.documentHeader.documentCode = Convert.FromHexString(signResult.AnswerData.DocumentCode);
        // The counter is read after signing, so it already includes this receipt. The non-fiscal
        // document count is left null for receipts.
        var lastDayFiscalDocNr = smMethodCallProxy.GetParamValue<int>(ParamIdCode.DayFiscalDocNr);
        int? lastNumberOfNonFiscalDocuments = null;

        Dictionary<string, string> printingFields = null;
        printingFields = PopulatePrintingFields(document, reprintType, cancelDocument: cancelDocument);
        var slipCode = _FormatDocumentCode(signResult.AnswerData.SlipSignature);
        var documentCode = _FormatDocumentCode(signResult.AnswerData.DocumentCode);
        // The QR text combines the base URL with the document number (NR), the module registration
        // number (SM), the slip code (RS), the document code (RC) and the ISO 8601 book date (DT).
        var documentCodeQrCodeString = $"{IekaQrCodeBaseUrl}?NR={receiptFiscalDocument.documentHeader.documentNumber}&SM={ClientConfiguration.SecurityModuleRegistrationNo}&RS={slipCode}&RC={documentCode}&DT={_formatIso8601Date(document.BookDate.DateTime)}";

        // Tax positions leave out multi-purpose voucher positions. The timestamp is the document
        // date in Unix seconds.
        var fiscalResponse = FiscalResponseLithuania.GetFiscalResponseLithuania(
            receiptFiscalDocument.documentHeader.documentNumber,
            document.GetItemAndBookingPositions(p => p.BusinessTransactionType != BusinessTransactionType.MultiPurposeVoucher)
                ?.GetTaxPositions(true, AutomaticVatCalculation.NoCalculation, true).ToList(),
            new DateTimeOffset(receiptFiscalDocument.documentHeader.documentDateTime).ToUnixTimeSeconds(),
            Convert.ToBase64String(signResult.AnswerData.Signature),
            ClientConfiguration.CashRegisterRegistrationNo,
            printingFields,
            string.Empty, ClientConfiguration.SecurityModuleRegistrationNo, signResult.AnswerData.DocumentCode,
            documentCode, documentCodeQrCodeString, receiptFiscalDocument.documentHeader.specificDocumentTypeNumber.fiscalDayNumber,
            receiptFiscalDocument.documentHeader.documentHash, "", slipCode, lastDayFiscalDocNr,
            lastNumberOfNonFiscalDocuments);

        return (receiptFiscalDocument, fiscalResponse);
    }
}
