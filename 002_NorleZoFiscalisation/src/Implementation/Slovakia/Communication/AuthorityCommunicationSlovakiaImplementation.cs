/*
 * Sends Slovak eKasa receipt registrations and turns their outcomes into results for the shared
 * authority communication base. SendData loads the queued document's stored XML, parses it into a
 * RegisterReceiptRequest1 and sets its sending count. It then archives the SOAP request and the
 * raw reply in the WORM document store and returns the outcome as JSON of a
 * SlovakiaResponseProcessResult. ProcessResponse reads that JSON back and reports error and final
 * status for the first affected document. When a connection error occurs, RespondToConnectionError
 * rebuilds the receipt from storage and returns an offline QR code built from its data.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Communication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.SoapHelpers;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.Types;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm;
using NorleZo.Fiscalisation.Implementation.Slovakia.eKasa;
using NorleZo.Fiscalisation.Implementation.Slovakia.eKasa.MappingClasses;
using ServiceReference2;

namespace NorleZo.Fiscalisation.Implementation.Slovakia.Communication;

/// <summary>
/// The type arguments make SlovakiaResponseProcessResult the parsed result type and leave the
/// per-document status payload as plain object.
/// </summary>
internal class AuthorityCommunicationSlovakiaImplementation : AuthorityCommunicationCountryImplementationBase<SlovakiaResponseProcessResult, object>
{
    protected WormDocumentStore _wormDocumentStore;

    /// <summary>
    /// The WORM store is kept as given and must be non-null before SendData runs, since every send
    /// writes two documents to it.
    /// </summary>
    public AuthorityCommunicationSlovakiaImplementation(FiscalClient client, IAuthorityCommunicationStorage authorityCommunicationStorage, Func<string, X509Certificate2> getExternalCertificate, WormDocumentStore wormDocumentStore, ILogger logger) : base(getExternalCertificate, client, authorityCommunicationStorage, logger)
    {
        _wormDocumentStore = wormDocumentStore;
    }

    #region Processing of response data

    /// <inheritdoc />
    public override AuthorityCommunicationProcessingResult<SlovakiaResponseProcessResult, object> ProcessResponse(string rawResponse, Guid currentDocumentIdentifier, IEnumerable<Guid> affectedDocumentIdentifiers)
    {
        // A null or empty identifier list is rejected up front because the returned status is
        // keyed by its first element.
        if (affectedDocumentIdentifiers == null || !affectedDocumentIdentifiers.Any())
            throw new ArgumentNullException(nameof(affectedDocumentIdentifiers));

        var primaryDocumentIdentifier = affectedDocumentIdentifiers!.First();
        SlovakiaResponseProcessResult parsed = null;
        var hasError = false;
        var hasFinalReturn = false;

        if (!string.IsNullOrEmpty(rawResponse))
        {
            hasFinalReturn = true;
            hasError = true;
        }

        try
        {
            // A null or empty rawResponse, invalid JSON, or JSON that yields null all end in the
            // catch, giving hasError and hasFinalReturn true with Result left null.
            parsed = JsonConvert.DeserializeObject<SlovakiaResponseProcessResult>(rawResponse);
            hasFinalReturn = true;
            hasError = parsed!.HasError;
        }
        catch (Exception _)
        {
            hasFinalReturn = true;
            hasError = true;
        }
        
        
        // Only the first affected identifier gets a status entry, with an empty reason text.
        return new AuthorityCommunicationProcessingResult<SlovakiaResponseProcessResult, object>()
        {
            Result = parsed,
            Reasons = new Dictionary<Guid, AuthorityCommunicationProcessingStatus<object>>()
            {
                {
                    primaryDocumentIdentifier,
                    new AuthorityCommunicationProcessingStatus<object>(hasError, hasFinalReturn, "")
                }
            }
        };
    }

    /// <inheritdoc />
    public override SlovakiaResponseProcessResult RespondToConnectionError(IEnumerable<Guid> affectedDocumentIdentifiers)
    {
        // FirstOrDefault yields Guid.Empty for an empty list, so both an empty list and a leading
        // Guid.Empty identifier end in the ArgumentException below.
        var primaryDocumentIdentifier = affectedDocumentIdentifiers.FirstOrDefault();
        
        if (primaryDocumentIdentifier == Guid.Empty)
        {
            throw new ArgumentException("No document identifiers provided.", nameof(affectedDocumentIdentifiers));
        }
        
        // This is the same stored XML that SendData parses, so the offline QR code is built from
        // the receipt queued for sending.
        var documentToSend = AuthorityCommunicationStorage.GetDocumentContent(primaryDocumentIdentifier);
        var eKasaReceipt = ParseXMLRegisterReceiptRequest1(documentToSend.RawData);

        // return QR code even though we don't have response from eKasa
        return new SlovakiaResponseProcessResult()
        {
            ResponseUuid = null,
            QrCode = GenerateOfflineQRCode(eKasaReceipt),
            RequestUuid = null,
            Uid = null,
            ProcessDate = DateTimeOffset.MinValue
        };
    }

    /// <inheritdoc />
    public override CommunicationsResponse SendData(DocumentIdentifiersToSend payload, Guid currentDocumentIdentifier, Guid requestIdentifier)
    {
        string serializedResponse = "";
        CommunicationsErrorResponse error = null;

        // Failures from parsing, storage, the WORM writes or the SOAP call land in one of the two
        // catch blocks, so they come back as a CommunicationsResponse with an error object rather
        // than as an exception.
        try
        {
            // Only the payload's first identifier is sent; OrderAndSplitQueue puts exactly one
            // identifier in each batch.
            var currentDocumentIdentifierFileContent = AuthorityCommunicationStorage.GetDocumentContent(payload.DocumentIdentifiers.First()).RawData;
            var eKasaReceipt = ParseXMLRegisterReceiptRequest1(currentDocumentIdentifierFileContent);
            // SendingCount is one more than the journal entries already recorded for this
            // document; for example, two earlier entries give 3. The count also goes into both
            // WORM document names below, and WriteDocument throws InvalidOperationException for a
            // name it already stores.
            eKasaReceipt.RegisterReceiptRequest.Header.SendingCount = (uint)AuthorityCommunicationStorage.GetJournalEntryCountForQueuedDocument(payload.DocumentIdentifiers.First()) +1;
            // The same certificate, fetched with a null argument, is passed to the SOAP client, to
            // CreateRequestString and to SendAsync.
            var certificate = getExternalCertificate(null);
            
            // The async SOAP work runs on a thread-pool task and is waited on synchronously below
            // because SendData is synchronous. GetAwaiter().GetResult() rethrows the original
            // exception rather than an AggregateException, which lets the HttpRequestException
            // catch match.
            var httpTask = Task.Run(async () =>
            {
                // The endpoint URL depends on Client.TestClient, and the send timeout is 200
                // seconds.
                var customClient = new CustomSoapClient<RegisterReceiptRequest, RegisterReceiptResponse, EkasaFault>(
                    endpointUrl: SlovakiaConstants.Endpoint.GetUrl(Client.TestClient),
                    soapAction: "http://ekasa.gov.sk/ekasa/v1/RegisterReceipt",
                    clientCertificate: certificate,
                    sendTimeout: TimeSpan.FromSeconds(200)
                );
                // The name is RequestDate as yyyy-MM-dd-HH-mm-ss, then the header Uuid, the
                // sending count and a _RegisterReceiptRequest suffix; the response name below uses
                // the same stem with a _RegisterReceiptResponse suffix.
                var soapRequestNumber = $"{eKasaReceipt.RegisterReceiptRequest.Header.RequestDate.ToString("yyyy-MM-dd-HH-mm-ss")}_{eKasaReceipt.RegisterReceiptRequest.Header.Uuid}_{eKasaReceipt.RegisterReceiptRequest.Header.SendingCount.ToString()}_RegisterReceiptRequest";
                // The request text is archived before sending, so it is on the WORM device even if
                // the call fails. If this write throws, for a duplicate name or a full device,
                // nothing is sent and the general catch returns status -1.
                _wormDocumentStore.WriteDocument(soapRequestNumber, customClient.CreateRequestString(eKasaReceipt.RegisterReceiptRequest,true,certificate));


                // Passing true asks the client to add a WS-Security header using the certificate.
                var soapResult = await customClient.SendAsync(eKasaReceipt.RegisterReceiptRequest, addWssSecurityHeader: true, certificate);
                

                var rawResponseSoap = soapResult.RawXml;

                var documentFileName = $"{eKasaReceipt.RegisterReceiptRequest.Header.RequestDate.ToString("yyyy-MM-dd-HH-mm-ss")}_{eKasaReceipt.RegisterReceiptRequest.Header.Uuid}_{eKasaReceipt.RegisterReceiptRequest.Header.SendingCount.ToString()}_RegisterReceiptResponse";
                // The raw reply is archived only after a reply arrives, so a transport exception
                // skips this write. If the write itself throws, the SOAP result is replaced by the
                // general catch's status -1 response.
                _wormDocumentStore.WriteDocument(documentFileName, rawResponseSoap);

                return soapResult;
            });
            
            var soapResult = httpTask.GetAwaiter().GetResult();

            // IsSuccess selects between a mapped receipt result and an eKasa fault, and both paths
            // return the JSON form of SlovakiaResponseProcessResult.
            if (soapResult.IsSuccess)
            {
                // String response to controller API -> convert SoapResult object to XML string in order for correct deserialization into SlovakiaResponseProcessResult class
                XmlSerializer serializer = new XmlSerializer(typeof(SoapResult<RegisterReceiptResponse, EkasaFault>));
                string serializedSoapResult = "";
                using (var writer = new StringWriter())
                {
                    serializer.Serialize(writer, soapResult);
                    serializedSoapResult = writer.ToString();
                }

                // QrCode is "O-" followed by the receipt Id, so a missing Id still yields "O-".
                // The null-conditional chains leave the UUIDs, ProcessDate and Uid null when the
                // response, header or receipt data is absent.
                var processResult = new SlovakiaResponseProcessResult
                {
                    XmlResponse = serializedSoapResult,
                    HasError = false,
                    StatusCode = soapResult.StatusCode,
                    ResponseUuid = soapResult?.Response?.Header?.Uuid,
                    QrCode = ("O-" + soapResult?.Response?.ReceiptData?.Id),
                    RequestUuid = soapResult?.Response?.Header?.RequestUuid,
                    ProcessDate = soapResult?.Response?.Header?.ProcessDate,
                    Uid = soapResult?.Response?.ReceiptData?.Id
                };

                // This JSON is the shape ProcessResponse deserializes, and it is returned with no
                // error object.
                var communicationResponse = JsonConvert.SerializeObject(processResult);
                return new CommunicationsResponse(communicationResponse, null);
            }
            else
            {
                // On a fault, EkasaErrorCode and StatusCode are copied from the SOAP result, and
                // Fault must be present here or the general catch takes over.
                var processResult = new SlovakiaResponseProcessResult()
                {
                    EkasaErrorCode = soapResult.Fault.EkasaErrorCode,
                    XmlResponse = serializedResponse,
                    HasError = true,
                    StatusCode = soapResult.StatusCode
                };

                var communicationResponse = JsonConvert.SerializeObject(processResult);

                // The error text is "Error from eKasa: " followed by the fault detail, with the
                // same status code as the result.
                error = new CommunicationsErrorResponse
                {
                    StatusCode = soapResult.StatusCode,
                    Error = $"Error from eKasa: {soapResult.Fault.Detail}",
                    RawResponse = serializedResponse,
                };

                return new CommunicationsResponse(communicationResponse, error);
            }
        }
        catch (HttpRequestException hre)
        {
            // An HTTP transport failure (eKasa unreachable) is a connection error: the receipt is issued offline.
            error = new CommunicationsErrorResponse
            {
                StatusCode = CommunicationsErrorResponse.CONNECTION_ERROR_STATUS_CODE,
                Error = hre.Message,
                RawResponse = hre.ToString()
            };
            // Unlike the general catch, this path keeps the connection-error status code, so an
            // unreachable server is reported apart from other failures. The JSON body carries only
            // HasError.
            var processResult = new SlovakiaResponseProcessResult()
            {
                XmlResponse = serializedResponse,
                HasError = true
            };

            var response = JsonConvert.SerializeObject(processResult);
            return new CommunicationsResponse(response, error);
        }
        catch (Exception ex)
        {
            // Any other failure, including XML parsing, storage lookups and WORM write errors, is
            // reported with status -1 and the full exception text as the raw response.
            error = new CommunicationsErrorResponse
            {
                StatusCode = -1,
                Error = ex.Message,
                RawResponse = ex.ToString()
            };
            var processResult = new SlovakiaResponseProcessResult()
            {
                XmlResponse = serializedResponse,
                HasError = true
            };

            var response = JsonConvert.SerializeObject(processResult);
            return new CommunicationsResponse(response, error);
        }
    }

    /// <inheritdoc />
    public override IOrderedEnumerable<IOrderedEnumerable<Guid>> OrderAndSplitQueue(IDictionary<Guid, DateTimeOffset> documentList, Guid currentDocumentIdentifier)
    {
        // eKasa takes one receipt per request: each document is its own batch, oldest first
        return documentList.OrderBy(x => x.Value)
            .Select(x => new List<Guid>() { x.Key }.OrderBy(a => 0)).OrderBy(x => 0);
    }

    /// <summary>
    /// Builds the code only from local data, the stored request and the DkpCode client parameter,
    /// so it needs no eKasa reply. For example, CreateDate gives 12 digits and an Amount of 12.5
    /// appears as 12.50.
    /// </summary>
    private string GenerateOfflineQRCode(RegisterReceiptRequest1 eKasaRequestObject)
    {
        // The request must carry an OKP validation code, and First() throws
        // InvalidOperationException when its Text is empty.
        var okpCode = eKasaRequestObject.RegisterReceiptRequest.ValidationCode.OKP.Text.First();

        // Retrieve DKP code from Client parameters
        var dkpCode = Client.GetParameter("DkpCode");

        // Format Receipt's "CreateDate" field
        var createDateTime = eKasaRequestObject.RegisterReceiptRequest.ReceiptData.CreateDate.ToString("yyMMddHHmmss");

        // Retrieve Receipt's "ReceiptNumber"
        var receiptNumber = eKasaRequestObject.RegisterReceiptRequest.ReceiptData.ReceiptNumber;

        // Retrieve Receipt's "Amount", with a decimal point and two decimals whatever the server's culture
        var amount = eKasaRequestObject.RegisterReceiptRequest.ReceiptData.Amount.ToString("0.00", CultureInfo.InvariantCulture);

        // Format the string: [OKP code]:[DKP code]:[create date & time]:[receipt number]:[amount]
        var formattedString = $"{okpCode}:{dkpCode}:{createDateTime}:{receiptNumber}:{amount}";

        // The interpolation returns formattedString unchanged.
        return $"{formattedString}";
    }

    /// <summary>
    /// Used by both SendData and RespondToConnectionError. Blank input throws ArgumentException,
    /// and XML that does not match RegisterReceiptRequest1 makes the XmlSerializer throw
    /// InvalidOperationException.
    /// </summary>
    private static RegisterReceiptRequest1 ParseXMLRegisterReceiptRequest1(string xml)
    {
        if (string.IsNullOrWhiteSpace(xml))
            throw new ArgumentException("xml cannot be null or empty", nameof(xml));

        var serializer = new XmlSerializer(typeof(RegisterReceiptRequest1));

        using (var sr = new StringReader(xml))
        {
            return (RegisterReceiptRequest1)serializer.Deserialize(sr);
        }
    }
    #endregion
}
