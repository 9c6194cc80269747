/*
 * Serves as the base for country fiscal modules that print through a Flink device over HTTP. The
 * constructor builds an HttpFlinkInterface from the client's Flink configuration and wraps it in a
 * FlinkPrinterAdapter, together with the country's tax mapping, the payment-type mapping and the
 * receipt captions that subclasses supply. StoreDocument routes each document to an end-of-day
 * booking, a sales receipt or a non-fiscal print, and hands the printer's receipt number and
 * response data to the subclass to build the fiscal response. Closing, time sync and the report
 * exports pass straight through to the printer adapter.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using NorleZo.Common;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Printer;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Implementation.Shared.Flink;

public abstract class TrustedFiscalModuleFlink<TClientConfiguration, TRequiredAttribute, TCountryProperties>
    : TrustedFiscalModuleImplementationBase<TClientConfiguration, TRequiredAttribute, TCountryProperties>
    where TClientConfiguration : ClientConfigurationFlink
    where TRequiredAttribute : System.ComponentModel.DataAnnotations.RequiredAttribute
    where TCountryProperties : FlinkFiscalProperties<TRequiredAttribute>, new()
{
    /// <summary>
    /// Set once in the constructor; all printing and device calls in this class go through it.
    /// </summary>
    protected IFlinkFiscalPrinter _fiscalPrinter;
    
    /// <summary>
    /// Subclass defaults for the receipt captions; they are used as fallback arguments in the
    /// adapter options built by the constructor.
    /// </summary>
    protected abstract string SimplifiedInvoiceCaption { get; }
    protected abstract string SimplifiedReturnCaption { get; }
    protected abstract string SimplifiedInvoiceTaxNumberCaption { get; }
    protected abstract string SimplifiedInvoiceOriginalText { get; }
    protected abstract string SimplifiedInvoiceNetAmountCaption { get; }
    protected abstract string SimplifiedInvoiceVatAmountCaption { get; }
    protected abstract string SimplifiedInvoiceReferenceCaption { get; }
    protected abstract string SimplifiedInvoiceTaxSymbol { get; }
    protected abstract string SimplifiedInvoiceBusinessTaxNumberCaption { get; }

    protected TrustedFiscalModuleFlink(FiscalClient client, ILogger logger, string logSource, 
        System.Action<IFiscalImplementationConfiguration> storeConfiguration, bool sendDocumentAtOnce,
        FiscalDataStorageProvider storageProvider, CloudService cloudService = null, string cloudApiKey = "", string cloudApiSecret = "", IotService iotService = null) : 
        base(client, logger, logSource, storeConfiguration, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
    {
        // This is null when the client's implementation configuration is not a
        // ClientConfigurationFlink; the URL and encoding then arrive as null, and
        // HttpFlinkInterface falls back to its localhost default.
        var clientConfigurationFlink = client.FiscalModulImplementationConfiguration as ClientConfigurationFlink;
        var flinkInterfaceHttp = new HttpFlinkInterface(logger, client.FiscalCountry, sendDocumentAtOnce, DebugInfoWriter, clientConfigurationFlink?.FlinkHttpInterfaceUrl, clientConfigurationFlink?.Encoding);

        if (clientConfigurationFlink?.ReplacementChars != null)
        {
            flinkInterfaceHttp.ReplacementChars = clientConfigurationFlink.ReplacementChars;
        }

        // Each caption is the configured text passed through IsNullOrEmpty, with the subclass
        // caption as the fallback argument; because of ?., a null configuration short-circuits the
        // whole expression to null without calling IsNullOrEmpty. OpenReturnReceipt is handed over
        // as a delegate, so the adapter calls whatever override the subclass provides.
        var options = new FlinkPrinterAdapterConfiguration
        {
            FiscalCountry = client.FiscalCountry,
            GetPaymentType = GetFlinkPaymentType,
            TaxGroupMapping = CountryProperties.TaxGroupMapping,
            NetValuePositionCalculation = CountryProperties.NetValuePositionCalculation,
            ItemCaptionFormat = clientConfigurationFlink?.ItemCaptionFormat,
            SimplifiedInvoiceCaption = clientConfigurationFlink?.SimplifiedInvoiceCaption.IsNullOrEmpty(SimplifiedInvoiceCaption),
            SimplifiedReturnCaption = clientConfigurationFlink?.SimplifiedReturnCaption.IsNullOrEmpty(SimplifiedReturnCaption),
            SimplifiedInvoiceTaxNumberCaption = clientConfigurationFlink?.SimplifiedInvoiceTaxNumberCaption.IsNullOrEmpty(SimplifiedInvoiceTaxNumberCaption),
            SimplifiedInvoiceOriginalText = clientConfigurationFlink?.SimplifiedInvoiceOriginalText.IsNullOrEmpty(SimplifiedInvoiceOriginalText),
            SimplifiedInvoiceNetAmountCaption = clientConfigurationFlink?.SimplifiedInvoiceNetAmountCaption.IsNullOrEmpty(SimplifiedInvoiceNetAmountCaption),
            SimplifiedInvoiceVatAmountCaption = clientConfigurationFlink?.SimplifiedInvoiceVatAmountCaption.IsNullOrEmpty(SimplifiedInvoiceVatAmountCaption),
            SimplifiedInvoiceReferenceCaption = clientConfigurationFlink?.SimplifiedInvoiceReferenceCaption.IsNullOrEmpty(SimplifiedInvoiceReferenceCaption),
            SimplifiedInvoiceTaxSymbol = clientConfigurationFlink?.SimplifiedInvoiceTaxSymbol.IsNullOrEmpty(SimplifiedInvoiceTaxSymbol),
            SimplifiedInvoiceBusinessTaxNumberCaption = clientConfigurationFlink?.SimplifiedInvoiceBusinessTaxNumberCaption.IsNullOrEmpty(SimplifiedInvoiceBusinessTaxNumberCaption),
            OpenReturnReceipt = this.OpenReturnReceipt
        };
        _fiscalPrinter = new FlinkPrinterAdapter(flinkInterfaceHttp, options);
    }

    /// <summary>
    /// Returns an empty response without contacting the device.
    /// </summary>
    public override FiscalResponse CreateDocument(DocumentType documentType)
    {
        return GetEmptyFiscalResponse();
    }
    
    /// <summary>
    /// Returns an empty response without contacting the device.
    /// </summary>
    public override FiscalResponse CancelDocument(Document document)
    {
        return GetEmptyFiscalResponse();
    }

    public override FiscalResponse StoreDocument(Document document)
    {
        if (document == null) 
            throw new System.ArgumentNullException(nameof(document));
        
        // Do not fiscalise currency movements
        if (document.DocumentType == DocumentType.CurrencyMovement)
            return GetEmptyFiscalResponse();

        PrinterResponse printerResponse;
        try
        {
            // Types listed in the country's fiscal document types are booked with BookEndOfDay for
            // EndOfDay and with BookSalesReceipt otherwise; every other type is printed through
            // PrintNonFiscal.
            if (document.DocumentType.In(CountryProperties.FiscalDocumentTypes.ToArray()))
            {
                printerResponse = (document.DocumentType == DocumentType.EndOfDay)
                    ? _fiscalPrinter.BookEndOfDay(document)
                    : _fiscalPrinter.BookSalesReceipt(document);
            }
            else
            {
                printerResponse = _fiscalPrinter.PrintNonFiscal(document);
            }
        }
        catch (System.InvalidOperationException ioe)
        {
            _logger.LogWarning(ioe, "Error getting fiscal printer response from FLink.");
            throw;
        }
        catch (System.Exception ex)
        {
            _logger.LogError(ex, "Error getting fiscal printer response from FLink.");
            throw;
        }

        // The printer's response data is passed as the signature argument.
        return GetCountrySpecificFiscalResponse(printerResponse.FiscalReceiptNumber, printerResponse.ResponseData, document.TaxPositions);
    }

    public override void DisplayText(string line1, string line2, Model.User user)
    {
        _fiscalPrinter.DisplayText(line1, line2, user);
    }

    public override string GetUniqueCashRegisterId()
    {
        return TrustedFiscalModuleBase.GetUniqueCashRegisterId(Client.StoreNumber, Client.TerminalNumber, '/');
    }

    public override void OpenDrawer(Model.User user)
    {
        this._fiscalPrinter.OpenDrawer(user);
    }

    public override PaperState PrinterPaperState()
    {
        return this._fiscalPrinter.GetPaperState();
    }

    /// <summary>
    /// The reprint type is ignored, and the caller gets an empty response rather than the printer
    /// reply.
    /// </summary>
    public override FiscalResponse ReprintDocument(Document document, string reason, ReprintType? reprintType = null)
    {
        this._fiscalPrinter.ReprintDocument(document, reason);
        return GetEmptyFiscalResponse();
    }

    public abstract MemoryStatus GetMemoryStatus();

    public string SendClosing()
    {
        return _fiscalPrinter.SendClosing();
    }

    public string SynchronizeTime()
    {
        return _fiscalPrinter.SynchronizeTime();
    }

    public string ExportZReportByDate(bool detailed, System.DateTime fromDate, System.DateTime tillDate)
    {
        return _fiscalPrinter.ExportZReportByDate(detailed, fromDate, tillDate);
    }

    public string ExportZReportByBlock(uint fromBlock, uint toBlock)
    {
        return _fiscalPrinter.ExportZReportByBlock(fromBlock, toBlock);
    }

    public string ExportKlen(uint zReportNumberFrom, uint zReportNumberTo)
    {
        return _fiscalPrinter.ExportKlen(zReportNumberFrom, zReportNumberTo);
    }
    
    /// <summary>
    /// Sealed, so subclasses can add checks only through ValidateDocumentCountry; country errors
    /// come first, followed by the shared Flink checks.
    /// </summary>
    protected sealed override List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null)
    {
        var validationErrors = new List<DocumentValidationError>();

        _AddErrorsSecured(validationErrors, this.ValidateDocumentCountry(document, reprintDocument));
        _AddErrorsSecured(validationErrors, FlinkValidation.ValidateDocument(document));

        return validationErrors;
    }

    protected abstract List<DocumentValidationError> ValidateDocumentCountry(Document document, bool reprintDocument = false);

    protected abstract FiscalResponse GetCountrySpecificFiscalResponse(int fiscalDocumentNumber, string signature, List<DocumentTaxPosition> taxPositions, string userMessage = "");

    /// <summary>
    /// The default does nothing; it reaches the adapter as the OpenReturnReceipt callback in the
    /// constructor's options.
    /// </summary>
    protected virtual void OpenReturnReceipt(IFlinkInterface flinkInterface, Document document){}
    protected abstract int GetFlinkPaymentType(PaymentType paymentType);
    
    /// <summary>
    /// Returns without adding anything when either list is null, so a validator that returns null
    /// contributes no errors.
    /// </summary>
    private void _AddErrorsSecured(List<DocumentValidationError> list, List<DocumentValidationError> elementsToAdd)
    {
        if (list == null) return;
        if (elementsToAdd == null) return;

        list.AddRange(elementsToAdd);
    }
}
