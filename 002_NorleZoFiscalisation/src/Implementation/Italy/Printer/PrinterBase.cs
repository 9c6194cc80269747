/*
 * Abstract base for Italian fiscal printer drivers, and the type that TrustedFiscalModuleItaly
 * creates and calls through IFiscalPrinterItaly. The constructor stores a required configuration
 * and logger for subclasses, and every device operation is left abstract for a concrete driver to
 * implement. The module's StoreDocument routes each document type to one of the booking methods
 * and turns the PrinterResponse into a fiscal response. A static catalogue lists the supported
 * printer models, each with the configuration parameters the module later reads by name.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Printer;

namespace NorleZo.Fiscalisation.Implementation.Italy.Printer
{
    public abstract class PrinterBase : IFiscalPrinterItaly
    {
        /// <summary>
        /// Set only in the constructor, where both are checked for null, so subclasses can use them
        /// without null checks.
        /// </summary>
        protected PrinterConfiguration PrinterConfiguration;
        protected ILogger Logger;

        /// <summary>
        /// StoreDocument calls this for Receipt documents, and only when IsTraining is false; Open
        /// goes to BookCashCheck, and PayIn, PayOut and RemovalToSafe share BookCashTransfer.
        /// </summary>
        public abstract PrinterResponse BookSalesReceipt(Document document);

        public abstract PrinterResponse BookEndOfDay(Document document);

        public abstract PrinterResponse BookCashCheck(Document document);

        public abstract PrinterResponse BookCashTransfer(Document document);

        public abstract PrinterResponse PrintNonFiscal(Document document);

        public abstract void OpenDrawer(User user);

        public abstract void DisplayText(string line1, string line2, User user);

        public abstract LotteryStatus GetLotteryStatus(bool isInstantLottery);

        public abstract DateTime GetInstantLotteryActivationDate();

        public abstract DocumentState GetLastDocumentState(User user);

        public abstract string GetFirmwareVersion(User user);

        public abstract bool IsDocumentVoidable(Document document, FiscalResponse response);

        public abstract bool IsDocumentRefundable(Document document, FiscalResponse response);

        public abstract void ReprintLastDocument(User user);

        public abstract void UploadGraphicsFromDirectory(string directoryPath, int index);

        public abstract void ReprintDocument(Document document, string reason);

        public abstract PaperState GetPaperState();

        public PrinterBase(ILogger logger, PrinterConfiguration printerConfiguration)
        {
            // Configuration is checked first, so when both arguments are null the exception names
            // printerConfiguration.
            PrinterConfiguration = printerConfiguration ?? throw new ArgumentNullException(nameof(printerConfiguration));
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Gets the printer drivers info.
        /// </summary>
        /// <returns></returns>
        public static List<PrinterDriverInfo> GetPrinterDriverInfos()
        {
            // One list instance is shared by all four driver infos, so a change made through one
            // entry's Parameters shows in every entry.
            var parameters = new List<ParameterInfo>()
            {
                new ParameterInfo()
                {
                    // Name is the lookup key: _LoadPrinter reads "ipaddress" and treats
                    // "printSerial" as on only when it equals "1" (default "0").
                    // ValidateDocumentImplementation reads "printUserId", and a value of "1" skips
                    // the 1 to 12 user id check. For example, user id "15" fails unless
                    // printUserId is "1".
                    Caption = "IP Address",
                    Description = "The ip address of the printer in the network. You can also use port number with ':'.",
                    Name = "ipaddress",
                    Required = true,
                    // General
                    Encrypted = false,
                    ClientEncrypted = false
                },
                new ParameterInfo()
                {
                    Caption = "Print serial number",
                    Description = "Print serial number on receipt. 1 = print, 0 = do not print (default).",
                    Name = "printSerial",
                    Required = false,
                    // General
                    Encrypted = false,
                    ClientEncrypted = false
                },
                new ParameterInfo()
                {
                    Caption = "Print size Data Matrix-Code",
                    Description = "Print size of the data matrix-code. 3 = 15x15 (default), " +
                        "4 = 20x20, 5 = 22x25, 6 = 30x30, 7 = 35x35, 8 = 40x40, 9=45x45",
                    Name = "printSize",
                    Required = false,
                    // General
                    Encrypted = false,
                    ClientEncrypted = false,
                },
                new ParameterInfo
                {
                    Caption = "Print User Id.",
                    Description = "Print user id instead of operator code. 1 = print user id, 0 = print operator code (default)",
                    Name = "printUserId",
                    Required = false,
                    Encrypted = false,
                    ClientEncrypted = false
                },
            };

            // All four models listed here map to the same EpsonPrinter in _LoadPrinter; a model
            // added here also needs a case there, otherwise loading throws
            // NotImplementedException.
            return new List<PrinterDriverInfo>()
            {
                // FP90 & FP81
                new PrinterDriverInfo()
                {
                    PrinterModel = PrinterModel.Epson_FP81II_FP90III,
                    Parameters = parameters
                },
                // FP90 & FP81
                new PrinterDriverInfo()
                {
                    PrinterModel = PrinterModel.Epson_FP81II_FP90III_FP90_10,
                    Parameters = parameters
                },
                // Semplificato FP90 III
                new PrinterDriverInfo()
                {
                    PrinterModel = PrinterModel.Epson_FP90III_Simplified,
                    Parameters = parameters
                },
                // Semplificato FP90 III
                new PrinterDriverInfo()
                {
                    PrinterModel = PrinterModel.Epson_FP90III_Simplified_LotteryCodes,
                    Parameters = parameters
                },
            };
        }
    }
}
