using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Cloud.Shared;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Hungary.AdeleServiceHungary;
using NorleZo.Fiscalisation.Implementation.Shared.Printer;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Signing.Xml;
using NorleZo.Fiscalisation.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Xml.Serialization;
using NorleZo.Cloud.Shared.DebugInfoWriter;

namespace NorleZo.Fiscalisation.Implementation.Hungary
{
    /// <summary>
    /// The hu printer TrustedFiscalModule.
    /// </summary>
    public sealed class TrustedFiscalModuleHungary : TrustedFiscalModuleImplementationBase<ClientConfigurationHungary, HungarianFiscalisationRequiredAttribute, HungarianFiscalProperties>
    {
        /// <summary>
        /// The _hu fiscal printer.
        /// </summary>
        private IHungaryFiscalPrinter _fiscalPrinter;

        /// <summary>
        /// The _vat rate dictionary.
        /// </summary>
        private Dictionary<decimal, int> _vatRateDictionary;

        #region Base - Methods
        /// <summary>
        /// Initializes a new instance of the <see cref="TrustedFiscalModuleHungary"/> class.
        /// </summary>
        public TrustedFiscalModuleHungary(FiscalClient client, ILogger logger, Action<IFiscalImplementationConfiguration> storeConfiguration, FiscalDataStorageProvider storageProvider, CloudService cloudService = null, string cloudApiKey = "", string cloudApiSecret = "", IotService iotService = null) : base(client, logger, "TrustedFiscalModuleHungary", storeConfiguration, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
        {
            var webServiceUrl = GetWebServiceUrl(client);
            var adeleService = new AdeleServiceClient();
            // Without a configured URL, the client's default endpoint configuration is used.
            if (!string.IsNullOrWhiteSpace(webServiceUrl))
            {
                adeleService = new AdeleServiceClient(AdeleServiceClient.EndpointConfiguration.AdeleServicePort, new EndpointAddress(webServiceUrl));
            }

            _fiscalPrinter = new AdelePrinterAdapter(adeleService, logger, _GetDocument);
        }

        /// <summary>
        /// Gets FiscalClientStatus
        /// </summary>
        public override FiscalClientStatus FiscalClientStatus
        {
            get
            {
                var result = GetCountryUnspecificFiscalClientStatus();
                // The state is always reported as Initialized, because InitializeClient does
                // nothing for this client.
                result.State = FiscalClientState.Initialized;
                return result;
            }
        }

        /// <summary>
        /// Initialize HU-FiscalClient.
        /// </summary>
        /// <param name="startDocument">
        /// The start document.
        /// </param>
        /// <returns>
        /// The <see cref="FiscalResponse"/>.
        /// </returns>
        public override FiscalResponse InitializeClient(Document startDocument)
        {
            return GetEmptyFiscalResponse();
        }

        /// <summary>
        /// Display text on display.
        /// </summary>
        /// <param name="line1">
        /// Line 1
        /// </param>
        /// <param name="line2">
        /// Line 2
        /// </param>
        /// <param name="user"></param>
        public override void DisplayText(string line1, string line2, Model.User user)
        {
            _fiscalPrinter.DisplayText(line1, line2, user);
        }

        /// <summary>
        /// Opens drawer if configured and possible.
        /// </summary>
        public override void OpenDrawer(Model.User user)
        {
            _fiscalPrinter.OpenDrawer(user);
        }

        /// <summary>
        /// Get printer paper state.
        /// </summary>
        /// <returns></returns>
        public override PaperState PrinterPaperState() => throw new NotImplementedException("Printer paper state not implemented.");

        /// <summary>
        /// Initiate a migration from the old middleware to new client.
        /// </summary>
        /// <param name="serviceUrl">
        /// The service Url is used the change the URL for on the SIGNATURING_ETR_WEB_URL field of the SubSystemParameters table.
        /// </param>
        /// <param name="param1">
        /// Param 1 
        /// </param>
        /// <param name="param2">
        /// Param 2 
        /// </param>
        /// <param name="param3">
        /// Param 3
        /// </param>
        /// <param name="param4">
        /// Param 4
        /// </param>
        /// <param name="param5">
        /// Param 5
        /// </param>
        public override void MigrateClient(string serviceUrl, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
        {
        }

        /// <summary>
        /// Initiate a migration from the old middleware to new client using the import file.
        /// </summary>
        /// <param name="importFile">
        /// The import File.
        /// </param>
        /// <param name="param1">
        /// Param 1 
        /// </param>
        /// <param name="param2">
        /// Param 2 
        /// </param>
        /// <param name="param3">
        /// Param 3
        /// </param>
        /// <param name="param4">
        /// Param 4
        /// </param>
        /// <param name="param5">
        /// Param 5
        /// </param>
        public override void MigrateClientFile(string importFile, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
        {
        }

        /// <summary>
        /// Reprints the document.
        /// </summary>
        /// <param name="document">
        /// The document.
        /// </param>
        /// <param name="reason">
        /// The reason.
        /// </param>
        /// <param name="reprintType"></param>
        /// <returns></returns>
        public override FiscalResponse ReprintDocument(Document document, string reason, ReprintType? reprintType = null)
        {
            // The reprint type is not passed to the printer.
            _fiscalPrinter.ReprintDocument(document, reason);
            return GetEmptyFiscalResponse();
        }

        /// <summary>
        /// Decommission a HU-FiscalClient.
        /// </summary>
        /// <param name="endDocument">
        /// The end Document.
        /// </param>
        /// <returns>
        /// The <see cref="FiscalResponse"/>.
        /// </returns>
        public override FiscalResponse DecommissionClient(Document endDocument)
        {
            return GetEmptyFiscalResponse();
        }

        /// <summary>
        /// Build a HU-Document
        /// </summary>
        /// <param name="documentType">
        /// The document Type.
        /// </param>
        /// <returns>
        /// The <see cref="Document"/>.
        /// </returns>
        public override FiscalResponse CreateDocument(DocumentType documentType)
        {
            return GetEmptyFiscalResponse();
        }

        /// <summary>
        /// Store HU-Document.
        /// </summary>
        /// <param name="document">
        /// The document.
        /// </param>
        /// <returns>
        /// The <see cref="FiscalResponse"/>.
        /// </returns>
        public override FiscalResponse StoreDocument(Document document)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            if (document.DocumentType == DocumentType.EndOfDay)
            {
                return _getFiscalResponse(_fiscalPrinter.BookEndOfDay(document));
            }
            else if (document.DocumentType == DocumentType.CashBalance)
            {
                return _getFiscalResponse(_fiscalPrinter.BookCashCheck(document));
            }
            else if (document.DocumentType == DocumentType.Signing)
            {
                return GetEmptyFiscalResponse();
            }
            else if (document.DocumentType.In(CountryProperties.SupportedDocumentTypes) && !document.IsTraining)
            {
                // VAT rates are loaded lazily, once, using the book date of the first document
                // that needs them. After that the cached dictionary is reused for later documents
                // whatever their date. An empty result is retried on the next call.
                if (_vatRateDictionary == null || _vatRateDictionary.Count == 0)
                {
                    _loadVatRates(document.BookDate.DateTime);
                }

                // Loading can still leave the dictionary empty or null. Booking a sales document
                // then fails before anything is sent to the printer.
                if (_vatRateDictionary == null || _vatRateDictionary.Count == 0)
                {
                    throw new InvalidOperationException("Cannot store document, vat rates dictionary not loaded.");
                }

                // This document is built only to write its XML to the debug log. BookSalesReceipt
                // receives the original document, and the printer adapter was given _GetDocument
                // in the constructor to build its own copy.
                var hunDocument = _GetDocument(document);
                var xmlDoc = XmlDocumentHelper.GetXmlDocumentFromObject(hunDocument);

                DebugInfoWriter.WriteDebugInfo(document.DocumentGuid.ToString(), xmlDoc.OuterXml, DebugInfoTypes.Request);
                var printerResponse = _fiscalPrinter.BookSalesReceipt(document);
                DebugInfoWriter.WriteDebugInfo(document.DocumentGuid.ToString(), JsonConvert.SerializeObject(printerResponse), DebugInfoTypes.Response);
                // The debug information is cleared only after a successful booking. An exception
                // from the printer leaves the request entry in place.
                DebugInfoWriter.ClearDebugInfo();

                return _getFiscalResponse(printerResponse);
            }
            else
            {
                throw new NotSupportedException($"Document type '{document.DocumentType}' not supported.");
            }
        }

        /// <summary>
        /// Get necessary of a closing, defined by middleware properties, depending on fiscal implementation.
        /// </summary>
        /// <param name="lastClosingDateInterval"></param>
        /// <param name="checkTime">
        /// </param>
        /// <returns></returns>
        public override bool? GetClosingNecessary(out DateTimeOffset? lastClosingDateInterval,  DateTimeOffset? checkTime = null)
        {
            // The result is true only when checkTime is later than the last closure date plus
            // MaximumHourIntervalForClosing hours. For example, a closure at 08:00 with an
            // interval of 24 becomes due after 08:00 the next day. A null checkTime or a null
            // interval makes the comparison false.
            lastClosingDateInterval = null;
            bool? result = null;
            try
            {
                var dayOpened = GetDayOpened();

                // An unknown day state does not stop the check: the method goes on to the closure
                // number. A day that is reported as not opened never needs a closing.
                if (!dayOpened.HasValue)
                {
                    _logger.LogInformation("GetClosingNecessary - no answer for middleware parameter 'FiscaldayState'");
                }
                else if(!dayOpened.Value)
                {
                    _logger.LogDebug("GetClosingNecessary - Day not opened.");
                    return false;
                }
                
                var lastClosingNumber = GetLastClosingNumber();
                // A negative closing number means the printer gave no answer, and null tells the
                // caller the need is unknown.
                if (lastClosingNumber < 0)
                {
                    _logger.LogInformation("GetClosingNecessary - no answer for get last closure number.");
                    return null;
                }

                var lastClosingDate = _fiscalPrinter.GetClosureDate(lastClosingNumber);
                if (!lastClosingDate.HasValue)
                {
                    return null;
                }
                lastClosingDateInterval = lastClosingDate.Value.AddHours(CountryProperties.MaximumHourIntervalForClosing);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and then rethrown, so callers still see the failure.
                _logger.LogError(ex, "GetClosingNecessary no response - fall back to default country logic.");
                throw;
            }
            
            if (checkTime > lastClosingDateInterval)
                return true;

            return false;
        }

        public int GetLastClosingNumber()
        {
            return _fiscalPrinter.GetLastClosingNumber();
        }

        public bool? GetDayOpened()
        {
            return _fiscalPrinter.GetDayOpened();
        }

        /// <summary>
        /// Get a free line at receipt.
        /// </summary>
        /// <param name="positionBase"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private FreeLine _getFreeLine(DocumentPositionBase positionBase, int position)
        {
            if (positionBase is DocumentPositionText freeLinePosition)
            {
                // A text position becomes a barcode line only when both a barcode type and a
                // non-empty barcode are set. A barcode line always has ItemIndex -1, whatever
                // position is passed in. An unmapped barcode type throws KeyNotFoundException.
                if (freeLinePosition.BarcodeType.HasValue && !string.IsNullOrEmpty(freeLinePosition.Barcode))
                {
                    return new FreeLine
                    {
                        FreeLineType = freeLineTypes.Barcode,
                        BarcodeData = freeLinePosition.Barcode,
                        BarcodeType = HungarianValidationAdditional.BarcodeTypeDictionary[freeLinePosition.BarcodeType.Value],
                        ItemIndex = -1,
                        FreeLineFormat = freeLineFormat.None,
                        FreeLineAlignment = freeLineAlignment.LeftAligned,
                        BarcodeWidth = _getBarcodeWidth(freeLinePosition.Barcode),
                        BarcodeHeight = 80,
                        BarcodeHRIPosition = barcodeHRIPositions.Below,
                        BarcodeHRIFont = 1,
                        BarcodeAlignment = barcodeAlignments.Center,
                        QRModel = 0,
                        QRSize = 0,
                        QRCorrectionLevel = 0
                    };
                }

                return new FreeLine { FreeLineType = freeLineTypes.FreeLineText, ItemIndex = position, FreeLineText = freeLinePosition.Text };
            }
            
            if (positionBase is DocumentPositionBooking payInOutInformationLinePosition)
            {
                return new FreeLine { FreeLineType = freeLineTypes.FreeLineText, ItemIndex = position, FreeLineText = payInOutInformationLinePosition.Caption };
            }

            // Only text and booking positions can become free lines. The callers pass only Text
            // and PayInPayOutInformationLine positions, and the latter must be
            // DocumentPositionBooking for this to succeed.
            throw new NotSupportedException("Type not supported.");
        }

        private int _getBarcodeWidth(string barcode)
        {
            // Longer barcodes get narrower bars so they fit the paper. Up to 13 characters use
            // width 3, 14 to 19 use width 2, and longer ones use width 1. For example, a 13-digit
            // code gets 3 and a 20-character code gets 1. A null barcode throws, but the only
            // caller checks for empty values first.
            int barcodeLength = barcode.Length;
            if (barcodeLength <= 13)
            {
                return 3;
            }

            if (barcodeLength <= 19)
            {
                return 2;
            }

            return 1;
        }

        /// <summary>
        /// Gets unique registration number on client.
        /// </summary>
        /// <returns></returns>
        public override string GetUniqueCashRegisterId()
        {
            return GetUniqueCashRegisterId(Client.StoreNumber, Client.TerminalNumber, '-');
        }

        /// <summary>
        /// Modify existing document. HU-FiscalClient doesn't support that feature.
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public override FiscalResponse CancelDocument(Document document)
        {
            return GetEmptyFiscalResponse();
        }

        /// <summary>
        /// Hungarian method to check if middleware has access to Tax authority server.
        /// </summary>
        public void PingTaxAuthorityServer()
        {
            _fiscalPrinter.PingTaxAuthorityServer();
        }

        /// <summary>
        /// Hungarian method to enable USB mode.
        /// </summary>
        public void EnableUsbMode()
        {
            _fiscalPrinter.EnableUsbMode();
        }

        /// <summary>
        /// Hungarian method to disable USB mode.
        /// </summary>
        public void DisableUsbMode()
        {
            _fiscalPrinter.DisableUsbMode();
        }

        /// <summary>
        /// Hungarian method to get led state.
        /// </summary>
        /// <returns></returns>
        public LedStateHungary GetLedState()
        {
            return _fiscalPrinter.GetLedState();
        }

        public void PrintDocumentList(int fiscalDay)
        {
            _fiscalPrinter.PrintDocumentList(fiscalDay);
        }

        /// <summary>
        /// The hungarian validation method.
        /// </summary>
        /// <param name="document">
        /// The document.
        /// </param>
        /// <param name="reprintDocument"></param>
        /// <param name="reprintType"></param>
        /// <returns>
        /// The <see cref="List{DocumentValidationError}"/>.
        /// </returns>
        protected override List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null)
        {
            var validationErrors = new List<DocumentValidationError>();
            if (document.DocumentType != DocumentType.Signing)
            {
                if (_vatRateDictionary == null || _vatRateDictionary.Count == 0)
                {
                    _loadVatRates(document.BookDate.DateTime);
                }

                if (_vatRateDictionary != null)
                {
                    // Each tax position's VAT percent must be known to the printer's rate table. A
                    // document whose rates could not be loaded at all skips this check here and
                    // fails later, when it is booked.
                    foreach (var vatTaxPosition in document.GetTaxPositions(true, null, CountryProperties.NetValuePositionCalculation))
                    {
                        if (!_vatRateDictionary.ContainsKey(vatTaxPosition.VatPercent1))
                        {
                            validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, $"Vat identification '{vatTaxPosition.VatIdentification}' is not included in vat rate dictionary."));
                        }
                    }
                }

                // Amounts on positions and payments may not have more decimal places than the
                // country's AmountDecimalPlaces.
                validationErrors.AddRange(document.Positions.Where(w => !w.ValidateScale(Convert.ToUInt32(CountryProperties.AmountDecimalPlaces))).Select(s => new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "Scale of position amount invalid.")));
                validationErrors.AddRange(document.Payments.Where(w => !w.ValidateScale(Convert.ToUInt32(CountryProperties.AmountDecimalPlaces))).Select(s => new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, "Scale of payment amount invalid.")));

