/*
 * Adapts the generic flink fiscal module to Bulgaria. The constructor passes the module name and a
 * true flag to the base. It refuses cloud archiving without API credentials and registers
 * code-page encodings so Cyrillic text can be encoded. The class supplies Bulgarian captions for
 * simplified invoice printing and maps payment types through the configuration, with a fallback
 * table. It opens return receipts with their reference details and builds Bulgarian fiscal
 * responses carrying the value found after "FMNumber;" in the signature. Start documents are not
 * handled, and validation is delegated to BulgarianValidation.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Implementation.Shared.Flink;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Implementation.Bulgaria;

/// <summary>
/// Bulgarian flink implementation, derived from the generic flink module
/// </summary>
public sealed class TrustedFiscalModuleBulgaria :
    TrustedFiscalModuleFlink<ClientConfigurationBulgaria, BulgarianFiscalisationRequiredAttribute,
        BulgarianFiscalProperties>
{
    /// <inheritdoc />
    public TrustedFiscalModuleBulgaria(FiscalClient client, ILogger logger, Action<IFiscalImplementationConfiguration> storeConfiguration, FiscalDataStorageProvider storageProvider, CloudService cloudService = null, string cloudApiKey = null, string cloudApiSecret = null, IotService iotService = null) : base(client, logger, nameof(TrustedFiscalModuleBulgaria), storeConfiguration, true, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
    {
        // Runs after the base constructor has finished; a null or empty key or secret throws
        // CloudNotConnectedException, so the module cannot be created with cloud archive enabled
        // and no credentials.
        if (ClientConfiguration.CloudArchive)
        {
            if (string.IsNullOrEmpty(cloudApiKey) || string.IsNullOrEmpty(cloudApiSecret))
            {
                throw new CloudNotConnectedException("If you want to use cloud archive you have to call cloud connect before you use the trusted fiscal module.");
            }
        }

        // Need this for proper handling of cyrillic letters
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    /// <inheritdoc />
    public override FiscalClientStatus FiscalClientStatus
    {
        get
        {
            // Bulgaria has no country-specific state check, so the status is always reported as Initialized
            // on top of the generic status.
            var fiscalClientStatus = GetCountryUnspecificFiscalClientStatus();
            // Indicator for fiscalization
            fiscalClientStatus.State = FiscalClientState.Initialized;

            return fiscalClientStatus;
        }
    }

    /// <summary>
    /// Fixed Bulgarian texts the base class draws on for simplified invoice and credit printouts;
    /// they are returned verbatim, so changing them changes the printed receipt.
    /// </summary>
    protected override string SimplifiedInvoiceCaption => "Получател";

    protected override string SimplifiedReturnCaption => "Кредит";

    protected override string SimplifiedInvoiceTaxNumberCaption => "ДДС Номер";

    protected override string SimplifiedInvoiceOriginalText => "ОРИГИНАЛ";

    protected override string SimplifiedInvoiceNetAmountCaption => "Нето ст-ст";

    protected override string SimplifiedInvoiceVatAmountCaption => "EИK";

    protected override string SimplifiedInvoiceReferenceCaption => "към фактура";

    protected override string SimplifiedInvoiceTaxSymbol => "Б";

    protected override string SimplifiedInvoiceBusinessTaxNumberCaption => "3ДДС";

    /// <inheritdoc />
    public override FiscalResponse InitializeClient(Document startDocument)
    {
        // start and end document is not supported on this countries 
        return null;
    }

    /// <inheritdoc />
    public override MemoryStatus GetMemoryStatus()
    {
        // Delegates entirely to the printer held in the inherited _fiscalPrinter field.
        return _fiscalPrinter.GetMemoryStatus();
    }
    
    /// <inheritdoc />
    protected override FiscalResponse GetEmptyFiscalResponse()
    {
        // Placeholder response: document number 0, no tax positions, the current Unix time in
        // seconds, empty signature and text fields, and only the cash register id filled in.
        return FiscalResponseBulgaria.GetFiscalResponseBulgaria(0, null, DateTimeOffset.Now.ToUnixTimeSeconds(), "", GetUniqueCashRegisterId(), "", "", "", "");
    }

    protected override FiscalResponse GetCountrySpecificFiscalResponse(int fiscalDocumentNumber, string signature, List<DocumentTaxPosition> taxPositions, string userMessage = "")
    {
        // Stays empty when the signature carries no "FMNumber;" marker.
        string fmNr = string.Empty;
        // The lookbehind takes the alphanumeric run right after "FMNumber;" and stops at the first
        // other character, e.g. "x;FMNumber;AB12;y" gives "AB12". A null signature makes Match
        // throw ArgumentNullException.
        Regex rx = new Regex(@"(?<=FMNumber;)[a-zA-Z0-9]+");
        Match match = rx.Match(signature);
        if (match.Success)
        {
            fmNr = match.Value;
        }

        // The timestamp is taken at the time of this call, not from the document.
        return FiscalResponseBulgaria.GetFiscalResponseBulgaria(fiscalDocumentNumber, taxPositions, DateTimeOffset.Now.ToUnixTimeSeconds(), signature,
            GetUniqueCashRegisterId(), "", "", userMessage, fmNr);
    }

    protected override int GetFlinkPaymentType(PaymentType paymentType)
    {
        // A configured FLinkPaymentMapping entry wins; if the configuration or mapping is null or
        // lacks the type, the BulgarianValidation table is used instead.
        return ClientConfiguration?.FLinkPaymentMapping?.ContainsKey(paymentType) == true ? ClientConfiguration.FLinkPaymentMapping[paymentType] : BulgarianValidation.SupportedPaymentsMapping[paymentType];
    }
    
    protected override void OpenReturnReceipt(IFlinkInterface flinkInterface, Document document)
    {
        // The receipt is opened before the details are sent. A null ReturnReasonType is looked up
        // as the enum's default value.
        flinkInterface.OpenReturnReceipt();
        flinkInterface.ReturnReceiptDetails(document.DocumentReference.DocumentBookDate.DateTime, document.DocumentReference.FiscalDocumentNumber, document.DocumentReference.DocumentNumber,
            document.DocumentReference.DocumentNumberSeries, BulgarianValidation.ReturnReasonTypeDictionary[document.DocumentReference.ReturnReasonType.GetValueOrDefault()], document.DocumentReference.ReturnReasonText);
    }

    /// <summary>
    /// validate data which has to be set to fiscalize the document in a country specific way
    /// </summary>
    /// <param name="document"></param>
    /// <returns>list of validation errors</returns>
    protected override List<DocumentValidationError> ValidateDocumentCountry(Document document, bool reprintDocument = false)
    {
        // The reprintDocument flag is ignored; reprints get the same validation.
        return BulgarianValidation.ValidateDocument(document);
    }

}
