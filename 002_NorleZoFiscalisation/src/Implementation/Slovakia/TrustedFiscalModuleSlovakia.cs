/*
 * Fiscalises documents for Slovakia's eKasa service and keeps eKasa messages on a WORM storage
 * device. The constructor works only for test clients. It opens the WORM store and then builds the
 * authority communication that DoStoreDocument queues receipts into. InitializeClient must run
 * once first, because DoStoreDocument refuses to work until the client state is Initialized. For
 * fiscal document types, DoStoreDocument numbers the receipt per month, builds and queues the
 * eKasa XML, derives control codes and printing fields, and turns eKasa error codes into bilingual
 * printed texts or an exception; copies, void-like types and certificate checks take shorter paths
 * that send nothing. The export methods pack either the authority queue or the raw WORM contents
 * into ZIP archives written to a caller's stream.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.AuthorityCommunication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm;
using NorleZo.Fiscalisation.Implementation.Slovakia.Communication;
using NorleZo.Fiscalisation.Implementation.Slovakia.eKasa;
using NorleZo.Fiscalisation.Implementation.Slovakia.eKasa.MappingClasses;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using NorleZo.Common;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.SoapHelpers;
using System.Threading.Tasks;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.DLLUsage;
using NorleZo.Common.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using ServiceReference2;

#pragma warning disable 108, 114

namespace NorleZo.Fiscalisation.Implementation.Slovakia;

/// <summary>
/// class that implements the Trusted Fiscal Module for Slovakia
/// </summary>
public sealed class TrustedFiscalModuleSlovakia : TrustedFiscalModuleImplementationBase<ClientConfigurationSlovakia, SlovakiaFiscalisationRequiredAttribute, SlovakiaFiscalProperties>
{
    internal const bool _useStick = true;
    
    /// <summary>
    /// WORM store opened by InitializeWormStorage in the constructor. It holds RegisterLocation's
    /// request and response records, is used for fill-level checks, fusing and the raw export, and
    /// is handed to the Slovak communication implementation.
    /// </summary>
    private WormDocumentStore _wormDocumentStore;

    /// <summary>
    /// Identifier layout for stored location messages: request date (yyyy-MM-dd-HH-mm-ss), then
    /// UniqueClientId, then the header's sending count, so each name also carries the sending
    /// count.
    /// </summary>
    private const string RegisterLocationRequestIdentifierPattern = "{0}_{1}_{2}_RegisterLocationRequest";
    private const string RegisterLocationResponseIdentifierPattern = "{0}_{1}_{2}_RegisterLocationResponse";
    /// <summary>
    /// Receipt identifiers use the same three placeholders as the location ones and differ only in
    /// their suffix.
    /// </summary>
    internal const string RegisterReceiptRequestIdentifierPattern = "{0}_{1}_{2}_RegisterReceiptRequest";
    internal const string RegisterReceiptResponseIdentifierPattern = "{0}_{1}_{2}_RegisterReceiptResponse";

    /// <summary>
    /// Queue and transport to eKasa; the same object also serves as the status report and receives
    /// updated cloud credentials.
    /// </summary>
    private readonly IAuthorityCommunication<SlovakiaResponseProcessResult> _authorityCommunication;

    /// <summary>
    /// initializes the cash register
    /// </summary>
    public TrustedFiscalModuleSlovakia(FiscalClient client, ILogger logger, Action<IFiscalImplementationConfiguration> storeConfiguration,
        FiscalDataStorageProvider storageProvider, CloudService cloudService = null, string cloudApiKey = "", string cloudApiSecret = "", IotService iotService = null)
        : base(client, logger, nameof(TrustedFiscalModuleSlovakia), storeConfiguration, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
    {
        // Any non-test client stops construction here, before the WORM device is touched.
        if (!client.TestClient)
            throw new NotImplementedException("Slovakia only supported as test client - BETA version.");

        // The store is created before the communication factory, so the field is already set
        // whenever the factory lambda reads this._wormDocumentStore.
        InitializeWormStorage();

        // The factory receives the communication storage chosen by AuthorityCommunicationCreator
        // and wraps it in the Slovak implementation together with the client, the certificate
        // getter and the WORM store.
        _authorityCommunication = AuthorityCommunicationCreator.CreateAuthorityCommunication(logger, Client, storageProvider, GetClientStoragePath(),
            CloudApiKey, CloudApiSecret, CloudService,
            (communicationStorage) => new AuthorityCommunicationSlovakiaImplementation(Client, communicationStorage, GetExternalCertificate, this._wormDocumentStore, logger)
        );
    }




    protected override void OnCloudCredentialsSet()
    {
        // Passes the credentials now held in the base class on to the communication layer.
        _authorityCommunication.UpdateCloudCredentials(CloudApiKey, CloudApiSecret);
    }

    public override FiscalClientStatus FiscalClientStatus
    {
        get
        {
            // Starts from the country-independent status and overrides only State with the
            // client's own state; InitializeClient and DoStoreDocument compare that state against
            // Initialized.
            FiscalClientStatus fiscalClientStatus = GetCountryUnspecificFiscalClientStatus();
            fiscalClientStatus.State = Client.FiscalClientState;
            return fiscalClientStatus;
        }
    }

    /// <summary>
    /// sends an "InitializeClient" message to the fiscal module, should only be executed once
    /// </summary>
    /// <param name="startDocument">the initialization message</param>
    public override FiscalResponse InitializeClient(Document startDocument)
    {
        // Guards the one-time setup: a second call throws instead of fusing and registering again.
        if (FiscalClientStatus.State == FiscalClientState.Initialized)
            throw new InvalidOperationException("System has already been initialized.");

        // Fusing comes before any eKasa call and is skipped when the card is already fused.
        CheckIfStorageFusedAndFuse();

        // The external certificate is downloaded with overWrite set, before RegisterLocation
        // fetches it through GetExternalCertificate.
        DownloadExternalCertificate(null, overWrite: true);

        // Failures inside the SOAP exchange come back as the error member of the tuple. They end
        // up as printed texts rather than aborting initialisation.
        var (processResult, error) = RegisterLocation();
        // This timestamp is the start point that IsMaintenanceDue measures its five years from. It
        // is stored even when registration failed.
        ClientConfiguration.LastMaintenanceAt = DateTime.Now;
        StoreConfiguration(ClientConfiguration);

        // With no control codes, the UID, OKP, DKP and PKP entries are added with null values. The
        // offline and error texts come from the registration outcome.
        Dictionary<string, string> printingFields = PopulatePrintingFields(startDocument, null, null, error, processResult);
        return _getFiscalResponse(printingFields);
    }

    ///<inheritdoc />
    public override void MigrateClient(string serviceUrl, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
    {
        throw new NotImplementedException();
    }

    /// <inheritdoc />
    public override void MigrateClientFile(string importFile, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
    {
        throw new NotImplementedException();
    }


    public override FiscalResponse DecommissionClient(Document endDocument)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Performs document type specific business rules creates a document of the given type
    /// </summary>
    /// <param name="documentType">the type to create</param>
    /// <returns>response from the cash register system</returns>
    public override FiscalResponse CreateDocument(DocumentType documentType)
    {
        // Returns an empty response for every document type; nothing is created or sent.
        return GetEmptyFiscalResponse();
    }

    /// <summary>
    /// stores/signs a document
    /// </summary>
    /// <param name="document"></param>
    /// <returns></returns>
    public override FiscalResponse StoreDocument(Document document)
    {
        // Stores with no reprint type, so DoStoreDocument takes the numbering and sending path for
        // fiscal types.
        return DoStoreDocument(document, null);
    }

    /// <summary>
    /// Cancels a document.
    /// </summary>
    /// <param name="document"></param>
    /// <returns></returns>
    public override FiscalResponse CancelDocument(Document document)
    {
        // Cancellation sends nothing and returns an empty response.
        return GetEmptyFiscalResponse();
    }

    /// <summary>
    /// Reprints a document with a copy sign.
    /// </summary>
    /// <param name="document"></param>
    /// <param name="reason"></param>
    /// <param name="reprintType">optional => default is: COPY</param>
    /// <returns></returns>
    public override FiscalResponse ReprintDocument(Document document, string reason, ReprintType? reprintType = null)
    {
        // A missing reprint type becomes Copy, which IsCopy treats as a copy. DoStoreDocument then
        // reprints with the stored number instead of sending again.
        return DoStoreDocument(document, reprintType ?? ReprintType.Copy);
    }


    /// <summary>
    /// Registers the client's location with eKasa synchronously and returns a process result plus
    /// an optional error, with HasError telling success from failure. Anything thrown inside the
    /// try block becomes HasError with StatusCode -1 and the exception text. That includes the case
    /// where the SOAP result has neither a response nor a fault.
    /// </summary>
    public (SlovakiaResponseProcessResult, CommunicationsErrorResponse) RegisterLocation()
    {
        RegisterLocationRequest1 eKasaLocation = eKasa.Mapping.Location.GenerateEKasaLocationXML(FiscalClient, 1);
        // The location XML and the certificate are obtained outside the try block, so failures
        // there propagate to the caller.
        X509Certificate2 certificate = GetExternalCertificate(null);
        try
        {
            // Task.Run with GetResult blocks the caller until the async SOAP exchange completes,
            // within the 200-second timeout given to the client.
            var soapResult = Task.Run(async () =>
            {
                // The SOAP action is the eKasa RegisterLocation URI, and the endpoint URL depends
                // on TestClient.
                CustomSoapClient<RegisterLocationRequest, RegisterLocationResponse, EkasaFault> soapClient = new(SlovakiaConstants.Endpoint.GetUrl(FiscalClient.TestClient), "http://ekasa.gov.sk/ekasa/v1/RegisterLocation", certificate, TimeSpan.FromSeconds(200));
                // Request date and sending count are read from the generated request header, so
                // the request and response records share one identifier prefix.
                var requestDate = eKasaLocation.RegisterLocationRequest.Header.RequestDate.ToString("yyyy-MM-dd-HH-mm-ss");
                var attempt = eKasaLocation.RegisterLocationRequest.Header.SendingCount.ToString();
                var requestIdentifier = string.Format(RegisterLocationRequestIdentifierPattern, requestDate, Client.UniqueClientId, attempt);
                // The signed request is written to WORM before sending, so it is kept even if the
                // send throws; the response is written only after an answer arrives.
                _wormDocumentStore.WriteDocument(requestIdentifier, soapClient.CreateRequestString(eKasaLocation.RegisterLocationRequest, true, certificate));
                var result = await soapClient.SendAsync(eKasaLocation.RegisterLocationRequest, true, certificate);
                var responseIdentifier = string.Format(RegisterLocationResponseIdentifierPattern, requestDate, Client.UniqueClientId, attempt);
                _wormDocumentStore.WriteDocument(responseIdentifier, result.RawXml);
                return result;
            }).GetAwaiter().GetResult();
            // A fault keeps its eKasa error code and raw XML in the process result, and puts the
            // fault detail and HTTP status into the error.
            if (soapResult.Fault != null)
            {
                SlovakiaResponseProcessResult processResult = new SlovakiaResponseProcessResult()
                {
                    EkasaErrorCode = soapResult.Fault.EkasaErrorCode,
                    XmlResponse = soapResult.RawXml,
                    HasError = true
                };
                CommunicationsErrorResponse error = new()
                {
                    StatusCode = soapResult.StatusCode,
                    Error = $"Error from eKasa: {soapResult.Fault.Detail}",
                };

                return (processResult, error);
            }
            else if (soapResult.Response != null)
            {
                // A successful answer yields no error; its UUIDs and process date are copied from
                // the response header where present.
                SlovakiaResponseProcessResult processResult = new()
                {
                    XmlResponse = soapResult.RawXml,
                    HasError = false,
                    ResponseUuid = soapResult?.Response?.Header?.Uuid,
                    RequestUuid = soapResult?.Response?.Header?.RequestUuid,
                    ProcessDate = soapResult?.Response?.Header?.ProcessDate,
                };
                return (processResult, null);
            }
            else
            {
                throw new NotSupportedException("There is neither a response nor a fault from SOAP call.");
            }
        }
        catch (Exception ex)
        {
            // Only HasError is set here, so no eKasa error code reaches GetErrorText from this
            // path.
            SlovakiaResponseProcessResult processResult = new() { HasError = true };
            CommunicationsErrorResponse error = new() { StatusCode = -1, Error = ex.ToString() };

            return (processResult, error);
        }
    }

    public override string GetUniqueCashRegisterId()
    {
        // The id is built by the shared base helper from the store and terminal numbers.
        return TrustedFiscalModuleBase.GetUniqueCashRegisterId(Client.StoreNumber, Client.TerminalNumber);
    }

    /// <summary>
    /// <see cref="IFiscalExtension.GetFilesSentToAuthority"/>
    /// </summary>
    public int GetFilesSentToAuthority(Stream stream, DateTime? fromDate, DateTime? tillDate)
    {
        // Writes each queued request that is sent or answered within the date range into a ZIP on
        // the caller's stream, adding eKasa's answer next to it when one is stored. The returned
        // count covers request entries only, not response entries. A null stream is rejected
        // before anything is read.
        if (stream == null)
            throw new ArgumentNullException(nameof(stream));

        // Sent and answered: a receipt's request is answered at once (eKasa is synchronous), so it is finished (Success or
        // Error) right after sending and stays in the Sent state only until then.
        IDictionary<Guid, Guid?> docIds = _authorityCommunication.GetDocumentIdentifiers(AuthorityDocumentStatus.Sent | AuthorityDocumentStatus.Success | AuthorityDocumentStatus.Error, fromDate, tillDate);

        // The archive is opened with leaveOpen true, so disposing it finalises the ZIP but leaves
        // the caller's stream open.
        int count = 0;
        using ZipArchive archive = new(stream, ZipArchiveMode.Create, true);
        foreach (var documentKeyValuePair in docIds)
        {
            Guid documentGuid = documentKeyValuePair.Key;
            Guid? responseDocumentGuid = documentKeyValuePair.Value;

            var content = _authorityCommunication.GetAuthorityDocumentContent(documentGuid);
            // Documents without raw content get no request entry and do not add to the count,
            // though their response may still be written.
            if (content.RawData is { } contentRawData)
            {
                var entryName = $"{documentGuid}.xml";

                ZipArchiveEntry entry = archive.CreateEntry(entryName, CompressionLevel.Optimal);
                using (Stream entryStream = entry.Open())
                {
                    byte[] fileBytes = Encoding.UTF8.GetBytes(contentRawData);
                    entryStream.Write(fileBytes, 0, fileBytes.Length);
                }
                count += 1;
            }

            if (responseDocumentGuid is { } responseGuid)
            {
                var response = _authorityCommunication.GetResponse(responseGuid);
                if (response is not null)
                {

                    // The response entry is named after the request document's GUID, not the
                    // response GUID, so the pair reads {guid}.xml and {guid}_response.xml.
                    var responseEntryName = $"{documentGuid}_response.xml";

                    ZipArchiveEntry entry = archive.CreateEntry(responseEntryName, CompressionLevel.Optimal);
                    using (Stream entryStream = entry.Open())
                    {
                        byte[] fileBytes = Encoding.UTF8.GetBytes(response);
                        entryStream.Write(fileBytes, 0, fileBytes.Length);
                    }
                }
            }
        }

        return count;
    }

    public bool ExportWormData(Stream stream)
    {
        // Returns false when no WORM store is open; otherwise the stored contents are packed by
        // CreateZipedData and true is returned.
        if (_wormDocumentStore is null)
            return false;

        // The first tuple member is what CreateZipedData classifies and packs.
        var (keys, entries) = _wormDocumentStore.ExportWormData();

        CreateZipedData(stream, keys);

        return true;
    }

    /// <summary>
    /// <see cref="TrustedFiscalModuleImplementationBase{TClientConfiguration,TFiscalisationRequiredAttribute,TFiscalProperties}.ValidateDocumentImplementation"/>
    /// </summary>
    protected override List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null)
    {
        // Validation is delegated to SlovakiaValidation and depends only on the document.
        return SlovakiaValidation.ValidateDocument(document);
    }

    /// <summary>
    /// Create an empty fiscal response
    /// </summary>
    /// <returns></returns>
    protected override FiscalResponse GetEmptyFiscalResponse()
    {
        // Empty here means no printing fields, no additional fields and no user messages.
        return _getFiscalResponse();
    }

    #region PrivateMembers

    /// <summary>
    /// Status queries of the base class are answered by the same communication object that sends
    /// the documents.
    /// </summary>
    protected override IAuthorityCommunicationStatusReport AuthorityCommunicationStatusReport => _authorityCommunication;

    /// <summary>
    /// returns a new default fiscal response
    /// </summary>
    /// <returns>fiscal response</returns>
    private FiscalResponse _getFiscalResponse(Dictionary<string, string> printingFields = null, Dictionary<string, object> additionalFields = null, List<string> userMessages = null)
    {
        // Every response this class builds goes through here, carrying the cash register id
        // together with the optional dictionaries and messages.
        return FiscalResponseSlovakia.GetFiscalResponseSlovakia(0, null, 0L, ",", GetUniqueCashRegisterId(), string.Empty, printingFields, additionalFields, string.Empty, string.Empty, userMessages);
    }

    /// <summary>
    /// returns the fiscal response for a fiscalised document
    /// </summary>
    /// <returns>fiscal response</returns>
    private FiscalResponse _getFiscalResponseReceipt(
        Dictionary<string, string> printingFields,
        ReprintType? reprintType,
        bool isCopy,
        ControlCodes controlCodes,
        SlovakiaResponseProcessResult processResult,
        Document document,
        string fiscalDocumentNumber,
        List<string> userMessages
        )
    {
        // Copies omit OKP and DokladId, the latter holding the eKasa UID. DKP, both UUIDs, the
        // process date and the eKasa error code are passed whether or not the document is a copy.
        Dictionary<string, object> additionalFields = new Dictionary<string, object>
        {
            { "ReprintType", reprintType },
            { "Okp", isCopy ? null : controlCodes?.Okp },
            { "DkpCode",  controlCodes?.DkpCode  },
            { "Uuid", processResult?.ResponseUuid },
            { "RequestUuid", processResult?.RequestUuid },
            { "ProcessDate", processResult?.ProcessDate },
            { "DokladId", isCopy ? null : controlCodes?.Uid },
            { "EkasaErrorCode", processResult?.EkasaErrorCode },
        };

        FiscalResponse fiscalResponse = _getFiscalResponse(printingFields, additionalFields, userMessages);

        // PKP becomes the signature only for an original, non-training document that is not one of
        // the three form types or a delivery note; otherwise Signature is null.
        fiscalResponse.Signature = isCopy ||
                                   IsTestAndTraining(document) ||
                                   document.DocumentType == DocumentType.FormNFRF ||
                                   document.DocumentType == DocumentType.FormOR ||
                                   document.DocumentType == DocumentType.FormOF ||
                                   document.DocumentType == DocumentType.DeliveryNote
                                   ? null
                                   : controlCodes.Pkp;
        // Copies carry neither a UID nor a QR code.
        fiscalResponse.AssignedFiscalUniqueId = isCopy ? null : controlCodes.Uid;
        fiscalResponse.QrCode = isCopy ? null : controlCodes.QrCode;
        fiscalResponse.FiscalDocumentNumber = fiscalDocumentNumber;

        // There are three outcomes. No error with eKasa code 0 leaves the response as is, an HTTP
        // status of 400 or above throws, and any other failure only sets ErrorDescription, e.g.
        // "Error (-105)".
        if (!processResult.HasError && processResult?.EkasaErrorCode == 0)
        {
            //ok
        }
        else if (processResult.StatusCode >= 400)
        {
            // The exception message joins with " / " the bilingual texts that GetErrorText put
            // into the printing fields, Slovak before English. For example, code -2 with status
            // 500 yields the four -2 texts joined. Unknown codes leave only an earlier
            // ErrorDescription, if any.
            List<string> errors = new();
            if (printingFields?.TryGetValue("Np_ErrorTextSk", out string np_ErrorTextSk) == true)
                errors.Add(np_ErrorTextSk);

            if (printingFields?.TryGetValue("Np_CorrectiveInstructionSk", out string np_CorrectiveInstructionSk) == true)
                errors.Add(np_CorrectiveInstructionSk);

            if (printingFields?.TryGetValue("Np_ErrorTextEn", out string np_ErrorTextEn) == true)
                errors.Add(np_ErrorTextEn);

            if (printingFields?.TryGetValue("Np_CorrectiveInstructionEn", out string np_CorrectiveInstructionEn) == true)
                errors.Add(np_CorrectiveInstructionEn);

            // if we already have another error description throw it also
            if (!string.IsNullOrEmpty(fiscalResponse.ErrorDescription))
                errors.Add(fiscalResponse.ErrorDescription);

            throw new InvalidOperationException(string.Join(" / ", errors));
        }
        else
        {
            fiscalResponse.ErrorDescription = $"{"Error"}{(processResult != null ? $" ({processResult.EkasaErrorCode})" : "")}";
        }
        return fiscalResponse;
    }

    /// <summary>
    /// Maps an eKasa error code to four texts in order: Slovak error, Slovak instruction, English
    /// error, English instruction. Null and unlisted codes return four nulls, which
    /// PopulatePrintingFields then skips.
    /// </summary>
    private static (string, string, string, string) GetErrorText(int? serverErrorCode)
    {
        switch (serverErrorCode)
        {
            // Codes -2 to -111 end their instructions by asking to issue the receipt as OFFLINE;
            // from -112 on, the texts ask only for correcting the data.
            case -2:
                return (
                    "Chyba e-kasa (-2): Zlé vstupné hodnoty.",
                    "Skontrolujte vyplnené polia dokladu, opravte a odošlite znova. Doklad vyhotovte ako OFFLINE.",
                    "e-kasa error (-2): Invalid input values.",
                    "Check the fields, correct them and resend. Issue the receipt as OFFLINE."
                );
            case -8:
                return (
                    "Chyba e-kasa (-8): Nepodporovaná verzia rozhrania.",
                    "Aktualizujte pokladničný program/middleware a odošlite doklad znova. Doklad vyhotovte ako OFFLINE.",
                    "e-kasa error (-8): Unsupported interface version.",
                    "Update POS/middleware and resend. Issue the receipt as OFFLINE."
                );

            case -10:
                return (
                    "Chyba e-kasa (-10): Chyba v podpise dátovej správy.",
                    "Skontrolujte certifikát/podpis, po oprave odošlite znova. Doklad vyhotovte ako OFFLINE.",
                    "e-kasa error (-10): Error in the data message signature.",
                    "Check certificate/signature and resend. Issue the receipt as OFFLINE."
                );

            case -12:
                return (
                    "Chyba e-kasa (-12): Nesprávny formát certifikátu.",
                    "Použite platný certifikát alebo obnovte autentifikačné údaje. Doklad vyhotovte ako OFFLINE.",
                    "e-kasa error (-12): Incorrect certificate format.",
                    "Use a valid certificate or refresh authentication data. Issue the receipt as OFFLINE."
                );

            case -13:
                return (
                    "Chyba e-kasa (-13): Certifikát nie je platný.",
                    "Obnovte/nahrajte nové autentifikačné údaje a odošlite doklad znova. Doklad vyhotovte ako OFFLINE.",
                    "e-kasa error (-13): Certificate is not valid.",
                    "Upload renewed authentication data and resend. Issue the receipt as OFFLINE."
                );

            case -100:
                return (
                    "Chyba e-kasa (-100): Nesprávna hodnota PKP.",
                    "Skontrolujte výpočet podpisového kódu (PKP) v POS/middleware. Doklad vyhotovte ako OFFLINE.",
                    "e-kasa error (-100): Incorrect PKP value.",
                    "Check PKP computation in POS/middleware. Issue OFFLINE."
                );

            case -101:
                return (
                    "Chyba e-kasa (-101): DIČ sa nezhoduje s DIČ v certifikáte.",
                    "Skontrolujte nastavenie podnikateľa v pokladnici. Doklad vyhotovte ako OFFLINE.",
                    "e-kasa error (-101): VAT number mismatch.",
                    "Check VAT number settings. Issue OFFLINE."
                );

            case -102:
                return (
                    "Chyba e-kasa (-102): Kód ORP sa nezhoduje s certifikátom.",
                    "Skontrolujte, či je správne priradený kód ORP. Doklad vyhotovte ako OFFLINE.",
                    "e-kasa error (-102): ORP code mismatch.",
                    "Verify ORP code. Issue OFFLINE."
                );

            case -103:
                return (
                    "Chyba e-kasa (-103): Nesprávny dátum/čas dokladu (je v budúcnosti).",
                    "Upravte čas pokladnice a odošlite znova. Doklad vyhotovte ako OFFLINE.",
                    "e-kasa error (-103): Issue time is in the future.",
                    "Correct device time and resend. Issue OFFLINE."
                );

            case -104:
                return (
                    "Chyba e-kasa (-104): Nesprávny dátum/čas vytvorenia.",
                    "Nastavte správny systémový čas a znova odošlite. Doklad vyhotovte ako OFFLINE.",
                    "e-kasa error (-104): Creation timestamp is in the future.",
                    "Adjust system time and resend. Issue OFFLINE."
                );

            case -105:
                return (
                    "Chyba e-kasa (-105): Dátum/čas dokladu je príliš starý.",
                    "Skontrolujte čas zariadenia. Doklad vyhotovte ako OFFLINE a odošlite v lehote.",
                    "e-kasa error (-105): Document too old.",
                    "Check device time. Issue OFFLINE and send in allowed period."
                );

            case -106:
                return (
                    "Chyba e-kasa (-106): Doklad má dátum pred spustením systému.",
                    "Upravte dátum/čas v pokladnici. Doklad vyhotovte ako OFFLINE.",
                    "e-kasa error (-106): Issue time before system start.",
                    "Correct time and issue OFFLINE."
                );

            case -107:
                return (
                    "Chyba e-kasa (-107): Vytvorenie dokladu je pred spustením systému.",
                    "Nastavte správny čas. Doklad vyhotovte ako OFFLINE.",
                    "e-kasa error (-107): Creation time before system start.",
                    "Adjust time and issue OFFLINE."
                );

            case -108:
                return (
                    "Chyba e-kasa (-108): Nesprávny čas pri údajoch o polohe.",
                    "Upravte čas a odošlite znova. Doklad vyhotovte ako OFFLINE.",
                    "e-kasa error (-108): Invalid timestamp in location data.",
                    "Correct device time and resend. Issue OFFLINE."
                );

            case -109:
                return (
                    "Chyba e-kasa (-109): Údaje o polohe majú starý čas.",
                    "Synchronizujte čas zariadenia. Doklad vyhotovte ako OFFLINE.",
                    "e-kasa error (-109): Location data too old.",
                    "Sync time and issue OFFLINE."
                );

            case -110:
                return (
                    "Chyba e-kasa (-110): Údaje o polohe sú pred spustením systému.",
                    "Nastavte čas. Doklad vyhotovte ako OFFLINE.",
                    "e-kasa error (-110): Location data before system start.",
                    "Correct time and issue OFFLINE."
                );

            case -111:
                return (
                    "Chyba e-kasa (-111): Nesprávna hodnota OKP.",
                    "Skontrolujte výpočet OKP v pokladnici/middleware. Doklad vyhotovte ako OFFLINE.",
                    "e-kasa error (-111): Incorrect OKP.",
                    "Check OKP calculation. Issue OFFLINE."
                );

            case -112:
                return (
                    "Chyba e-kasa (-112): Chýba číslo faktúry pri Úhrade faktúry.",
                    "Doplňte číslo faktúry a odošlite znova.",
                    "e-kasa error (-112): Invoice number is required.",
                    "Fill invoice number and resend."
                );

            case -113:
                return (
                    "Chyba e-kasa (-113): Rozpis DPH sem nepatrí.",
                    "Odstráňte rozpis DPH z dokladu a odošlite znova.",
                    "e-kasa error (-113): VAT breakdown must not be filled.",
                    "Remove VAT breakdown and resend."
                );

            case -114:
                return (
                    "Chyba e-kasa (-114): Tento typ dokladu nesmie obsahovať položky.",
                    "Odstráňte položky.",
                    "e-kasa error (-114): This document type must not contain items.",
                    "Remove the items."
                );

            case -115:
                return (
                    "Chyba e-kasa (-115): Číslo faktúry sem nepatrí.",
                    "Odstráňte ho a odošlite znova.",
                    "e-kasa error (-115): Invoice number must not be included.",
                    "Remove it and resend."
                );

            case -116:
                return (
                    "Chyba e-kasa (-116): Doklad musí obsahovať položky.",
                    "Pridajte aspoň jednu položku.",
                    "e-kasa error (-116): Items are required.",
                    "Add an item."
                );

            case -117:
                return (
                    "Chyba e-kasa (-117): Chýba referenčné číslo pri vratke/opravnej položke.",
                    "Doplňte referenciu.",
                    "e-kasa error (-117): Reference number required for returned/corrective item.",
                    "Fill reference number."
                );

            case -118:
                return (
                    "Chyba e-kasa (-118): Pri tomto type položky nesmie byť referenčné číslo.",
                    "Odstráňte ho.",
                    "e-kasa error (-118): Reference number not allowed.",
                    "Remove it."
                );

            case -119:
                return (
                    "Chyba e-kasa (-119): Rozpis DPH je povinný.",
                    "Doplňte rozpis DPH a odošlite znova.",
                    "e-kasa error (-119): VAT breakdown required.",
                    "Fill VAT breakdown and resend."
                );

            case -120:
                return (
                    "Chyba e-kasa (-120): Nesúlad v základnej sadzbe DPH.",
                    "Vyplňte obe hodnoty alebo ich odstráňte.",
                    "e-kasa error (-120): Basic VAT mismatch.",
                    "Fill both values or remove both."
                );

            case -121:
                return (
                    "Chyba e-kasa (-121): Nesúlad v zníženej sadzbe DPH.",
                    "Vyplňte obe hodnoty alebo ich odstráňte.",
                    "e-kasa error (-121): Reduced VAT mismatch.",
                    "Fill both values or remove both."
                );

            case -122:
                return (
                    "Chyba e-kasa (-122): ID kupujúceho a typ ID musia byť obidve alebo žiadne.",
                    "Upravte údaje.",
                    "e-kasa error (-122): Buyer ID and type must both be filled or neither.",
                    "Adjust the values."
                );

            case -123:
                return (
                    "Chyba e-kasa (-123): ID kupujúceho sem nepatrí.",
                    "Odstráňte ho.",
                    "e-kasa error (-123): Buyer ID not allowed.",
                    "Remove it."
                );

            case -124:
                return (
                    "Chyba e-kasa (-124): Chýba číslo paragónu.",
                    "Zadajte číslo paragónu.",
                    "e-kasa error (-124): Paragon number required.",
                    "Enter the paragon number."
                );

            case -125:
                return (
                    "Chyba e-kasa (-125): Číslo paragónu nie je povolené.",
                    "Odstráňte ho alebo zmeňte typ dokladu.",
                    "e-kasa error (-125): Paragon number not allowed.",
                    "Remove it or change document type."
                );

            case -126:
                return (
                    "Chyba e-kasa (-126): Tento typ dokladu nemôže byť paragón.",
                    "Zvoľte správny typ dokladu.",
                    "e-kasa error (-126): This document cannot be a paragon.",
                    "Select the correct type."
                );

            case -127:
                return (
                    "Chyba e-kasa (-127): Kladná položka nemôže mať zápornú cenu.",
                    "Upravte cenu položky.",
                    "e-kasa error (-127): Positive item cannot have negative price.",
                    "Correct the price."
                );

            case -128:
                return (
                    "Chyba e-kasa (-128): Tento typ položky nemôže mať kladnú cenu.",
                    "Upravte hodnotu.",
                    "e-kasa error (-128): This item type cannot have positive price.",
                    "Correct the value."
                );

            case -129:
                return (
                    "Chyba e-kasa (-129): ID predávajúceho a typ ID musia byť obidve alebo žiadne.",
                    "Upravte údaje.",
                    "e-kasa error (-129): Seller ID and type must both be filled or neither.",
                    "Adjust data."
                );

            case -130:
                return (
                    "Chyba e-kasa (-130): Pri sadzbe 20 %/10 % nesmie byť slovná informácia.",
                    "Odstráňte ju.",
                    "e-kasa error (-130): Text information not allowed for 20%/10% tax rate.",
                    "Remove it."
                );

            case -131:
                return (
                    "Chyba e-kasa (-131): Pri tomto type položky nesmie byť číslo jednoúčelového poukazu.",
                    "Odstráňte ho.",
                    "e-kasa error (-131): Single-purpose voucher number not allowed.",
                    "Remove it."
                );
            case -132:
                return (
                    "Chyba e-kasa (-132): Nesprávna časová zóna.",
                    "Nastavte správnu časovú zónu zariadenia a skúste znova.",
                    "e-kasa error (-132): Incorrect time zone.",
                    "Set correct timezone."
                );

            case -133:
                return (
                    "Chyba e-kasa (-133): Parameter pre unikátny identifikátor kupujúceho nie je povolený.",
                    "Odstráňte ho z dokladu.",
                    "e-kasa error (-133): Buyer unique identifier not allowed.",
                    "Remove it."
                );
        }

        // Reached for null and for every code not handled in the switch.
        return (null, null, null, null);
    }
    
    #region helper functions
    /// <summary>
    /// Builds the printed field map. Each key is added at most once per call, since Dictionary.Add
    /// throws on a repeated key. Null control codes or a null process result give null values or no
    /// error texts instead of failing, but a null document throws.
    /// </summary>
    private Dictionary<string, string> PopulatePrintingFields(Document document, ReprintType? reprintType, ControlCodes controlCodes, CommunicationsErrorResponse error, SlovakiaResponseProcessResult processResult, decimal? rounding = null)
    {
        if (document == null) throw new ArgumentNullException(nameof(document));

        Dictionary<string, string> printingFields = new();
        // Amounts and dates are formatted with the Slovak culture, so a rounding of 0.02 prints as
        // 0,02.
        var culture = CultureInfo.GetCultureInfo(
            "sk-SK");

        // The rounding field appears only when a non-zero amount was passed, such as the amount
        // returned by receipt generation.
        if (rounding != null && rounding != 0)
            printingFields.Add("Zaokrúhlenie", ((decimal)rounding).ToString(culture));

        #region base messages
        //base msgs
        if (IsOffline(error))
            printingFields.Add("Np_OfflineFromAuthorities", "OFF-LINE DOKLAD");

        (string errorMessageSk, string helpMessageSk, string errorMessageEn, string helpMessageEn) = GetErrorText(processResult?.EkasaErrorCode);
        // Each of the four texts is added only when GetErrorText knew the code. These keys are
        // what _getFiscalResponseReceipt reads back to build its exception message.
        if (errorMessageSk != null)
            printingFields.Add("Np_ErrorTextSk", errorMessageSk);
        if (helpMessageSk != null)
            printingFields.Add("Np_CorrectiveInstructionSk", helpMessageSk);
        if (errorMessageEn != null)
            printingFields.Add("Np_ErrorTextEn", errorMessageEn);
        if (helpMessageEn != null)
            printingFields.Add("Np_CorrectiveInstructionEn", helpMessageEn);
        #endregion


        // Training documents are marked as invalid on print.
        if (IsTestAndTraining(document))
            printingFields.Add("Np_TrainingDocument01", "NEPLATNÝ DOKLAD");

        #region slovakia specific fields

        // Paragon fields are added only when ParagonDocument is true; a missing issue date prints
        // as an empty string.
        if (document.ParagonDocument == true)
        {
            printingFields.Add("Np_ParagonNumber", document.ParagonNumber);
            printingFields.Add("Np_ParagonIssueDate", document.ParagonIssueDate?.DateTime.ToString(culture) ?? string.Empty);
        }

        // DKP is null whenever no control codes were passed.
        printingFields.Add("DKP", controlCodes?.DkpCode);
        printingFields.Add("IČ_DPH", FiscalClient.CompanyVatNumber);
        // SPOLU is the gross total minus the sum of item gross values, passed through eKasa
        // rounding. For example, 10.00 against items of 9.98 hands 0.02 to EKasaRounding.
        printingFields.Add("SPOLU", eKasa.Mapping.Receipt.EKasaRounding(document.GetTotalGrossAmount() - document.GetItemPositions().Sum(p => p.GrossValue)).ToString(culture));
        printingFields.Add("Dátum", document.BookDate.DateTime.ToString(culture));

        if (IsCopy(reprintType))
        { //copy
            // Copies print the copy mark only, with no UID, OKP, PKP or QR note.
            printingFields.Add("Np_Duplicate", "KÓPIA");
        }
        else
        {
            // Originals get the QR verification note plus UID and OKP. PKP is left out for the
            // same four types whose Signature is null.
            printingFields.Add("Np_NoteLong", "OVERTE DOKLAD POMOCOU QR KÓDU");
            printingFields.Add("UID", controlCodes?.Uid);
            printingFields.Add("OKP", controlCodes?.Okp);
            if (document.DocumentType is not (DocumentType.FormNFRF or DocumentType.FormOR or DocumentType.FormOF or DocumentType.DeliveryNote))
                printingFields.Add("PKP", controlCodes?.Pkp);
        }
        #endregion

        return printingFields;
    }

    /// <summary>
    /// Adds some special jits to indicate that this document is non fiscal only.
    /// </summary>
    /// <param name="document"></param>
    /// <param name="reprintType"></param>
    /// <returns></returns>
    private static Dictionary<string, string> PopulatePrintingFieldsForVoid(Document document, ReprintType? reprintType)
    {
        // Builds the minimal field map for void-like types: the enum name of the type and a
        // non-fiscal notice, plus the copy mark when reprinted as a copy. Nothing is sent to
        // eKasa.
        if (document == null) throw new ArgumentNullException(nameof(document));

        Dictionary<string, string> printingFields = new();

        if (IsVoid(document))
        {
            printingFields.Add("Np_NonFiscalDocument01", Enum.GetName(typeof(DocumentType), document.DocumentType));
            printingFields.Add("Np_NonFiscalDocument02", "Toto nie je fiškálny dokument.");
        }

        if (IsCopy(reprintType))
        { //copy
            printingFields.Add("Np_Duplicate", "KÓPIA");
        }

        return printingFields;
    }
    #endregion

    /// <summary>
    /// Central store path. After checking that the client is initialised, it branches: fiscal
    /// document types end as void, copy or sent original, ChangeCertificate returns only warnings,
    /// and all other types get an empty response.
    /// </summary>
    private FiscalResponse DoStoreDocument(Document document, ReprintType? reprintType)
    {
        if (FiscalClientStatus.State != FiscalClientState.Initialized)
            throw new InvalidOperationException("System must be initialized first.");

        List<string> userMessages = new List<string>();

        // Membership in the configured fiscal document types decides whether the document heads
        // towards eKasa at all. Void-like types inside that set are still answered without
        // sending.
        if (document.DocumentType.In(((SlovakiaFiscalProperties)CountryProperties).FiscalDocumentTypes))
        {
            if (IsVoid(document))
            { //if void this is a non fiscal document -> return
                _logger.LogDebug("Document with guid '{DocumentGuid}' and type '{DocumentType}' not signed, because it is a void document.", document.DocumentGuid, document.DocumentType);
                return _getFiscalResponse(PopulatePrintingFieldsForVoid(document, reprintType));
            }

            // A copy reprints a receipt eKasa has already registered: it keeps the stored receipt's number and is
            // neither numbered nor sent again.
            if (IsCopy(reprintType))
            {
                // A stored number that is missing or not a valid uint becomes 0 for the
                // regenerated XML, while the response keeps the stored string as is, possibly
                // null.
                string copyNumber = FiscalStorageProvider.DocumentStorageProvider.GetDocumentResponse(document.DocumentGuid)?.FiscalDocumentNumber;
                // The receipt XML is regenerated only to obtain the cash register code for DKP;
                // nothing is queued.
                var (copyReceipt, copyRounding) = NorleZo.Fiscalisation.Implementation.Slovakia.eKasa.Mapping.Receipt.GenerateEKasaReceiptXML(document, FiscalClient, ClientConfiguration, 1, uint.TryParse(copyNumber, out uint number) ? number : 0, GetExternalCertificate(null));
                FiscalResponse copy = _getFiscalResponse(PopulatePrintingFields(document, reprintType, new ControlCodes { DkpCode = copyReceipt.RegisterReceiptRequest.ReceiptData.CashRegisterCode }, null, null, copyRounding), new Dictionary<string, object> { { "ReprintType", reprintType } });
                copy.FiscalDocumentNumber = copyNumber;
                return copy;
            }

            // A full WORM store stops the send before a number is derived or any XML is built.
            if (IsStickFull())
                throw new InvalidOperationException("Chyba e-kasa / CHDÚ je zaplnené. Z tohto dôvodu už nie je možné odosielať doklady. / e-kasa error / The WORM stick is full. For this reason, it is no longer possible to send receipts.");


            // The number follows the last stored response within the same year and month and
            // restarts at 1 otherwise, as GetNewFiscalDocumentNumber computes.
            uint fiscalDocumentNumber = GetNewFiscalDocumentNumber(TrustedFiscalModule, document);
            X509Certificate2 certificate = GetExternalCertificate(null);
            // The mapping returns the signed request together with an amount that is printed as
            // the rounding field.
            var (eKasaFormNFRF, confirmationAmount) = NorleZo.Fiscalisation.Implementation.Slovakia.eKasa.Mapping.Receipt.GenerateEKasaReceiptXML(document, FiscalClient, ClientConfiguration, 1, fiscalDocumentNumber, certificate);
            string contentToBeFiscalized = NorleZo.Fiscalisation.Implementation.Slovakia.eKasa.Mapping.Receipt.CreateXML(eKasaFormNFRF);
            var data = new AuthorityCommunicationTransferData(contentToBeFiscalized);

            ExecuteBeforeSendingTransaction(document);
            // EnqueueDocument reports the outcome through error; the error type drives the offline
            // audit entries and user messages below.
            var processResult = _authorityCommunication.EnqueueDocument(document.DocumentGuid, data, out CommunicationsErrorResponse error);
            var errorType = error.GetErrorType();


            // A server or connection error logs ServerNotAvailable only on the transition into
            // offline, that is, when the service was not already offline before.
            if (errorType == AuthorityCommunicationError.ServerError || errorType == AuthorityCommunicationError.ConnectionError)
            {
                if (!error.ServiceWasOfflineBefore)
                {
                    TrustedFiscalModule.AddAuditLog(
                        new AuditLogEntry(Client.UniqueClientId, DateTime.Now, LogEntryType.ServerNotAvailable, "AUTO", document?.DocumentGuid,
                            document?.User),
                        true,
                        out _
                    );
                }
            }

            // The reverse transition: any other outcome after a previously offline state logs
            // ServerNowOnline.
            if (errorType != AuthorityCommunicationError.ServerError && errorType != AuthorityCommunicationError.ConnectionError && error.ServiceWasOfflineBefore)
            {
                TrustedFiscalModule.AddAuditLog(
                    new AuditLogEntry(Client.UniqueClientId, DateTime.Now, LogEntryType.ServerNowOnline, "AUTO", document?.DocumentGuid,
                        document?.User),
                    true,
                    out _
                );
            }

            ExecuteAfterSendingTransaction(document);

            // UID and QR code come from eKasa's answer and are empty strings when none arrived.
            // PKP and OKP are read from the request's first validation-code text, so they exist
            // even offline.
            var controlCodes = new ControlCodes()
            {
                Uid = processResult?.Uid ?? "",
                Pkp = eKasaFormNFRF.RegisterReceiptRequest.ValidationCode.PKP.Text[0],
                Okp = eKasaFormNFRF.RegisterReceiptRequest.ValidationCode.OKP.Text[0],
                QrCode = processResult?.QrCode ?? "",
                DkpCode = eKasaFormNFRF?.RegisterReceiptRequest?.ReceiptData?.CashRegisterCode,
            };

            Dictionary<string, string> printingFields = PopulatePrintingFields(document, reprintType, controlCodes, error, processResult, confirmationAmount);

            // Offline documents also get a bilingual user message asking for the receipt to be
            // sent within 96 hours.
            if (IsOffline(error))
                userMessages.Add("e-kasa / Server je zaneprázdnený / nedostupný. Doklad vyhotovte ako OFFLINE a odošlite do 96 hodín. / e-kasa / Server busy/unavailable. Issue OFFLINE and send within 96 hours.");

            bool isCopy = IsCopy(reprintType);
            // isCopy is false here because copies returned earlier, so the receipt response
            // carries OKP, UID and QR code.
            return _getFiscalResponseReceipt(printingFields, reprintType, isCopy, controlCodes, processResult, document, fiscalDocumentNumber.ToString(), userMessages);

        }
        else if (document.DocumentType == DocumentType.ChangeCertificate)
        {
            // ChangeCertificate only reports certificate validity, WORM fill level and maintenance
            // as user messages; no document is sent.
            X509Certificate2 externalCert = GetExternalCertificate(null);
            // An expired certificate is reported first. The not-yet-valid branch is then reached
            // when NotBefore lies in the future.
            if (externalCert.NotAfter < DateTime.UtcNow)
            {
                userMessages.Add("Chyba e-kasa / Autentifikačné údaje exspirovali. Online odosielanie nie je možné. Obnovte údaje a odošlite čakajúce doklady. / e-kasa error / Authentication data expired. Renew them and send pending receipts.");
            }
            else if (DateTime.UtcNow < externalCert.NotBefore || DateTime.UtcNow > externalCert.NotAfter)
            {
                userMessages.Add("Certifikát ešte nie je platný. / Certificate is not yet valid.");
            }
            else if (externalCert.NotAfter < DateTime.UtcNow.AddDays(60))
            {
                // Within 60 days of expiry, the remaining days are truncated to whole days, e.g.
                // 12.7 days prints as 12.
                var remainingDays = (externalCert.NotAfter - DateTime.UtcNow).TotalDays;
                userMessages.Add(
                    $"Upozornenie e-kasa / Autentifikačné údaje čoskoro exspirujú. Obnovte ich, aby bolo možné naďalej odosielať doklady. Zostávajúce dni: {(int)remainingDays} / e-kasa warning / Authentication data will expire soon. Renew them to keep sending receipts. Remaining days: {(int)remainingDays}");
            }

            // The full and almost-full messages exclude each other: the almost-full message
            // appears only when the full check is false.
            if (IsStickFull())
                userMessages.Add("Upozornenie e-kasa / CHDÚ je zaplnené. Vykonajte export/výmenu CHDÚ, inak nebude možné evidovať doklady / e-kasa warning / WORM stick is full. Export/replace it to keep recording receipts.");
            else if (IsStickAlmostFull())
                userMessages.Add("Upozornenie e-kasa / CHDÚ je takmer zaplnené. Vykonajte export/výmenu CHDÚ, inak nebude možné evidovať doklady / e-kasa warning / WORM stick is almost full. Export/replace it to keep recording receipts.");

            // Maintenance is due five years after LastMaintenanceAt, which InitializeClient sets.
            if (IsMaintenanceDue())
                userMessages.Add($"Upozornenie e-kasa / ÚDRŽBA JE VYŽADOVANÁ: Údržba je splatná. Údržbu je potrebné vykonať po {5} rokoch / e-kasa warning / MAINTENANCE REQUIRED: Maintenance is due. Maintenance must be performed after {5} years.");

            return _getFiscalResponse(null, null, userMessages);
        }

        // Types outside the fiscal set that are not ChangeCertificate are logged and answered with
        // an empty response.
        _logger.LogDebug("Document with guid '{DocumentGuid}' and type '{DocumentType}' not signed.", document.DocumentGuid, document.DocumentType);
        return GetEmptyFiscalResponse();
    }

    private static bool IsCopy(ReprintType? reprintType)
    {
        // Both Copy and TestDocument count as copies; null means an original.
        return reprintType is { } rT && (rT == ReprintType.Copy || rT == ReprintType.TestDocument);
    }

    private bool IsStickAlmostFull()
    {
        // Almost full means fewer than 250 units are left between WormSize and CurrentSize.
        return HasStickRemainingBlocks(250);
    }

    private bool IsStickFull()
    {
        // Full means the remaining amount is below zero, i.e. CurrentSize is above WormSize.
        return HasStickRemainingBlocks(0);
    }

    private bool HasStickRemainingBlocks(int remainingBlocks)
    {
        // Status is refreshed before every check, so the sizes reflect the device at call time.
        // For example, WormSize 10000 and CurrentSize 9800 leave 200, which is below 250 but not
        // below 0.
        _wormDocumentStore.WormHardware.RefreshStatus();
        int remaining = (int)(_wormDocumentStore.WormHardware.WormSize - _wormDocumentStore.WormHardware.CurrentSize);
        return remaining < remainingBlocks;
    }

    private bool IsMaintenanceDue()
    {
        if (ClientConfiguration.LastMaintenanceAt != null)
        {
            // Five years are added to the stored offset and compared with local now, so a
            // maintenance recorded at initialisation turns due on the same calendar date five
            // years later.
            return ((DateTimeOffset)ClientConfiguration.LastMaintenanceAt).AddYears(5) <= DateTime.Now;
        }
        else
        {
            // Without a recorded maintenance date, nothing is due.
            return false;
        }
    }

    private bool IsOffline(CommunicationsErrorResponse error)
    {
        // Offline when the given error is a connection or server error, or when the communication
        // layer itself reports the service offline, so even a null error can count as offline.
        return (error != null && (error?.GetErrorType() == AuthorityCommunicationError.ConnectionError || error?.GetErrorType() == AuthorityCommunicationError.ServerError)) || _authorityCommunication.IsServiceOffline();
    }

    /// <summary>
    /// Types listed here get the void response in DoStoreDocument even when they are among the
    /// configured fiscal types; every other type is treated as a normal fiscal document.
    /// </summary>
    private static bool IsVoid(Document document)
    {
        // all others except normal documents (receipts, refunds etc.) are non fiscal documents
        return document.DocumentType switch
        {
            DocumentType.BuyVoid => true,
            DocumentType.SaleVoid => true,
            DocumentType.RefundVoid => true,
            DocumentType.RefundReturnVoid => true,
            DocumentType.BankTransaction => true,
            DocumentType.Order => true,
            DocumentType.Quotation => true,
            DocumentType.ChangeCertificate => true,
            DocumentType.PartialInvoice => true,
            DocumentType.PartialInvoiceCreditNote => true,
            DocumentType.CorrectedPartialSaleInvoice => true,
            DocumentType.OrderCancellation => true,
            DocumentType.RoundingDifference => true,
            _ => false
        };
    }

    private void CheckIfStorageFusedAndFuse()
    {
        // Fusing happens only when a store exists and its card is not yet fused, and the status is
        // refreshed right after.
        if (_wormDocumentStore != null && !_wormDocumentStore.WormHardware.IsCardFused)
        {
            _wormDocumentStore.WormHardware.Fuse();
            _wormDocumentStore.WormHardware.RefreshStatus();
        }
    }

    private void InitializeWormStorage()
    {
        // The store is created only once; a later call keeps the existing one.
        if (_wormDocumentStore is null)
        {
            var wormDeviceHardware = new WormHardwareDeviceDll();
            wormDeviceHardware.RefreshStatus();
            string wormDeviceHardwareVersion = wormDeviceHardware.GetVersion();
            // An unsupported firmware version only logs a warning; the store is still created and
            // used.
            if (!_IsVersionCompatible(wormDeviceHardwareVersion))
            {
                _logger.LogWarning("Incompatible WORM hardware version detected: {Version}", wormDeviceHardwareVersion);
            }

            _wormDocumentStore = new WormDocumentStore(_logger, wormDeviceHardware, Client.UniqueClientId);
        }
    }

    private bool _IsVersionCompatible(string version)
    {
        // The version is compatible when any supported hardware entry skips the check or lists
        // this exact firmware string.
        return ((SlovakiaFiscalProperties)CountryProperties).SupportedHardwareVersions.Any(hardware => hardware.NoVersionCheck || hardware.SupportedFirmwareVersions.Contains(version));
    }
    #endregion
    /// <summary>
    /// Empty hook called just before EnqueueDocument in DoStoreDocument.
    /// </summary>
    public void ExecuteBeforeSendingTransaction(Document document)
    {
    }

    /// <summary>
    /// Empty hook called after the offline audit handling in DoStoreDocument.
    /// </summary>
    public void ExecuteAfterSendingTransaction(Document document)
    {
    }

    internal static bool IsTestAndTraining(Document document)
    {
        // Training is decided solely by the document's IsTraining flag, which suppresses PKP and
        // adds the invalid-document mark.
        return document.IsTraining;
    }

    /// <summary>
    /// gets a new document number to obtain another PKP
    /// </summary>
    /// <returns></returns>
    internal static uint GetNewFiscalDocumentNumber(TrustedFiscalModule trustedFiscalModule, Document document)
    {
        // Starts at 1 and stays 1 when there is no last response, the response has no number, or
        // the number is not a valid uint.
        uint newFiscalDocumentNumber = 1; //default

        FiscalResponse lastDocumentResponse = trustedFiscalModule.FiscalStorageProvider.DocumentStorageProvider.GetLastDocumentResponse(false, true);

        if (lastDocumentResponse == null)
            return newFiscalDocumentNumber;

        // The last stored document supplies the booking date to compare with, while the number
        // comes from the last stored response. For example, last number 41 with both documents
        // booked in the same year and month gives 42, and a different month gives 1.
        Document lastStoredDocument = trustedFiscalModule.FiscalStorageProvider.DocumentStorageProvider.GetLastDocument(true);
        string lastStoredDocumentFiscalDocumentNumber = lastDocumentResponse.FiscalDocumentNumber;
        if (string.IsNullOrEmpty(lastStoredDocumentFiscalDocumentNumber) || !uint.TryParse(lastStoredDocumentFiscalDocumentNumber, out uint lastStoredDocumentFiscalDocumentNumberInt))
            return newFiscalDocumentNumber;

        //check if year and month the same - if not reset FiscalDocumentNumber to 1, because can only be used per month
        if (lastStoredDocument?.BookDate.Year == document?.BookDate.Year && lastStoredDocument?.BookDate.Month == document?.BookDate.Month)
            newFiscalDocumentNumber = lastStoredDocumentFiscalDocumentNumberInt + 1;

        return newFiscalDocumentNumber;
    }


    /// <summary>
    /// Reads the authority document stored under the empty GUID and deserialises it as a receipt
    /// request. With increaseSendingCount, the header's SendingCount is raised by one, the
    /// re-serialised XML is written to filename, and the returned object carries the raised count.
    /// </summary>
    internal RegisterReceiptRequest1 GetFiscalRegionTransferContent(string filename, bool increaseSendingCount = false)
    {
        var content = _authorityCommunication.GetAuthorityDocumentContent(Guid.Empty);
        string data = content.RawData;

        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(RegisterReceiptRequest1));
        using (var reader = new StringReader(data))
        {
            var result = (RegisterReceiptRequest1)serializer.Deserialize(reader);
            if (increaseSendingCount)
            {
                result.RegisterReceiptRequest.Header.SendingCount += 1;
                var xml = NorleZo.Fiscalisation.Implementation.Slovakia.eKasa.Mapping.Receipt.CreateXML(result);
                NorleZo.Common.IO.FileOperation.WriteAllTextWithoutBuffering(filename, xml);
            }

            return result;
        }
    }


    /// <summary>
    /// Sorts stored WORM contents into a ZIP. Location messages go into GPS.xml, receipt messages
    /// into Odoslané or Neodoslané files grouped by second, and other data into Ostatne.bin.
    /// Strings that are not XML are kept as raw UTF-8 bytes rather than dropped.
    /// </summary>
    public static void CreateZipedData(Stream stream, List<string> data)
    {
       List<(DateTime, string)> locationRequests = new();
        var receiptsById = new Dictionary<string, List<(DateTime timestamp, string content)>>();
        List<byte[]> printed = new();

        foreach (var content in data)
        {
            // Attempt to parse as XML
            XDocument xDoc = null;
            // A parse failure leaves xDoc null, which routes the content to the raw branch.
            try { xDoc = XDocument.Parse(content); } catch { }

            if (xDoc != null && xDoc.Root != null)
            {
                XElement root = xDoc.Root;
                // The stick holds SOAP envelopes (each request as signed and sent, eKasa's answer): they are classified by
                // the element in their body.
                if (root.Name.LocalName == "Envelope")
                    root = root.Elements().FirstOrDefault(e => e.Name.LocalName == "Body")?.Elements().FirstOrDefault() ?? root;

                // Classify XML
                if (root.Name.LocalName == "RegisterLocationRequest" || root.Name.LocalName == "RegisterLocationResponse")
                {
                    // Each location message is kept whole; its timestamp serves only for ordering.
                    DateTime ts = ExtractTimestamp(root);
                    locationRequests.Add((ts, content));
                }
                else if (root.Name.LocalName == "RegisterReceiptRequest" || root.Name.LocalName == "RegisterReceiptResponse")
                {
                    // A receipt's request and response share a group only when they yield the same
                    // id. Content without a ReceiptId attribute or element lands in the shared
                    // "Unknown" group.
                    string receiptId = ExtractReceiptId(root);
                    DateTime ts = ExtractTimestamp(root);

                    if (!receiptsById.TryGetValue(receiptId, out var list))
                        list = receiptsById[receiptId] = new List<(DateTime timestamp, string content)>();

                    list.Add((ts, content));
                }
                else if (root.Name.LocalName == "PrintData")
                {
                    // PrintData holds base64 text; content that does not decode is dropped.
                    byte[] dataBytes = ExtractPrintData(root);
                    if (dataBytes != null)
                        printed.Add(dataBytes);
                }
            }
            else
            {
                // Not XML => raw command/binary data
                printed.Add(Encoding.UTF8.GetBytes(content));
            }
        }

        // --- Start creating zip ---
        using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true))
        {
            // 1) GPS.xml for RegisterLocationRequest/Response
            if (locationRequests.Count > 0)
            {
                // Messages are written one per line in timestamp order. OrderBy is stable, so
                // equal timestamps keep their stored order.
                var locOrdered = locationRequests.OrderBy(x => x.Item1).Select(x => x.Item2);
                var gpsEntry = zip.CreateEntry("GPS.xml");
                using (var writer = new StreamWriter(gpsEntry.Open()))
                {
                    foreach (var g in locOrdered) writer.WriteLine(g);
                }
            }

            // 2) Receipts: group by ReceiptId and split into Odoslané/ and Neodoslané/
            var odoslaneByDate = new Dictionary<string, List<(DateTime timestamp, string content)>>();
            var neodoslaneByDate = new Dictionary<string, List<(DateTime timestamp, string content)>>();

            foreach (var kvp in receiptsById)
            {
                // detect if any response exists in this group
                bool hasResponse = kvp.Value.Any(x => x.Item2.Contains("RegisterReceiptResponse"));

                if (hasResponse)
                {
                    // Sent → group by timestamp (for “Odoslané” folder)
                    foreach (var record in kvp.Value)
                    {
                        // The key has one-second resolution, so records of different receipts
                        // stamped in the same second share one file. Every record that fell back
                        // to DateTime.MinValue shares the key 00010101000000.
                        string dateKey = record.Item1.ToString("yyyyMMddHHmmss");
                        if (odoslaneByDate.TryGetValue(dateKey, out var list))
                            list.Add((record.Item1, record.Item2));
                        else
                            odoslaneByDate[dateKey] = new List<(DateTime, string)> { (record.Item1, record.Item2) };
                    }
                }
                else
                {
                    // Not sent yet → “Neodoslané”
                    foreach (var record in kvp.Value)
                    {
                        string dateKey = record.Item1.ToString("yyyyMMddHHmmss");
                        if (neodoslaneByDate.TryGetValue(dateKey, out var list))
                            list.Add((record.Item1, record.Item2));
                        else
                            neodoslaneByDate[dateKey] = new List<(DateTime, string)> { (record.Item1, record.Item2) };
                    }
                }
            }

            // Write grouped Odoslané XML files
            foreach (var kvp in odoslaneByDate)
            {
                // File names differ only by the second key; the fixed suffix stays as written.
                string fileName = $"{kvp.Key}_PORADOVECISLODOKLADU.xml";
                var sortedOdoslane = kvp.Value.OrderBy(x => x.Item1).ToList();
                var entry = zip.CreateEntry($"Odoslané/{fileName}");
                // The using declaration disposes the writer at the end of each pass. That closes
                // the entry before the next one is created, which ZipArchive in Create mode
                // requires.
                using var writer = new StreamWriter(entry.Open());
                foreach (var record in sortedOdoslane)
                    writer.WriteLine(record.Item2);
            }

            // Write grouped Neodoslané XML files
            foreach (var kvp in neodoslaneByDate)
            {
                string fileName = $"{kvp.Key}_PORADOVECISLODOKLADU.xml";
                var sortedNeodoslane = kvp.Value.OrderBy(x => x.Item1).ToList();
                var entry = zip.CreateEntry($"Neodoslané/{fileName}");
                using var writer = new StreamWriter(entry.Open());
                foreach (var record in sortedNeodoslane)
                    writer.WriteLine(record.Item2);
            }

            // 3) remaining raw data
            if (printed.Count > 0)
            {
                // All raw and decoded print data are concatenated into one binary entry in
                // collection order, with no separators.
                var wnEntry = zip.CreateEntry("Ostatne.bin");
                using (var ws = wnEntry.Open())
                {
                    foreach (var b in printed)
                        ws.Write(b, 0, b.Length);
                }
            }
        }
    }

    // --- Helpers ---
    private static DateTime ExtractTimestamp(XElement root)
    {
        // The Header element is looked up in the root's namespace, and its RequestDate attribute
        // is parsed first.
        XElement header = root.Element(root.Name.Namespace + "Header");
        string requestDateStr = header?.Attribute("RequestDate")?.Value;
        if (DateTime.TryParse(requestDateStr, out var dt)) return dt;

        // The fallback looks for Timestamp first as an attribute, then as an element without
        // namespace. If neither parses, DateTime.MinValue is returned, which sorts such records
        // first.
        string tsString = (string)root.Attribute("Timestamp") ?? (string)root.Element("Timestamp");
        if (DateTime.TryParse(tsString, out DateTime ts)) return ts;

        return DateTime.MinValue;
    }

    private static string ExtractReceiptId(XElement root)
    {
        // Checks the attribute first, then the unqualified element, and falls back to the literal
        // "Unknown".
        return (string)root.Attribute("ReceiptId") ?? (string)root.Element("ReceiptId") ?? "Unknown";
    }

    private static byte[] ExtractPrintData(XElement root)
    {
        // Base64 encoded
        string dataStr = root.Value;
        // Invalid base64 returns null, which the caller skips.
        try
        {
            return Convert.FromBase64String(dataStr);
        }
        catch
        {
            return null;
        }
    }
}
