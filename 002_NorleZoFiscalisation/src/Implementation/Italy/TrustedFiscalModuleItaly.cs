using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Italy.Printer;
using NorleZo.Fiscalisation.Implementation.Italy.Printer.Epson;
using NorleZo.Fiscalisation.Implementation.Shared.Printer;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Implementation.Italy
{
    /// <summary>
    /// The implementation of the Italian fiscalisation API for a fiscal printer.
    /// </summary>
    /// <seealso cref="NorleZo.Fiscalisation.Implementation.TrustedFiscalModuleImplementationBase&lt;ClientConfigurationItaly, ItalianFiscalisationRequiredAttribute, ItalianFiscalProperties&gt;" />
    public sealed class TrustedFiscalModuleItaly : TrustedFiscalModuleImplementationBase<ClientConfigurationItaly, ItalianFiscalisationRequiredAttribute, ItalianFiscalProperties>
    {
        /// <summary>
        /// Only created for the printer fiscalisation type; stays null otherwise, and OpenDrawer
        /// checks for that before use.
        /// </summary>
        private IFiscalPrinterItaly _printer;

        /// <summary>
        /// Initializes a new instance of the <see cref="TrustedFiscalModuleItaly"/> class.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="storeConfiguration">The store configuration.</param>
        /// <param name="storageProvider">The storage provider.</param>
        /// <param name="cloudService">The cloud service.</param>
        /// <param name="cloudApiKey">The cloud API key.</param>
        /// <param name="cloudApiSecret">The cloud API secret.</param>
        /// <param name="iotService">The IoT service.</param>
        public TrustedFiscalModuleItaly(FiscalClient client, ILogger logger, Action<IFiscalImplementationConfiguration> storeConfiguration, FiscalDataStorageProvider storageProvider, CloudService cloudService = null, string cloudApiKey = "", string cloudApiSecret = "", IotService iotService = null) :
            base(client, logger, "TrustedFiscalModuleItaly", storeConfiguration, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
        {
            // The constructor fails fast for any non-printer type, so an instance always has a
            // printer loaded.
            switch (ClientConfiguration.FiscalisationTypeItaly)
            {
                case FiscalisationTypeItaly.Printer:
                    _printer = _LoadPrinter(ClientConfiguration.PrinterConfiguration.PrinterModel);
                    break;
                default:
                    throw new NotImplementedException("Other fiscalisation type then printer not supported.");
            }
        }

        /// <summary>
        /// Gets the fiscal client status. This is the received info from the backend fiscal system / printer.
        /// </summary>
        /// <value>
        /// The fiscal client status.
        /// </value>
        public override FiscalClientStatus FiscalClientStatus
        {
            get
            {
                // Italy adds nothing country specific to the status; the printer state is not
                // queried here.
                FiscalClientStatus result = GetCountryUnspecificFiscalClientStatus();

                return result;
            }
        }

        /// <summary>
        /// Initializes the fiscal client.
        /// </summary>
        /// <returns></returns>
        public override FiscalResponse InitializeClient(Document startDocument)
        {
            switch (ClientConfiguration.FiscalisationTypeItaly)
            {
                case FiscalisationTypeItaly.Printer:
                    {
                        // The printer needs no initialisation step, so only an empty response
                        // carrying the cash register id is returned.
                        return GetEmptyFiscalResponse();
                    }
                default:
                    throw new NotImplementedException("Other fiscalisation type then printer not supported.");
            }
        }

        /// <summary>
        /// Migrates the client to another implementation or version.
        /// </summary>
        /// <param name="serviceUrl"></param>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        /// <param name="param3"></param>
        /// <param name="param4"></param>
        /// <param name="param5"></param>
        /// <returns></returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public override void MigrateClient(string serviceUrl, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Migrates the client data file.
        /// </summary>
        /// <param name="importFile"></param>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        /// <param name="param3"></param>
        /// <param name="param4"></param>
        /// <param name="param5"></param>
        /// <returns></returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public override void MigrateClientFile(string importFile, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Decommissions the client.
        /// </summary>
        /// <param name="endDocument">When the decommissioning was not done by the local TFM it is required to transport in/out information.</param>
        /// <returns></returns>
        public override FiscalResponse DecommissionClient(Document endDocument)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates a document. Only data collection. No immediate signing. Use StoreDocument to sign the document/receipt.
        /// </summary>
        /// <returns></returns>
        public override FiscalResponse CreateDocument(DocumentType documentType)
        {
            return GetEmptyFiscalResponse();
        }

        /// <summary>
        /// Stores the document.
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public override FiscalResponse StoreDocument(Document document)
        {
            // Reverse order creation.
            if (document.DocumentType == DocumentType.ReverseOrderCreation)
            {
                return GetEmptyFiscalResponse();
            }

            // Reverse order creation is checked before the type switch, so it returns empty even
            // though it is never sent to the printer.
            switch (ClientConfiguration.FiscalisationTypeItaly)
            {
                case FiscalisationTypeItaly.Printer:
                    {
                        PrinterResponse printerResponse = null;

                        // Document types without a case leave printerResponse null and fall
                        // through to an empty response.
                        switch (document.DocumentType)
                        {
                            case DocumentType.Receipt:
                                // Training receipts are rejected because every receipt booked here
                                // is fiscal on the printer.
                                if (document.IsTraining)
                                    throw new InvalidOperationException("Training not allowed at this moment");

                                printerResponse = _printer.BookSalesReceipt(document);
                                break;
                            case DocumentType.EndOfDay:
                                printerResponse = _printer.BookEndOfDay(document);
                                break;
                            case DocumentType.Open:
                                printerResponse = _printer.BookCashCheck(document);
                                break;
                            case DocumentType.PayIn:
                            case DocumentType.PayOut:
                            case DocumentType.RemovalToSafe:
                                printerResponse = _printer.BookCashTransfer(document);
                                break;
                            case DocumentType.NonFiscal:
                                // Non-fiscal prints return without tax positions or a receipt
                                // timestamp, because nothing fiscal was booked.
                                printerResponse = _printer.PrintNonFiscal(document);
                                return _getFiscalResponse(printerResponse);
                        }

                        if (printerResponse != null)
                        {
                            // Tax positions are passed on but are only used when the printer
                            // reports success.
                            return _getFiscalResponse(printerResponse, document.TaxPositions);
                        }

                        return GetEmptyFiscalResponse();
                    }
                default:
                    throw new NotImplementedException("Other fiscalisation type then printer not supported.");
            }
        }



        /// <summary>
        /// Cancels the document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns></returns>
        /// <exception cref="System.Exception">Document already stored. Cancel not possible. Please do cancellation manually on document and call StoreDocument again!</exception>
        public override FiscalResponse CancelDocument(Document document)
        {
            // A document not yet in storage has nothing on the printer to undo, so cancelling it
            // is a no-op.
            Document storedDocument = TrustedFiscalModule.FiscalStorageProvider.DocumentStorageProvider.GetDocument(document.DocumentGuid);
            if (storedDocument == null)
            {
                return GetEmptyFiscalResponse();
            }

            // Once stored, the printer has already booked it, so a cancel has to be booked as a
            // new document.
            throw new Exception("Document already stored. Cancel not possible. Please do cancellation manually on document and call StoreDocument again!");
        }

        /// <summary>
        /// Gets the unique cash register identifier built from the store number and the terminal number.
        /// </summary>
        /// <returns></returns>
        public override string GetUniqueCashRegisterId()
        {
            return TrustedFiscalModuleBase.GetUniqueCashRegisterId(Client.StoreNumber, Client.TerminalNumber);
        }

        /// <summary>
        /// Opens the cash drawer.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">Only allowed with fiscal printer.</exception>
        public override void OpenDrawer(User user)
        {
            if (_printer != null)
            {
                _printer.OpenDrawer(user);
                return;
            }

            throw new InvalidOperationException("Only allowed with fiscal printer.");
        }

        /// <summary>
        /// Gets the printer paper state
        /// </summary>
        /// <returns></returns>
        public override PaperState PrinterPaperState()
        {
            throw new NotImplementedException("Printer paper state not implemented at fiscal printer.");
        }

        /// <summary>
        /// Uploads the printer graphics for logos.
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <param name="index"></param>
        public override void UploadPrinterGraphics(string directoryPath, int index)
        {
            // Calls into the printer without a null check; safe only because the constructor
            // always loads one.
            _printer.UploadGraphicsFromDirectory(directoryPath, index);
        }

        /// <summary>
        /// Gets the lottery ststus
        /// </summary>
        /// <param name="isInstantLottery"></param>
        /// <returns></returns>
        public LotteryStatus GetLotteryStatus(bool isInstantLottery)
        {
            return _printer.GetLotteryStatus(isInstantLottery);
        }

        /// <summary>
        /// Displays the pole display text.
        /// </summary>
        /// <param name="line1">The line1.</param>
        /// <param name="line2">The line2.</param>
        /// <param name="user">The user.</param>
        /// <exception cref="System.ArgumentNullException">user</exception>
        public override void DisplayText(string line1, string line2, User user)
        {
            if (user == null)
                throw new ArgumentNullException("user");

            _printer.DisplayText(line1, line2, user);
        }

        /// <summary>
        /// Reprints the document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="reason">The reason.</param>
        /// <param name="reprintType">Type of the reprint.</param>
        /// <returns></returns>
        public override FiscalResponse ReprintDocument(Document document, string reason, ReprintType? reprintType = null)
        {
            // The printer can only reprint its most recent document, so the passed document only
            // supplies the user, and reason and reprintType are ignored.
            _printer.ReprintLastDocument(document.User);
            return GetEmptyFiscalResponse();
        }

        /// <summary>
        /// Validates the document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="reprintDocument">if set to <c>true</c> [reprint document].</param>
        /// <param name="reprintType">Type of the reprint.</param>
        /// <returns></returns>
        protected override List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null)
        {
            // All errors are collected and returned together instead of stopping at the first one.
            List<DocumentValidationError> validationErrors = new List<DocumentValidationError>();

            if (document.User == null)
            {
                validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "User must be set.", ""));
            }
            else
            {
                // check if the user id is 1 to 12.
                bool printUserId = ClientConfiguration.PrinterConfiguration.PrinterParameter.FirstOrDefault(a => a.ParameterName == "printUserId")?.ParameterValue == "1";
                if (!printUserId)
                {
                    int userIdNumeric;
                    // Both a non-numeric id and an out-of-range number are reported, with
                    // different messages.
                    if (int.TryParse(document.User.Id, out userIdNumeric))
                    {
                        if (userIdNumeric < 1 || userIdNumeric > 12)
                        {
                            validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "User id must be an integer from 1 to 12.", ""));
                        }
                    }
                    else
                    {
                        validationErrors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "User id must be an integer value between 1 and 12.", ""));
                    }
                }
            }

            // Validate for Italy.
            validationErrors.AddRange(ItalianValidation.ValidateDocument(document));

            return validationErrors;
        }

        protected override FiscalResponse GetEmptyFiscalResponse()
        {
            // Every field is zero or empty except the cash register id, which is always filled in.
            return FiscalResponseItaly.GetFiscalResponseItaly(0, null, 0, string.Empty, GetUniqueCashRegisterId(), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        }

        private PrinterBase _LoadPrinter(PrinterModel printerModel)
        {
            // All four supported models share one driver. Any other model throws while the module
            // is being constructed.
            switch (printerModel)
            {
                case PrinterModel.Epson_FP81II_FP90III:
                case PrinterModel.Epson_FP81II_FP90III_FP90_10:
                case PrinterModel.Epson_FP90III_Simplified:
                case PrinterModel.Epson_FP90III_Simplified_LotteryCodes:
                    // Printer files go in a "printer" subfolder of the client storage path. Serial
                    // printing is on only when printSerial is exactly "1", and the default is "0".
                    return new EpsonPrinter(_logger, ClientConfiguration.PrinterConfiguration, FiscalStorageProvider.DocumentStorageProvider, System.IO.Path.Combine(GetClientStoragePath(), "printer"), Client.GetParameter("ipaddress"), "1" == Client.GetParameter("printSerial", "0"));
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// This overload drops tax positions and the receipt timestamp. It is used for non-fiscal
        /// prints.
        /// </summary>
        private FiscalResponse _getFiscalResponse(PrinterResponse printerResponse)
        {
            return FiscalResponseItaly.GetFiscalResponseItaly(printerResponse.FiscalReceiptNumber, null,
                0, string.Empty, GetUniqueCashRegisterId(), string.Empty,
                printerResponse.ErrorMessage, string.Empty, printerResponse.PrinterSerialNumber, printerResponse.FiscalZReportNumber);
        }

        private FiscalResponse _getFiscalResponse(PrinterResponse printerResponse, List<DocumentTaxPosition> taxPositions)
        {
            // On failure the receipt number, serial and Z number are still passed on together with
            // the error message.
            if (printerResponse.Success)
            {
                long documentDateTimestamp = 0;
                // DateTime.MinValue means the printer gave no date, so the timestamp stays 0
                // instead of a negative Unix time.
                if (printerResponse.FiscalReceiptDateTime != DateTime.MinValue)
                {
                    // The DateTimeOffset constructor uses the DateTime Kind, so a Local or
                    // Unspecified value is treated as local time before it is converted to Unix
                    // seconds.
                    documentDateTimestamp = new DateTimeOffset(printerResponse.FiscalReceiptDateTime).ToUnixTimeSeconds();
                }

                return FiscalResponseItaly.GetFiscalResponseItaly(printerResponse.FiscalReceiptNumber,
                    taxPositions,
                    documentDateTimestamp, string.Empty, GetUniqueCashRegisterId(), string.Empty,
                    printerResponse.ErrorMessage, string.Empty, printerResponse.PrinterSerialNumber, printerResponse.FiscalZReportNumber);
            }

            return FiscalResponseItaly.GetFiscalResponseItaly(printerResponse.FiscalReceiptNumber, null,
                0, string.Empty, GetUniqueCashRegisterId(), string.Empty,
                printerResponse.ErrorMessage, string.Empty, printerResponse.PrinterSerialNumber, printerResponse.FiscalZReportNumber);
        }

       
    }
}
