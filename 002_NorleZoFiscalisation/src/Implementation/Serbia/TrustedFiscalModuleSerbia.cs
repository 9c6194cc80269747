/*
 * Fiscalises Serbian sales documents by sending invoice requests over REST to one of two
 * endpoints: an ESdc at the configured VdcUrl, or the VSdc, which is called with the
 * "PosSupplierSerbia" client certificate and a PAC header. Storing and reprinting share one path.
 * The ESdc is probed first, then the VSdc unless it is disabled, and if neither answers the call
 * throws. VAT labels for items are not fixed. They are built from each endpoint's cached "status"
 * response by matching its VAT rates to the supported VAT definitions. The same mapping is used in
 * reverse to turn the returned tax items into tax positions on a FiscalResponseSerbia.
 */
using Microsoft.Extensions.Logging;
using RestSharp;
using NorleZo.Common;
using NorleZo.Common.Security;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Serbia.Model;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Serbia;

public sealed class TrustedFiscalModuleSerbia
    : TrustedFiscalModuleImplementationBase<
        ClientConfigurationSerbia, SerbiaFiscalisationRequiredAttribute, SerbiaFiscalProperties>
{
    /// <summary>
    /// PAC value sent as the "PAC" header on every VSdc request; it stays null when VSdc use is
    /// disabled in the configuration.
    /// </summary>
    private readonly string? _pacParameter;

    /// <summary>
    /// Cached VSdc status, fetched on first use and kept for the life of this instance; a null
    /// result is not cached, so the next access requests it again.
    /// </summary>
    private VdcStatus? _vSdcStatusUseProperty;
    /// <summary>
    /// Cached ESdc status, with the same lazy fetch and caching rule as the VSdc field above.
    /// </summary>
    private VdcStatus? _eSdcStatusUseProperty;

    public TrustedFiscalModuleSerbia(
        FiscalClient client,
        ILogger logger,
        Action<IFiscalImplementationConfiguration> storeConfiguration,
        Storage.FiscalDataStorageProvider storageProvider,
        Cloud.CloudService? cloudService = null,
        string cloudApiKey = "",
        string cloudApiSecret = "",
        Cloud.IotService? iotService = null)
        : base(client,
            logger,
            nameof(TrustedFiscalModuleSerbia),
            storeConfiguration,
            storageProvider,
            cloudService,
            cloudApiKey,
            cloudApiSecret,
            iotService)
    {
        // With VSdc in use, a missing or empty "Pac" parameter makes the constructor throw. An
        // encrypted value is decrypted with a helper key derived from the client's UniqueClientId,
        // so the header always carries the plain value.
        if (!ClientConfiguration.DoNotUseVSdc)
        {
            _pacParameter = Client.GetParameter("Pac", (string?)null) ??
                            throw new InvalidOperationException("PAC Parameter not set.");
            if (string.IsNullOrEmpty(_pacParameter))
                throw new InvalidOperationException("PAC Parameter not set.");

            if (PasswordEncryption.IsEncryptedPasswordString(_pacParameter))
                _pacParameter = PasswordEncryption.DecryptPasswordString(_pacParameter,
                    TrustedFiscalModule.GetParameterSecHelper(Client.UniqueClientId), "");
        }
    }

    /// <summary>
    /// Initialization state depends only on whether the "PosSupplierSerbia" certificate is in the
    /// store, which InitializeClient downloads; the other status fields come from the
    /// country-unspecific status.
    /// </summary>
    public override FiscalClientStatus FiscalClientStatus
    {
        get
        {
            var cStatus = GetCountryUnspecificFiscalClientStatus();

            if (CertificateStore.CertificateExists("PosSupplierSerbia"))
                cStatus.State = FiscalClientState.Initialized;
            else
                cStatus.State = FiscalClientState.NotInitialized;

            return cStatus;
        }
    }

    /// <summary>
    /// First access sends GET "status" to the VSdc; because _sendRequest throws on an unsuccessful
    /// response, reading this property can throw.
    /// </summary>
    private VdcStatus? VSdcStatus
    {
        get
        {
            if (_vSdcStatusUseProperty != null) return _vSdcStatusUseProperty;

            _vSdcStatusUseProperty = _sendRequest<VdcStatus>(SdcType.VSdc, "status", Method.GET);

            return _vSdcStatusUseProperty;
        }
    }

    private VdcStatus? ESdcStatus
    {
        get
        {
            if (_eSdcStatusUseProperty != null) return _eSdcStatusUseProperty;

            _eSdcStatusUseProperty = _sendRequest<VdcStatus>(SdcType.ESdc, "status", Method.GET);

            return _eSdcStatusUseProperty;
        }
    }

    /// <summary>
    /// Nothing is sent to either endpoint; an empty response is returned.
    /// </summary>
    public override FiscalResponse CreateDocument(DocumentType documentType)
    {
        return GetEmptyFiscalResponse();
    }

    /// <summary>
    /// Storing and reprinting differ only in the reprint flag, which changes the invoice type
    /// chosen in _getInvoiceRequest.
    /// </summary>
    public override FiscalResponse? StoreDocument(Document document)
    {
        return _StoreOrReprintDocument(document);
    }

    /// <summary>
    /// Nothing is sent here; a refund goes through StoreDocument as a document with a negative
    /// gross total, which validation requires to carry a Cancellation reference.
    /// </summary>
    public override FiscalResponse? CancelDocument(Document document)
    {
        return GetEmptyFiscalResponse();
    }

    /// <summary>
    /// The reason and reprintType arguments are not used; any reprint is sent as a new invoice
    /// request with the reprint flag set.
    /// </summary>
    public override FiscalResponse? ReprintDocument(Document document, string reason,
        ReprintType? reprintType = null)
    {
        return _StoreOrReprintDocument(document, true);
    }

    public override FiscalResponse DecommissionClient(Document endDocument)
    {
        throw new NotImplementedException();
    }

    public override string GetUniqueCashRegisterId()
    {
        return GetUniqueCashRegisterId(Client.StoreNumber, Client.TerminalNumber);
    }

    /// <summary>
    /// Initialization only fetches the supplier certificate that VSdc requests need; no document is
    /// sent.
    /// </summary>
    public override FiscalResponse InitializeClient(Document startDocument)
    {
        DownloadExternalCertificate("PosSupplierSerbia", true);

        return GetEmptyFiscalResponse();
    }

    public override void MigrateClient(string serviceUrl, string? param1 = null, string? param2 = null,
        string? param3 = null, string? param4 = null, string? param5 = null)
    {
        throw new NotImplementedException();
    }

    public override void MigrateClientFile(string importFile, string? param1 = null, string? param2 = null,
        string? param3 = null, string? param4 = null, string? param5 = null)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Checks run only for fiscal document types, and only for reprints or negative gross totals. A
    /// missing reference returns that one error at once, because every later check reads the
    /// reference. When the reference has a document GUID, the stored document and its response
    /// overwrite the reference's book date and number. _getInvoiceRequest later sends these values
    /// as the referent document date and number.
    /// </summary>
    protected override List<DocumentValidationError> ValidateDocumentImplementation(Document document,
        bool reprintDocument = false, ReprintType? reprintType = null)
    {
        var validationErrors = new List<DocumentValidationError>();

        if (document.DocumentType.In(CountryProperties.FiscalDocumentTypes))
        {
            if (reprintDocument || document.GetTotalGrossAmount() < 0)
            {
                if (document.DocumentReference == null)
                {
                    validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document,
                        "Reference for reprint/refund must be set.", ""));
                    return validationErrors;
                }

                if (document.DocumentReference.DocumentGuid != Guid.Empty)
                {
                    var refDocument =
                        TrustedFiscalModule.FiscalStorageProvider.DocumentStorageProvider.GetDocument(
                            document.DocumentReference.DocumentGuid, -1);
                    var refDocumentResponse = TrustedFiscalModule.FiscalStorageProvider.DocumentStorageProvider
                        .GetDocumentResponse(document.DocumentReference.DocumentGuid, -1);

                    if (refDocument != null && refDocumentResponse != null)
                    {
                        document.DocumentReference.DocumentBookDate = refDocument.BookDate;
                        // The reference number is taken from the stored response's "InvoiceNr"
                        // additional field rather than from the referenced document itself.
                        document.DocumentReference.DocumentNumber = refDocumentResponse.AdditionalFields["InvoiceNr"]
                            .ToString();
                    }
                }

                // For reprints, a wrong reference type suppresses the book date error, because the
                // checks are chained with else. The negative-total checks below run independently,
                // so they can report up to three errors. A reprint with a negative total gets both
                // sets of checks.
                if (reprintDocument)
                {
                    if (document.DocumentReference.ReferenceType != ReferenceType.Reprint)
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document,
                            "Reference type must be Reprint when reprinting a document.", ""));
                    else if (document.DocumentReference.DocumentBookDate == DateTimeOffset.MinValue)
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document,
                            "Reference document book date must be set.", ""));
                }

                if (document.GetTotalGrossAmount() < 0)
                {
                    if (document.DocumentReference.ReferenceType != ReferenceType.Cancellation)
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document,
                            "Reference type must be set to cancellation when cancelling a document.", ""));
                    if (document.DocumentReference.DocumentBookDate == DateTimeOffset.MinValue)
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document,
                            "Reference document book date must be set.", ""));
                    if (string.IsNullOrEmpty(document.DocumentReference.DocumentNumber))
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document,
                            "Reference document number must be set.", ""));
                }
            }
        }

        return validationErrors;
    }

    /// <summary>
    /// Blank response carrying only this register's unique id, used for document types that are not
    /// fiscalised and for operations that send nothing.
    /// </summary>
    protected override FiscalResponse GetEmptyFiscalResponse()
    {
        return FiscalResponseSerbia.GetFiscalResponseSerbia(0, "", null, 0, "", GetUniqueCashRegisterId(),
            string.Empty, string.Empty, "",
            "", "", "", "", "");
    }

    /// <summary>
    /// Non-fiscal document types return an empty response without any request. The ESdc is used
    /// only if VdcUrl is set and its "attention" GET succeeds; otherwise the VSdc is tried, and the
    /// certificate is downloaded first if absent. A failed probe falls through because
    /// _sendVoidRequest returns false, but a failed invoice POST throws from _sendRequest and does
    /// not fall back to the VSdc.
    /// </summary>
    private FiscalResponse? _StoreOrReprintDocument(Document document, bool reprint = false)
    {
        if (document.DocumentType.In(CountryProperties.FiscalDocumentTypes))
        {
            if (!string.IsNullOrEmpty(ClientConfiguration.VdcUrl) &&
                _sendVoidRequest(SdcType.ESdc, "attention", Method.GET))
                return _getFiscalResponse(SdcType.ESdc,
                    _sendRequest<InvoiceResponse>(SdcType.ESdc, "invoices", Method.POST,
                        _getInvoiceRequest(SdcType.ESdc, document, reprint)));

            if (!ClientConfiguration.DoNotUseVSdc)
            {
                if (!CertificateStore.CertificateExists("PosSupplierSerbia"))
                    DownloadExternalCertificate("PosSupplierSerbia", true);

                if (_sendVoidRequest(SdcType.VSdc, "attention", Method.GET))
                    return _getFiscalResponse(SdcType.VSdc,
                        _sendRequest<InvoiceResponse>(SdcType.VSdc, "invoices", Method.POST,
                            _getInvoiceRequest(SdcType.VSdc, document, reprint)));
            }

            throw new InvalidOperationException("Connection to SDC broken.");
        }

        return GetEmptyFiscalResponse();
    }

    /// <summary>
    /// An item with VatIdentification 0 that uses sub-item VAT gets one label per sub-item, and
    /// repeated rates give repeated labels. With VatIdentification 0 and no such sub-items, the
    /// list is empty. Any other item gets a single label. The dictionary indexer throws for a VAT
    /// id whose rate is not in the endpoint's status.
    /// </summary>
    private List<string> _getVatLabels(DocumentPositionItem itemPosition, SdcType sdcType)
    {
        if (itemPosition.VatIdentification == 0 && itemPosition.UseSubItemVatCalculation &&
            itemPosition.SubItems.Count > 0)
            return itemPosition.SubItems
                .Select(subItem => _vatLabelDictionary(sdcType)[subItem.VatIdentification]).ToList();

        if (itemPosition.VatIdentification == 0)
            return new List<string>();

        return [_vatLabelDictionary(sdcType)[itemPosition.VatIdentification]];
    }

    /// <summary>
    /// The invoice type is chosen in this order. A training non-reprint gets 3, an invoice or
    /// receipt gets 0 (or 2 on reprint), and a customer order gets 4 even on reprint. A proforma
    /// non-reprint gets 1, and anything else throws. Because of this order, a training reprint of a
    /// receipt gets 2, not 3.
    /// </summary>
    private InvoiceRequest _getInvoiceRequest(SdcType sdcType, Document document, bool reprint = false)
    {
        var request = new InvoiceRequest();
        if (document.IsTraining && !reprint)
            request.InvoiceType = 3;
        else if (document.DocumentType.In(DocumentType.Invoice, DocumentType.Receipt))
        {
            if (!reprint)
                request.InvoiceType = 0;
            else
                request.InvoiceType = 2;
        }
        else if (document.DocumentType == DocumentType.CustomerOrder)
            request.InvoiceType = 4;
        else if (document.DocumentType == DocumentType.ProformaInvoice && !reprint)
            request.InvoiceType = 1;
        else
            throw new NotImplementedException("Reprint only allowed for invoice and receipt.");

        // Date and number come from the reference as validation filled them in from storage.
        if (document.DocumentReference != null)
        {
            request.ReferentDocumentDT = document.DocumentReference.DocumentBookDate.DateTime;
            request.ReferentDocumentNumber = document.DocumentReference.DocumentNumber;
        }

        // A gross total of exactly zero is sent with transaction type 0, the same as a positive
        // total.
        if (document.GetTotalGrossAmount() >= 0)
            request.TransactionType = 0;
        else
            request.TransactionType = 1;

        request.Items = new List<InvoiceItem>();
        request.Items.AddRange(document.GetItemPositions().Select<DocumentPositionItem, InvoiceItem>(p =>
        {
            var invoiceItem = new InvoiceItem();
            invoiceItem.Gtin = p.GTIN;
            invoiceItem.Name = p.ItemCaption;
            // Quantity and total are sent as absolute values. The unit price is divided from the
            // unrounded values, so it is positive when both signs match. For example, gross -10 at
            // quantity -3 gives quantity 3, total 10 and unit price 3.33.
            invoiceItem.Quantity = Math.Abs(Math.Round(p.Quantity, 3));
            invoiceItem.TotalAmount = Math.Abs(Math.Round(p.GrossValue, 2));
            invoiceItem.UnitPrice = Math.Round(p.GrossValue / p.Quantity, 2);
            invoiceItem.Labels = _getVatLabels(p, sdcType);
            return invoiceItem;
        }));
        // Only deposit and discount bookings become extra items, each with quantity 1. The Gtin
        // holds the numeric value of the business transaction type. Unlike item positions, their
        // amounts keep their sign.
        request.Items.AddRange(document.GetBookingPositions()
            .Where(w => w.BusinessTransactionType.In(BusinessTransactionType.Deposit,
                BusinessTransactionType.Discount)).Select(p =>
            {
                var invoiceItem = new InvoiceItem();
                invoiceItem.Name = p.Caption;
                invoiceItem.Gtin = Convert.ToInt32(p.BusinessTransactionType).ToString();
                invoiceItem.Quantity = 1;
                invoiceItem.TotalAmount = Math.Round(p.GrossValue, 2);
                invoiceItem.UnitPrice = Math.Round(p.GrossValue, 2);
                invoiceItem.Labels = [_vatLabelDictionary(sdcType)[p.VatIdentification]];

                return invoiceItem;
            }));

        // Without payments, one "OtherPayments" payment covers the whole gross total. Otherwise conversion
        // deductions are dropped and amounts are summed per type, e.g. cash 5 and cash 7 give one
        // cash payment of 12.
        if ((document.Payments == null) || (document.Payments.Count == 0))
            request.Payment =
            [
                new InvoicePayment
                {
                    Amount = document.GetTotalGrossAmount(),
                    PaymentType = SerbiaValidation.PaymentTypeDictionary[PaymentType.OtherPayments]
                }
            ];
        else
            request.Payment = document.Payments.Where(w => w.PaymentType != PaymentType.DeductionForConversion)
                .GroupBy(f => f.PaymentType).Select(p => new InvoicePayment
                {
                    Amount = p.Sum(s => s.Amount),
                    PaymentType = SerbiaValidation.PaymentTypeDictionary[p.Key.GetValueOrDefault()]
                }).ToList();
        return request;
    }

    /// <summary>
    /// Any unsuccessful response throws, with RestSharp's ErrorException as the inner exception; a
    /// successful response returns the deserialized Data as is.
    /// </summary>
    private TResponse? _sendRequest<TResponse>(SdcType sdcType, string url, Method method, object? requestBody = null)
    {
        var client = _getRestClient(sdcType);
        var restResponse = client.Execute<TResponse>(_getRestRequest(sdcType, url, method, requestBody));

        if (restResponse.IsSuccessful)
            return restResponse.Data;

        throw new InvalidOperationException("Request to vdc failed.", restResponse.ErrorException);
    }

    /// <summary>
    /// Used as an availability probe: an unsuccessful response yields false instead of an
    /// exception, letting _StoreOrReprintDocument move on to the next endpoint.
    /// </summary>
    private bool _sendVoidRequest(SdcType sdcType, string url, Method method, object? requestBody = null)
    {
        var client = _getRestClient(sdcType);
        var restResponse = client.Execute(_getRestRequest(sdcType, url, method, requestBody));

        return restResponse.IsSuccessful;
    }

    /// <summary>
    /// A new client is built for every request. The VSdc uses a fixed base address and presents the
    /// "PosSupplierSerbia" certificate. The ESdc uses VdcUrl, which the store path checks for
    /// emptiness before any ESdc call.
    /// </summary>
    private RestClient _getRestClient(SdcType sdcType)
    {
        RestClient client;
        switch (sdcType)
        {
            case SdcType.VSdc:
                client = new RestClient("https://vsdc.sandbox.suf.purs.gov.rs/api/v3")
                {
                    ClientCertificates = [GetExternalCertificate("PosSupplierSerbia")]
                };
                break;
            case SdcType.ESdc:
                client = new RestClient(ClientConfiguration.VdcUrl!);
                break;
            default:
                throw new NotSupportedException();
        }

        return client;
    }

    private RestRequest _getRestRequest(SdcType sdcType, string url, Method method, object? requestBody = null)
    {
        var request = new RestRequest(url, method);

        // Only VSdc requests carry the PAC header; ESdc requests go out without it.
        if (sdcType == SdcType.VSdc) request.AddHeader("PAC", _pacParameter);

        if (requestBody != null)
            request.AddJsonBody(requestBody);

        return request;
    }

    /// <summary>
    /// InvoiceNumber and VerificationUrl are each passed in two argument positions, and tax
    /// positions are rebuilt from the response's tax items using the same endpoint's labels.
    /// </summary>
    private FiscalResponse? _getFiscalResponse(SdcType sdcType, InvoiceResponse? invoiceResponse)
    {
        return FiscalResponseSerbia.GetFiscalResponseSerbia(0, invoiceResponse.InvoiceNumber,
            _getTaxPositions(sdcType, invoiceResponse), 0, invoiceResponse.Signature, GetUniqueCashRegisterId(),
            string.Empty, string.Empty, invoiceResponse.InvoiceNumber, invoiceResponse.VerificationUrl,
            invoiceResponse.InvoiceCounter, invoiceResponse.InvoiceCounterExtension, invoiceResponse.VerificationUrl,
            invoiceResponse.SdcDateTime);
    }

    /// <summary>
    /// Missing or empty tax items give null rather than an empty list. Net and gross are rounded
    /// separately and then summed, so gross always equals the two rounded parts. For instance, a
    /// helper result of 16.654 with tax 3.33 gives net 16.65 and gross 19.98. A label the status
    /// does not know gets VatIdentification -1.
    /// </summary>
    private List<DocumentTaxPosition>? _getTaxPositions(SdcType sdcType, InvoiceResponse? invoiceResponse)
    {
        if ((invoiceResponse.TaxItems == null) || (invoiceResponse.TaxItems.Count == 0))
            return null;

        return invoiceResponse.TaxItems.Select(item => new DocumentTaxPosition
            {
                VatAmount = Math.Round(item.Amount, 2),
                VatPercent1 = item.Rate,
                NetAmount = Math.Round(Vat.GetNetValueFromTaxValue(item.Rate, item.Amount), 2),
                GrossAmount = Math.Round(Vat.GetNetValueFromTaxValue(item.Rate, item.Amount), 2) +
                              Math.Round(item.Amount, 2),
                VatIdentification = _vatLabelReverseDictionary(sdcType).ContainsKey(item.Label)
                    ? _vatLabelReverseDictionary(sdcType)[item.Label]
                    : -1,
                VatLabel = item.Label
            })
            .ToList();
    }

    /// <summary>
    /// For each supported VAT definition, the code takes the first rate in the status's "VAT"
    /// categories with the same percentage. Definitions without a matching rate are left out, which
    /// makes later label lookups for them throw. Two definitions sharing a rate get the same label,
    /// and then the reverse dictionary fails on the duplicate key.
    /// </summary>
    private List<KeyValuePair<int, string>> _vatLabelList(VdcStatus vdcStatus)
    {
        var vatList = new List<KeyValuePair<int, string>>();

        foreach (var vat in SerbiaValidation.SupportedVatDefinitions)
        {
            var statusTaxRate = vdcStatus.CurrentTaxRates.TaxCategories.Where(w => w.Name == "VAT")
                .SelectMany(s => s.TaxRates).FirstOrDefault(f => f.Rate == vat.VatPercent);

            if (statusTaxRate != null)
                vatList.Add(new KeyValuePair<int, string>(vat.VatIdentification, statusTaxRate.Label));
        }

        return vatList;
    }

    /// <summary>
    /// Rebuilt on every call from the cached status, so only the first call per endpoint sends a
    /// request.
    /// </summary>
    private Dictionary<int, string> _vatLabelDictionary(SdcType sdcType)
    {
        return _vatLabelList(_getSdcStatus(sdcType)).ToDictionary(f => f.Key, k => k.Value);
    }

    private Dictionary<string, int> _vatLabelReverseDictionary(SdcType sdcType)
    {
        return _vatLabelList(_getSdcStatus(sdcType)).ToDictionary(f => f.Value, k => k.Key);
    }

    /// <summary>
    /// Picks the cached status property for the endpoint; the first use per endpoint sends the
    /// status request.
    /// </summary>
    private VdcStatus _getSdcStatus(SdcType sdcType)
    {
        return sdcType switch
        {
            SdcType.ESdc => ESdcStatus,
            SdcType.VSdc => VSdcStatus,
            _ => throw new NotImplementedException()
        };
    }
}