                if (document.DocumentType.In(CountryProperties.SupportedDocumentTypes))
                {
                    if (document.GetItemAndBookingPositions() == null)
                    {
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "Document must contain at least one booking or item position."));
                    }

                    foreach (var itemPosition in document.GetItemPositions().Where(w => string.IsNullOrEmpty(w.QuantityUnit?.Id)))
                    {
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "Quantity unit object must be set.", $"PosNr: {itemPosition.PositionNumber}"));
                    }

                    if (document.GetItemPositions().Select(s => s.InHouse).Distinct().Count() > 1)
                    {
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "It is not allowed to mix up in house and not in house items."));
                    }

                    // Only these types carry a single business transaction, which is why the
                    // conversion can map the first one to a reason code.
                    if (document.DocumentType.In(DocumentType.PayIn, DocumentType.PayOut, DocumentType.OpeningBalance))
                    {
                        if (document.GetBusinessTransactionTypePositions().Select(s => s.BusinessTransactionType).Distinct().Count() > 1)
                        {
                            validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "It is not allowed to mix up more than one business transaction type at one receipt for document types payIn, payOut and openingBalance."));
                        }
                    }

                    foreach (var bookingPosition in document.GetBookingPositions().Where(w => w.BusinessTransactionType == BusinessTransactionType.PayOut && w.PayOutType == null))
                    {
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, $"Position with business transaction type '{bookingPosition.BusinessTransactionType}' must have set property '{nameof(bookingPosition.PayOutType)}'."));
                    }

                    if (document.Partner != null)
                    {
                        if (string.IsNullOrEmpty(document.Partner.Caption))
                        {
                            validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Field 'Document.Partner.Caption' must be set."));
                        }

                        if (string.IsNullOrEmpty(document.Partner.Street))
                        {
                            validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Field 'Document.Partner.Street' must be set."));
                        }

                        if (string.IsNullOrEmpty(document.Partner.StreetNumber))
                        {
                            validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Field 'Document.Partner.StreetNumber' must be set."));
                        }

                        if (string.IsNullOrEmpty(document.Partner.PostalCode))
                        {
                            validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Field 'Document.Partner.PostalCode' must be set."));
                        }

                        if (string.IsNullOrEmpty(document.Partner.City))
                        {
                            validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Field 'Document.Partner.City' must be set."));
                        }
                    }

                    // A multi-purpose voucher must stand alone among business-transaction
                    // positions on any document other than an end-of-day document.
                    if (document.DocumentType != DocumentType.EndOfDay && document.GetBusinessTransactionTypePositions(BusinessTransactionType.MultiPurposeVoucher).Any())
                    {
                        if (document.GetBusinessTransactionTypePositions().Any(a => a.BusinessTransactionType != BusinessTransactionType.MultiPurposeVoucher))
                        {
                            validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "It is not allowed to mix up other business transaction types with multi purpose voucher."));
                        }
                    }
                }

                if (document.CancellationDocument && document.DocumentReference != null)
                {
                    if (!document.DocumentReference.ReturnReasonType.HasValue)
                    {
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Return reason type must be set when cancellationDocument is set to true."));
                    }

                    if (string.IsNullOrEmpty(document.DocumentReference.DocumentNumber))
                    {
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "DocumentNumber of document reference must be set when cancellationDocument is set to true."));
                    }
                }

                // Invoices and cancellations need a partner. A business partner must also have a
                // VAT number, and a partner with an unknown IsBusiness value is not checked for
                // one.
                if (document.DocumentType == DocumentType.Invoice || document.CancellationDocument)
                {
                    if (document.Partner == null)
                    {
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, $"Partner must be set at document type invoice, refunds or if CancellationDocument is set."));
                    }
                    else if (document.Partner.IsBusiness.HasValue)
                    {
                        if (document.Partner.IsBusiness.GetValueOrDefault() && string.IsNullOrEmpty(document.Partner.VatNumber))
                        {
                            validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, $"VAT number has to be set for document type invoice, refund or voids and business partners."));
                        }
                    }
                }

                validationErrors.AddRange(HungarianValidation.ValidateDocument(document));
            }

            return validationErrors;
        }

        protected override FiscalResponse GetEmptyFiscalResponse()
        {
            return FiscalResponseHungary.GetFiscalResponseHungary(0, "", null, 0, ",", GetUniqueCashRegisterId(), string.Empty, string.Empty);
        }

        /// <summary>
        /// Get fiscal response from adele response.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private FiscalResponse _getFiscalResponse(DocumentResponse response)
        {
            // The printer's document ID is used both as the response's second field and as its
            // fifth field. GetEmptyFiscalResponse passes "" and "," in these places.
            return FiscalResponseHungary.GetFiscalResponseHungary(0, response.@return.DocumentID, null, 0, response.@return.DocumentID, GetUniqueCashRegisterId(), string.Empty, string.Empty);
        }

        private FiscalResponse _getFiscalResponse(PrinterResponse response)
        {
            return FiscalResponseHungary.GetFiscalResponseHungary(0, response.ResponseData, null, 0, response.ResponseData, GetUniqueCashRegisterId(), string.Empty, string.Empty);
        }

        /// <summary>
        /// Load vat rates.
        /// </summary>
        /// <param name="date"></param>
        private void _loadVatRates(DateTime date)
        {
            _vatRateDictionary = _fiscalPrinter.LoadVatRates(date, CountryProperties.SupportedVatDefinitions);
        }

        /// <summary>
        /// Gets gross value - if discounts are set recalculate gross value.
        /// </summary>
        /// <param name="itemPosition"></param>
        /// <returns></returns>
        private decimal _getGrossValue(DocumentPositionItem itemPosition)
        {
            // With discounts, the undiscounted base value is sent, because the discounts are
            // emitted as separate lines. Without discounts, the net line gross value is used.
            if (itemPosition.Discounts?.Count > 0)
            {
                return itemPosition.BaseGrossValue;
            }
            return itemPosition.GrossValue;
        }

        /// <summary>
        /// Gets webservice url.
        /// </summary>
        /// <param name="client">Selected fiscal client.</param>
        /// <returns></returns>
        private static string GetWebServiceUrl(FiscalClient client)
        {
            // A terminal parameter named WebServiceUrl takes precedence over the client
            // configuration value. The cast throws if the configuration is not
            // ClientConfigurationHungary.
            var result = client.GetTerminalParameter("WebServiceUrl", null);
            if (string.IsNullOrWhiteSpace(result))
            {
                return ((ClientConfigurationHungary)client.FiscalModulImplementationConfiguration).WebServiceUrl;
            }

            return result;
        }

        /// <summary>
        /// Convert document to Hungarian representation.
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        private DocumentContainer _GetDocument(Document document)
        {
            var hunDocument = new DocumentContainer();
            hunDocument.ReceiptType = HungarianValidationAdditional.DocumentTypeDictionary[document.DocumentType];

            var dayOpened = GetDayOpened();
            // When an OpeningBalance is booked while the printer reports the fiscal day as already
            // open, it is sent as a PayIn document with reason "01". When the day state is
            // unknown (null) or closed, it keeps its own mapped receipt type. This queries the
            // printer on every conversion.
            if (document.DocumentType == DocumentType.OpeningBalance && dayOpened.HasValue && dayOpened.Value)
            {
                hunDocument.ReceiptType = HungarianValidationAdditional.DocumentTypeDictionary[DocumentType.PayIn];
                hunDocument.Reason = "01";
            }

            if (document.Partner?.PartnerType == PartnerType.Customer)
            {
                hunDocument.CustomerData = new customer
                {
                    CustomerName = document.Partner.Caption,
                    AddressPublicPlace = document.Partner.Street,
                    AddressPublicPlaceType = "UTCA",
                    AddressHouseNumber = document.Partner.StreetNumber,
                    AddressZip = document.Partner.PostalCode,
                    AddressCity = document.Partner.City,
                    Taxid = document.Partner.TaxNumber
                };
            }
            var taxExemptionInformationFreelines = new List<FreeLine>();

            hunDocument.Cancelled = document.CancelledDocument;

            if (document.DocumentType == DocumentType.PayIn)
            {
                // Only the first business-transaction-type position decides the reason. Validation
                // rejects mixed types for PayIn, PayOut and OpeningBalance, which keeps that choice
                // unambiguous. First() throws if the document has no such position, and any
                // unlisted type throws NotImplementedException.
                hunDocument.Reason = document.GetBusinessTransactionTypePositions().Select(s => s.BusinessTransactionType).First() switch
                {
                    BusinessTransactionType.Expenses => "05",
                    BusinessTransactionType.PayIn => "07",
                    BusinessTransactionType.AccomodationPayment => "07",
                    BusinessTransactionType.AccountPayment => "08",
                    BusinessTransactionType.DiplomaticRule => "01",
                    _ => throw new NotImplementedException("Business transaction type not implemented."),
                };
            }

            //if missing token, set reason to 05
            if (_isMissingTokenTransaction())
            {
                hunDocument.Reason = "05";
                hunDocument.ReceiptType = HungarianValidationAdditional.DocumentTypeDictionary[DocumentType.PayIn];
            }

            if (document.DocumentType == DocumentType.PayOut)
            {
                // For a PayOut document, a PayOut reason comes from the PayOutType of the first booking
                // position. This can be a different position from the one that chose PayOut if the
                // document holds several booking positions. A null PayOutType throws here as well,
                // although validation already flags PayOut positions without one.
                hunDocument.Reason = document.GetBusinessTransactionTypePositions().Select(s => s.BusinessTransactionType).First() switch
                {
                    BusinessTransactionType.DiplomaticRule => "40",
                    BusinessTransactionType.VATRefund => "41",
                    BusinessTransactionType.PayOut => document.GetBookingPositions().Select(s => s.PayOutType).First() switch
                    {
                        PayOutType.PayOut or PayOutType.InsertCashInTray => "39",
                        PayOutType.AccomodationBilling => "37",
                        PayOutType.VoidPayment => "35",
                        PayOutType.AdvancePayment => "36",
                        PayOutType.EntertainmentAllowance => "39",
                        PayOutType.OpenInvoiceCancellation => "38",
                        null => throw new InvalidOperationException("Payout Type must be set."),
                        _ => throw new NotImplementedException("Payout type not implemented."),
                    },
                    _ => throw new NotImplementedException("Business transaction type not implemented."),
                };
            }

            var voidMultiplier = 1;
            // A cancellation of a previously booked document flips the sign of the total, of item
            // quantities and values, and of payment amounts, rates and converted amounts, through
            // voidMultiplier = -1. For example, a cancelled receipt with a gross total of 1000 and
            // one cash payment of 1000 is sent with Amount -1000 and a payment Amount of -1000,
            // assuming GetMiddlewareAmount keeps the value's scale.
            if (document.DocumentType.In(DocumentType.Receipt, DocumentType.Invoice, DocumentType.PayIn, DocumentType.PayOut, DocumentType.OpeningBalance) && document.CancellationDocument)
            {
                // Only cancellations that contain item positions are turned into a Void
                // referencing the original document number and its book date, in yyyy.MM.dd
                // format. A cancellation without items keeps the receipt type and reason set
                // earlier but is still negated below.
                if (document.GetItemPositions().Count > 0) //missing refund token handled separately.
                {
                    // The null arm throws, so a cancellation with items needs
                    // DocumentReference.ReturnReasonType. Validation reports this only when
                    // DocumentReference is set. If DocumentReference itself is null, this switch
                    // throws a NullReferenceException before the null arm is reached.
                    hunDocument.Reason = document.DocumentReference.ReturnReasonType switch
                    {
                        ReturnReasonType.ItemReceivedDamaged => "S1",
                        ReturnReasonType.ItemReceivedFaulty => "S1",
                        ReturnReasonType.ItemRejected => "S7",
                        ReturnReasonType.ItemWithParameterSetNotAvailable => "S2",
                        ReturnReasonType.ItemIncompatible => "S4",
                        ReturnReasonType.ItemDamagedWhilstTransfer => "S3",
                        ReturnReasonType.ItemIsWrong => "S5",
                        ReturnReasonType.PriceDispute => "S8",
                        null => throw new InvalidOperationException("Return reason type must be set when cancelling a previous document."),
                        _ => throw new NotImplementedException("Return reason type not implemented."),
                    };
                    hunDocument.ReceiptType = documentType.Void;
                    hunDocument.OriginalDocument = document.DocumentReference?.DocumentNumber;
                    hunDocument.IssueDate = document.DocumentReference?.DocumentBookDate.ToString("yyyy.MM.dd");
                }

                voidMultiplier = -1;
            }

            // PayIn and PayOut totals and payment amounts are requested as absolute values, so
            // their sign is set only by voidMultiplier and not by the sign the point of sale used.
            var useAbsValue = document.DocumentType.In(DocumentType.PayIn, DocumentType.PayOut);
            hunDocument.Amount = document.GetTotalGrossAmount().GetMiddlewareAmount(useAbsValue) * voidMultiplier;

            //Add items only if it is a receipt type and not a the missing token
            if (document.DocumentType.In(DocumentType.Receipt, DocumentType.Invoice, DocumentType.Training) && !_isMissingTokenTransaction())
            {
                var items = new List<Item>();
                var itemCount = 0;
                // itemCount counts item and booking positions in document order, so a text
                // position is anchored to the number of sales lines emitted before it. For
                // example, texts after two items get ItemIndex 2. Booking positions other than
                // Deposit and SinglePurposeVoucher add no Item but still advance the count.
                foreach (var position in document.Positions)
                {
                    if (position is DocumentPositionItem itemPosition)
                    {
                        items.Add(new Item
                        {
                            ItemType = itemTypes.Item,
                            ArticleNumber = itemPosition.ItemId,
                            ItemCode = itemPosition.GTIN,
                            Name = itemPosition.ItemCaption,
                            Price = (_getGrossValue(itemPosition) / itemPosition.Quantity).GetMiddlewareAmount(false),
                            Quantity = itemPosition.Quantity.GetMiddlewareAmount(false) * voidMultiplier,
                            Value = _getGrossValue(itemPosition).GetMiddlewareAmount(false) * voidMultiplier,
                            QuantityUnit = itemPosition.QuantityUnit.Id,
                            VatRate = _vatRateDictionary[itemPosition.VatPercent],
                            MainCategory = itemPosition.ItemGroupId
                        });

                        // When a line has discounts, the line Value carries the undiscounted
                        // BaseGrossValue from _getGrossValue. Each discount then follows as its
                        // own line: a negative DiscountValue becomes a Surcharge and a non-negative
                        // one a Discount. Discount values are not multiplied by voidMultiplier.
                        if (itemPosition.Discounts?.Count > 0)
                        {
                            items.AddRange(itemPosition.Discounts.Select(d => new Item
                            {
                                ItemType = d.DiscountValue < 0 ? itemTypes.Surcharge : itemTypes.Discount,
                                Value = d.DiscountValue.GetMiddlewareAmount(false),
                                Name = d.Caption,
                                VatRate = _vatRateDictionary[itemPosition.VatPercent]
                            }));
                        }

                        itemCount++;
                    }

                    if(position is DocumentPositionBooking bookingPosition)
                    {
                        if (bookingPosition.BusinessTransactionType == BusinessTransactionType.Deposit)
                        {
                            items.Add(new Item
                            {
                                ItemType = itemTypes.Empties,
                                Name = bookingPosition.Caption,
                                Value = bookingPosition.GrossValue.GetMiddlewareAmount(false) * voidMultiplier,
                                VatRate = _vatRateDictionary[bookingPosition.VatPercent]
                            });
                        }
                        else if (bookingPosition.BusinessTransactionType == BusinessTransactionType.SinglePurposeVoucher)
                        {
                            items.Add(new Item
                            {
                                ItemType = itemTypes.Item,
                                ArticleNumber = bookingPosition.GetVoucherId(),
                                ItemCode = string.Empty,
                                Name = bookingPosition.Caption,
                                Price = bookingPosition.GrossValue.GetMiddlewareAmount(false),
                                Quantity = decimal.One.GetMiddlewareAmount(false) * voidMultiplier,
                                Value = bookingPosition.GrossValue.GetMiddlewareAmount(false) * voidMultiplier,
                                QuantityUnit = "PC",
                                VatRate = _vatRateDictionary[bookingPosition.VatPercent],
                                MainCategory = "Voucher"
                            });
                        }

                        itemCount++;
                    }

                    if (position is DocumentPositionText freeLinePosition)
                    {
                        taxExemptionInformationFreelines.Add(_getFreeLine(freeLinePosition, itemCount));
                    }
                }

                hunDocument.Items = items.ToArray();

                if (taxExemptionInformationFreelines.Count > 0)
                {
                    hunDocument.FreeLines = taxExemptionInformationFreelines.ToArray();
                }

                // Takeaway follows only the first item position. Validation forbids mixing
                // in-house and not-in-house items, and a receipt with no items counts as takeaway.
                hunDocument.Takeaway = document.GetItemPositions().FirstOrDefault()?.InHouse != true;
                hunDocument.TakeawaySpecified = true;
            }
            
            // Pay-ins, pay-outs, opening balances, null receipts and missing-token receipts carry no
            // item lines, so their text and pay-in/pay-out information positions go out as free
            // lines with ItemIndex -1. This assignment replaces any FreeLines set in the item
            // branch above, but the two branches only overlap for a document that is both a
            // Receipt and a missing-token transaction, and that case is excluded from the item
            // branch.
            if (document.DocumentType.In(DocumentType.PayIn, DocumentType.PayOut, DocumentType.OpeningBalance, DocumentType.NullReceipt) || _isMissingTokenTransaction())
            {
                if (document.Positions.Any(a => a.Type == DocumentPositionType.Text || a.Type == DocumentPositionType.PayInPayOutInformationLine))
                {
                    hunDocument.FreeLines = document.Positions.Where(w => w.Type == DocumentPositionType.Text || w.Type == DocumentPositionType.PayInPayOutInformationLine).Select(s => _getFreeLine(s, -1)).ToArray();
                }
            }

            var payments = new List<payment>();
            payments.AddRange(document.Payments.Select(payment => new payment
            {
                PaymentType = HungarianValidationAdditional.PaymentTypeDictionary[payment.PaymentType.Value],
                Amount = payment.Amount.GetMiddlewareAmount(useAbsValue) * voidMultiplier,
                PaymentRate = payment.ForeignAmountExchangeRate.GetMiddlewareAmount(false) * voidMultiplier,
                PaymentName = payment.Caption.SubstringChecked(0, 20),
                ConvertedAmount = payment.ForeignAmount.GetMiddlewareAmount(useAbsValue) * voidMultiplier,
                OtherName = !payment.PaymentType.Value.In(HungarianValidation.PaymentOtherNameDictionary.Keys.ToArray()) ? null : HungarianValidation.PaymentOtherNameDictionary[payment.PaymentType.Value]
            }));
            
            hunDocument.Payments = payments.ToArray();
            hunDocument.DocumentOpen = document.CreateDate.DateTime;
            hunDocument.DocumentCloseSpecified = true;

            return hunDocument;

            // A missing-token transaction is a plain Receipt that holds at least one Voucher
            // booking position and has a positive total gross amount. It is evaluated again at
            // each call, so it always reflects the current document. When it holds, the receipt is
            // sent as a PayIn document with reason "05" and no item lines.
            bool _isMissingTokenTransaction()
            {
                return document.DocumentType == DocumentType.Receipt && document.GetBusinessTransactionTypePositions(BusinessTransactionType.MultiPurposeVoucher).Any() && document.GetTotalGrossAmount() > 0;
            }
        }
        #endregion
    }
}
