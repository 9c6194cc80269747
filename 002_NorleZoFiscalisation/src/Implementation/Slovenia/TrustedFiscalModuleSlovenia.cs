/*
 * Fiscalises documents for Slovenia by building a signed JSON invoice request, sending it over
 * HTTPS with the client certificate to the tax service, and turning the returned unique invoice id
 * into a fiscal response with a QR code and printing fields. InitializeClient registers the
 * store's business premise with the service before base initialisation, and StoreDocument
 * registers it again and retries once when an invoice is answered with error code S006. Both flows
 * go through _CreateRequest, which adds a header and a signature, and through _sendRequest, which
 * picks the test or production endpoint and posts the message. Each request and response body is
 * written to DebugInfoWriter under the request's MessageID, and that debug info is then cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using Microsoft.Extensions.Logging;
using RestSharp;
using NorleZo.Cloud.Shared;
using NorleZo.Cloud.Shared.DebugInfoWriter;
using NorleZo.Common;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Adria;
using NorleZo.Fiscalisation.Implementation.Slovenia.Model;
using NorleZo.Fiscalisation.Implementation.Slovenia.Model.BusinessPremise;
using NorleZo.Fiscalisation.Implementation.Slovenia.Model.Invoice;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Signing;
using NorleZo.Fiscalisation.Storage;
using Address = NorleZo.Fiscalisation.Implementation.Slovenia.Model.BusinessPremise.Address;

namespace NorleZo.Fiscalisation.Implementation.Slovenia;

public sealed class TrustedFiscalModuleSlovenia : TrustedFiscalModuleAdriaBase<ClientConfigurationSlovenia, SloveniaFiscalisationRequiredAttribute, SlovenienFiscalProperties>
{
    /// <summary>
    /// Base address used when Client.TestClient is true; _sendRequest chooses between this and the
    /// production address on every call.
    /// </summary>
    private readonly string URL_WEBSERVICE_TEST = "https://blagajne-test.fu.gov.si:9002";
    private readonly string URL_WEBSERVICE_PROD = "https://blagajne.fu.gov.si:9003";

    public TrustedFiscalModuleSlovenia(FiscalClient client, ILogger logger, Action<IFiscalImplementationConfiguration> storeConfiguration, FiscalDataStorageProvider storageProvider, CloudService cloudService = null, string cloudApiKey = "", string cloudApiSecret = "", IotService iotService = null)
        : base(client, logger, "TrustedFiscalModuleSlovenia", storeConfiguration, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
    {
    }

    protected override string TestClientCompanyTaxNumber => "10550488";

    /// <summary>
    /// The premise is registered before base initialisation, so if registration throws,
    /// base.InitializeClient never runs and the client is not initialised.
    /// </summary>
    public override FiscalResponse InitializeClient(NorleZo.Fiscalisation.Model.Document.Document startDocument)
    {
        // Create business premise
        _CreateBusinessPremise();

        return base.InitializeClient(startDocument);
    }
    
    /// <summary>
    /// Requires an initialised client; document types outside CountryProperties.FiscalDocumentTypes
    /// get an empty response without contacting the service.
    /// </summary>
    public override FiscalResponse StoreDocument(NorleZo.Fiscalisation.Model.Document.Document document)
    {
        // Check if system is initialized
        if (FiscalClientStatus.State != FiscalClientState.Initialized)
            throw new InvalidOperationException("System must be initialized first.");

        // Check document type
        if (!document.DocumentType.In<DocumentType>(CountryProperties.FiscalDocumentTypes.ToArray()))
            return GetEmptyFiscalResponse();

        // Create invoice request
        var certificate = GetExternalCertificate();
        // The document GUID becomes the message id, which also keys the debug info entries written
        // for this request and its response.
        var request = new InvoiceRequest
        {
            Header = new MessageHeader
            {
                DateTime = document.BookDate.DateTime,
                MessageID = document.DocumentGuid.ToString(),
            },
            Invoice = new Invoice
            {
                TaxNumber = int.Parse(_GetClientCompanyTaxNumber()),
                IssueDateTime = document.BookDate.DateTime,
                NumberingStructure = "B",
                InvoiceIdentifier = new InvoiceIdentifier
                {
                    BusinessPremiseID = Client.StoreNumber,
                    ElectronicDeviceID = Client.TerminalNumber,
                    InvoiceNumber = document.DocumentNumber,
                },
            }
        };
        // A partner's TaxNumber takes precedence over VatNumber; with no partner or both empty,
        // CustomerVATNumber stays unset.
        if (!string.IsNullOrEmpty(document.Partner?.TaxNumber))
            request.Invoice.CustomerVATNumber = document.Partner?.TaxNumber;
        else if (!string.IsNullOrEmpty(document.Partner?.VatNumber))
            request.Invoice.CustomerVATNumber = document.Partner?.VatNumber;
        // Deposits are deducted from the invoice amount, and only non-deposit payments count as
        // paid; for example, gross 100, a 30 deposit and 70 cash give InvoiceAmount 70 and
        // PaymentAmount 70. A null Payments list yields 0 for both sums.
        var depositAmount = document.Payments?.Where(w => w.PaymentType == PaymentType.Deposit).Sum(s => s.Amount) ?? 0m;
        request.Invoice.InvoiceAmount = document.GetTotalGrossAmount() - depositAmount;
        request.Invoice.PaymentAmount = document.Payments?.Where(w => w.PaymentType != PaymentType.Deposit).Sum(s => s.Amount) ?? 0m;
        request.Invoice.TaxesPerSeller = new List<InvoiceVat>
        {
            new InvoiceVat
            {
                // All document tax positions go into one seller entry, ordered from the highest
                // VAT rate down.
                VAT = document.GetTaxPositions(
                    true, 
                    valuePositionCalculation: CountryProperties.NetValuePositionCalculation)
                    .OrderByDescending(o => o.VatPercent1)
                    .Select(s=> new TaxPosition
                    {
                        TaxRate = s.VatPercent1,
                        TaxableAmount = s.NetAmount,
                        TaxAmount = s.VatAmount,
                    }).ToList()
            }
        };

        // Tax hack for payments with different VAT than currently used
        foreach (var taxPosition in (document.Payments ?? new List<DocumentPayment>()).Where(w => w.PaymentType == PaymentType.Deposit)
                     .OrderByDescending(o => o.VatPercent)
                     .Select(s => new TaxPosition
                     {
                         TaxRate = s.VatPercent ?? 0,
                         TaxableAmount = s.Amount,
                         TaxAmount = s.TaxValue ?? 0m
                     }))
        {
            // Each deposit is merged into the position with the same rate, or appended when the
            // rate is new. For example, an existing 22% position of 100 taxable and 22 tax plus a
            // 22% deposit of 50 with tax 9 becomes 150 and 31. A deposit without a rate or tax
            // value counts as rate 0 and tax 0.
            var existingTaxPosition = request.Invoice.TaxesPerSeller[0].VAT.FirstOrDefault(f => f.TaxRate == taxPosition.TaxRate);
            if (existingTaxPosition != null)
            {
                existingTaxPosition.TaxableAmount += taxPosition.TaxableAmount;
                existingTaxPosition.TaxAmount += taxPosition.TaxAmount;
            }
            else
            {
                request.Invoice.TaxesPerSeller[0].VAT.Add(taxPosition);
            }
        }

        // int.Parse throws if the user's tax number is null, empty or not numeric, which stops the
        // request before it is signed.
        request.Invoice.OperatorTaxNumber = int.Parse(document.User.TaxNumber);

        // The reference list is created only when the document or at least one position carries a
        // reference; otherwise ReferenceInvoice stays null.
        if ((document.DocumentReference != null) || document.Positions.Any(a => a.PositionReference != null))
        {
            request.Invoice.ReferenceInvoice = new List<ReferenceInvoice>();
            if (document.DocumentReference != null)
            {
                // The document-level reference comes first, ahead of any position-level
                // references.
                request.Invoice.ReferenceInvoice.Add(document.DocumentReference.GetReferenceInvoice());
            }
            if (document.Positions.Any(a => a.PositionReference != null))
            {
                // Only the positions that carry a PositionReference are mapped; positions without
                // one add no reference invoice.
                request.Invoice.ReferenceInvoice.AddRange(document.Positions.Where(w => w.PositionReference != null).Select(s => s.PositionReference.GetReferenceInvoice()));
            }
        }
        
        try
        {
            // The protected mark is computed from the company tax number, booking time, document
            // number, store, terminal and total gross amount (not reduced by deposits), using the
            // external certificate.
            request.Invoice.ProtectedID = GetProtectedMark(
                _GetClientCompanyTaxNumber(),
                document.BookDate.DateTime,
                document.DocumentNumber, 
                Client.StoreNumber, 
                Client.TerminalNumber,
                document.GetTotalGrossAmount(), 
                certificate); 
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error creating protective mark.");
            // The failure is logged and rethrown unchanged, so no request is sent without a
            // protected mark.
            throw;
        }

        // Create request
        var requestMessage = _CreateRequest(certificate, new InvoiceRequestContainer(request));

        // Post request
        _logger.LogDebug($"Sending invoice request for document with guid '{document.DocumentGuid}' to invoice service for client with id '{Client.UniqueClientId}'.");
        // This serialisation is used only for the debug record; _sendRequest serialises the
        // message again for the HTTP body.
        var rawRequest = requestMessage.ToJson();
        DebugInfoWriter.WriteDebugInfo(request.Header.MessageID, rawRequest, DebugInfoTypes.Request);

        // Send request and receive response
        var response = _sendRequest<InvoiceRequestContainer, InvoiceResponseContainer>("v1/cash_registers/invoices", requestMessage);

        // Write debug info
        DebugInfoWriter.WriteDebugInfo(request.Header.MessageID, response.MessageSerialized, DebugInfoTypes.Response);
        // Debug info is cleared after the response is written.
        DebugInfoWriter.ClearDebugInfo();

        // On error code S006 the premise is registered again with the same certificate, and the
        // already signed request is resent once without being rebuilt.
        if (response.Message?.InvoiceResponse?.Error != null && response.Message.InvoiceResponse.Error.ErrorCode == "S006")
        {
            _CreateBusinessPremise(certificate);
            
            // Send request and receive response
            response = _sendRequest<InvoiceRequestContainer, InvoiceResponseContainer>("v1/cash_registers/invoices", requestMessage);
        }
       
        // Any service error remaining after the optional retry is raised as "code:message".
        if (response.Message?.InvoiceResponse?.Error != null)
        {
            throw new InvalidOperationException($"{response.Message?.InvoiceResponse?.Error.ErrorCode}:{response.Message?.InvoiceResponse?.Error.ErrorMessage}");
        }
        
        // A reply without an error but also without a unique invoice id is still treated as a
        // failure.
        if (string.IsNullOrEmpty(response.Message?.InvoiceResponse?.UniqueInvoiceId?.ToString()))
        {
            throw new InvalidOperationException("No invoice id returned.");
        }

        _logger.LogDebug($"Invoice successfully sent to service for document with guid '{document.DocumentGuid}' and returned unique invoice id (signature) '{response.Message?.InvoiceResponse?.UniqueInvoiceId}' for client with id '{Client.UniqueClientId}'.");
        
        // QRCode
        var qrCode = Conversion.DecimalFromHex(request.Invoice.ProtectedID).PadLeft(39, '0') + _GetClientCompanyTaxNumber() + document.BookDate.DateTime.ToString("yyMMddHHmmss");
        // The QR payload is the protected mark converted by Conversion.DecimalFromHex and
        // left-padded with zeros to 39 characters, followed by the company tax number and the
        // booking time as yyMMddHHmmss. For example, an 8-digit tax number gives 39 + 8 + 12 = 59
        // characters, then one check digit is appended.
        qrCode += _modulo10(qrCode);

        // EOR carries the service's unique invoice id and ZKI carries the protected mark.
        var printingFields = new Dictionary<string, string>()
        {
            { "EOR", response.Message?.InvoiceResponse?.UniqueInvoiceId?.ToString() },
            { "ZKI", request.Invoice.ProtectedID },
        };
        // The field is added only when IsBusiness is explicitly false; a null IsBusiness or a
        // missing partner adds nothing.
        if (document.Partner?.IsBusiness is false && !string.IsNullOrEmpty(document.Partner.TaxNumber))
        {
            printingFields.Add("Račun_izdal", document.Partner.TaxNumber);
        }

        return GetFiscalResponse(
            response.Message?.InvoiceResponse?.UniqueInvoiceId?.ToString(),
            request.Invoice.ProtectedID, 
            document.TaxPositions,
            qrCode, printingFields);
    }
    
    /// <summary>
    /// Delegates entirely to SloveniaValidation; the reprint parameters are not used here.
    /// </summary>
    protected override List<DocumentValidationError> ValidateDocumentImplementation(NorleZo.Fiscalisation.Model.Document.Document document, bool reprintDocument = false, ReprintType? reprintType = null)
    {
        return SloveniaValidation.ValidateDocument(document);
    }
    
    protected override FiscalResponse GetEmptyFiscalResponse()
    {
        // Uses the same factory as GetFiscalResponse but with no tax positions, protective mark,
        // QR code or printing fields, only the cash register id.
        return FiscalResponseSlovenia.GetFiscalResponseSlovenia(0, null, 0, ",", GetUniqueCashRegisterId(), string.Empty, string.Empty, string.Empty, string.Empty, null);
    }

    protected override FiscalResponse GetFiscalResponse(string signature, string protectiveMark, List<DocumentTaxPosition> taxPositions, string qrCode, Dictionary<string, string> printingFields)
    {
        return FiscalResponseSlovenia.GetFiscalResponseSlovenia(0, taxPositions, 0, signature, GetUniqueCashRegisterId(), string.Empty, string.Empty, protectiveMark, qrCode, printingFields);
    }

    /// <summary>
    /// Sends request to tax office.
    /// </summary>
    /// <param name="url">Url parameter - not the full url.</param>
    /// <param name="requestMessage">Request object to send.</param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    private ResponseMessage<TResponseContainer> _sendRequest<TRequestContainer, TResponseContainer>(string url, RequestMessage<TRequestContainer> requestMessage)
    {
        // The relative path and the message are both required; this check runs before any network
        // call.
        if (string.IsNullOrEmpty(url))
        {
            throw new ArgumentNullException(nameof(url));
        }
        
        if (requestMessage == null)
        {
            throw new ArgumentNullException(nameof(requestMessage));
        }

        var webserviceUrl = Client.TestClient ? URL_WEBSERVICE_TEST : URL_WEBSERVICE_PROD;

        // Create rest client
        var restClient = new RestClient(webserviceUrl);
        // The external certificate is attached as a client certificate, so the HTTPS connection
        // authenticates with it in addition to the signed body.
        restClient.ClientCertificates = new X509CertificateCollection { GetExternalCertificate() };
        // A proxy is set only when a cloud service with a proxy configuration was supplied.
        if (CloudService?.ProxyConfiguration != null)
        {
            restClient.Proxy = ProxyConfiguration.GetWebProxy(CloudService.ProxyConfiguration);
        }

        // Create rest request
        var request = new RestRequest(url, Method.POST);
        // The message is serialised as the JSON body, and the header declares UTF-8 JSON.
        request.AddParameter("application/json", requestMessage.ToJson(), ParameterType.RequestBody);
        request.AddParameter("Content-Type", "application/json;charset=UTF-8", ParameterType.HttpHeader);
        
        // Execute request
        var response = restClient.Execute<ResponseMessage<TResponseContainer>>(request);

        // An HTTP success returns the deserialised body even if it carries a service-level error;
        // callers check that error themselves. Transport failures and non-success status codes
        // throw with the status and error message.
        if (response.IsSuccessful)
            return response.Data;

        throw new InvalidOperationException($"Error communicating with service (http code: {response.StatusCode}, message: {response.ErrorMessage}).");
    }

    /// <summary>
    /// Create valid base request for all communication types.
    /// </summary>
    /// <param name="certificate">Certificate used for signing communication.</param>
    /// <param name="requestContainer">Real request container data.</param>
    /// <param name="header">STB header.</param>
    /// <typeparam name="TRequestContainer"></typeparam>
    /// <returns></returns>
    private RequestMessage<TRequestContainer> _CreateRequest<TRequestContainer>(X509Certificate2 certificate , TRequestContainer requestContainer, Model.BusinessPremise.JwtHeader header = null)
    {
        // Invoice requests get the default Model.JwtHeader, while premise registration passes its
        // own header type.
        var requestMessage = new RequestMessage<TRequestContainer>
        {
            Header = header ?? new Model.JwtHeader("RS256", certificate),
            Message = requestContainer,
        };
        // The signature is computed only after Header and Message are assigned, from SignatureData
        // of the finished message, using the signing interface rather than the certificate
        // argument directly.
        var signer = GetExternalCertificateSignatureInterface();
        requestMessage.Signature = signer.SignData(requestMessage.SignatureData(), false);

        return requestMessage;
    }

    /// <summary>
    /// Registers the store as a business premise, which requires a store opening date. The
    /// certificate is loaded when none is passed, and any service error is raised as
    /// "code:message".
    /// </summary>
    private void _CreateBusinessPremise(X509Certificate2 certificate = null)
    {
        if (!Client.StoreOpeningDate.HasValue)
        {
            throw new InvalidOperationException("Store opening date must be set.");
        }

        if (certificate == null)
        {
            certificate = GetExternalCertificate();
        }

        // The as-cast leaves null for any other configuration type; the supplier code below
        // tolerates that and then sets neither supplier field.
        var clientConfiguration = Client.FiscalModulImplementationConfiguration as ClientConfigurationSlovenia;
        
        // Create request
        var businessPremise = new BusinessPremise
        {
            BusinessPremiseID = Client.StoreNumber,
            TaxNumber = int.Parse(_GetClientCompanyTaxNumber()),
            ValidityDate = Client.StoreOpeningDate.Value.ToString("yyyy-MM-dd"),
            BPIdentifier = new BPIdentifier(),
        };

        // A non-empty BusinessPremiseType store parameter selects a movable premise with that type
        // in upper case; otherwise an immovable premise is built from the store address and
        // property numbers.
        var businessPremiseType = Client.GetStoreParameter("BusinessPremiseType");
        if (!string.IsNullOrEmpty(businessPremiseType))
        {
            // Moveable
            _logger.LogInformation($"Creating business premise as moveable business premise with type '{businessPremiseType}' for store with number '{Client.StoreNumber}' and client with id '{Client.UniqueClientId}'.");
            businessPremise.BPIdentifier.PremiseType = businessPremiseType.ToUpper();
        }
        else
        {
            // Unmoveable
            _logger.LogInformation($"Creating business premise as immoveable business premise with cadastral number '{Client.GetStoreParameter("CadastralNumber")}', building number '{Client.GetStoreParameter("BuildingNumber")}' and building section number '{Client.GetStoreParameter("BuildingSectionNumber")}' for store with number '{Client.StoreNumber}' and client with id '{Client.UniqueClientId}'.");
            businessPremise.BPIdentifier.RealEstateBP = new RealEstateBp();
            businessPremise.BPIdentifier.RealEstateBP.Address = new Address();
            businessPremise.BPIdentifier.RealEstateBP.Address.Street = Client.StoreAddress.Street;
            businessPremise.BPIdentifier.RealEstateBP.Address.HouseNumber = Client.StoreAddress.StreetNumber;
            businessPremise.BPIdentifier.RealEstateBP.Address.City = Client.StoreAddress.City;
            businessPremise.BPIdentifier.RealEstateBP.Address.PostalCode = Client.StoreAddress.PostalCode;
            businessPremise.BPIdentifier.RealEstateBP.Address.Community = Client.StoreAddress.Community;
            businessPremise.BPIdentifier.RealEstateBP.PropertyID = new PropertyId();
            // Cadastral, building and building section numbers must be numeric store parameters;
            // int.Parse throws when any is missing or invalid, before anything is sent.
            businessPremise.BPIdentifier.RealEstateBP.PropertyID.CadastralNumber = int.Parse(Client.GetStoreParameter("CadastralNumber"));
            businessPremise.BPIdentifier.RealEstateBP.PropertyID.BuildingNumber = int.Parse(Client.GetStoreParameter("BuildingNumber"));
            businessPremise.BPIdentifier.RealEstateBP.PropertyID.BuildingSectionNumber = int.Parse(Client.GetStoreParameter("BuildingSectionNumber"));
        }
        
        // Software supplier
        var softwareSupplier = new SoftwareSupplier();
        // A configured software company tax number is sent as a number; otherwise the foreign name
        // is sent instead.
        if (!string.IsNullOrEmpty(clientConfiguration?.SoftwareCompanyTaxNumber))
            softwareSupplier.TaxNumber = int.Parse(clientConfiguration.SoftwareCompanyTaxNumber);
        else
            softwareSupplier.NameForeign = clientConfiguration?.SoftwareCompanyForeignName;
        
        businessPremise.SoftwareSupplier = new[] { softwareSupplier };
        businessPremise.SpecialNotes = "Primer prijave poslovnega prostora";
        var requestContainer = new BusinessPremiseRequest
        {
            BusinessPremise = businessPremise,
            Header = new MessageHeader
            {
                MessageID = Guid.NewGuid().ToString(),
                DateTime = DateTime.Now,
            },
        };
        var header = new Model.BusinessPremise.JwtHeader("RS256", certificate);
        var requestMessage = _CreateRequest(certificate, new BusinessPremiseRequestContainer(requestContainer), header);

        // Post request
        var rawRequest = requestMessage.ToJson();
        DebugInfoWriter.WriteDebugInfo(requestContainer.Header.MessageID, rawRequest, DebugInfoTypes.Request);

        // Send request and receive response
        var response = _sendRequest<BusinessPremiseRequestContainer, BusinessPremiseResponseContainer>("v1/cash_registers/invoices/register", requestMessage);
        
        // Write debug info
        DebugInfoWriter.WriteDebugInfo(requestContainer.Header.MessageID, response.MessageSerialized, DebugInfoTypes.Response);
        DebugInfoWriter.ClearDebugInfo();
        
        if (response.Message?.BusinessPremiseResponse?.Error != null)
        {
            throw new InvalidOperationException($"{response.Message?.BusinessPremiseResponse?.Error.ErrorCode}:{response.Message?.BusinessPremiseResponse?.Error.ErrorMessage}");
        }

        _logger.LogInformation($"Business premise created successfully for store with id '{Client.StoreNumber}' and client with id '{Client.UniqueClientId}'.");
    }

    /// <summary>
    /// Appends a check digit: the sum of every character's digit value modulo 10. For example,
    /// "1234" sums to 10 and yields "0", and "125" sums to 8 and yields "8".
    /// </summary>
    private string _modulo10(string qrCode)
    {  
        var keySum = qrCode.Sum(c => c - '0'); //Calculate sum of numbers
        return (keySum % 10).ToString(); //Calculate sum modulo 10
    }
}
