using Microsoft.Extensions.Logging;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Flink
{
    /// <summary>
    /// Wraps one register connection. Each method builds one command with a single operation letter
    /// and ordered fields. The method either posts it at once or queues it for SendCommands,
    /// depending on SendDocumentAtOnce.
    /// </summary>
    public class HttpFlinkInterface : IFlinkInterface
    {
        private FlinkHttpClient _restServiceClient;
        private readonly FiscalCountry _fiscalCountry;

        public HttpFlinkInterface(ILogger logger, FiscalCountry fiscalCountry, string clientStoragebasePath, bool sendDocumentAtOnce, 
            string baseUrl = "http://localhost:5530", int? encoding = null)
        {
            // An empty or null base URL falls back to the same local default as the optional
            // parameter, so callers can pass configuration values straight through.
            if (string.IsNullOrEmpty(baseUrl))
                 baseUrl = "http://localhost:5530";
            // PrintBarCode branches on these three countries only, so any other country is
            // rejected here, before the constructor creates a directory or a client.
            if (!fiscalCountry.In(FiscalCountry.Romania, FiscalCountry.Bulgaria, FiscalCountry.Poland))
                throw new ArgumentOutOfRangeException(nameof(fiscalCountry), "Only Romania, Bulgaria and Poland are allowed as fiscal country.");

            this.SendDocumentAtOnce = sendDocumentAtOnce;
            _fiscalCountry = fiscalCountry;
            // Client data lives in a "flink" subfolder of the storage path. CreateDirectory does
            // nothing if the folder already exists, so building a second instance over the same
            // path is harmless.
            string flinkDataPath = Path.Combine(clientStoragebasePath, "flink");
            Directory.CreateDirectory(flinkDataPath);
            _restServiceClient = new FlinkHttpClient(baseUrl, flinkDataPath, logger);
            _encoding = encoding;
        }

        /// <summary>
        /// True means document commands are queued rather than posted, and their methods return an
        /// empty string. Display, drawer, report and KLEN commands post immediately regardless.
        /// </summary>
        public bool SendDocumentAtOnce { get; private set; }



        // send document commands
        private List<HttpFlinkCommand> _commandList = new List<HttpFlinkCommand>();
        private int? _encoding = null;

        /// <summary>
        /// Cancels a receipt.
        /// </summary>
        /// <returns>Returns reciept report as string. Blank if SendDocumentAtOnce is true.</returns>
        public string CancelReceipt()
        {
            return _SendOrStoreCommand(new HttpFlinkCommand('N'));
        }

        /// <summary>
        /// Disscount by total or item.
        /// </summary>
        /// <param name="discountType">Type of the discount.</param>
        /// <param name="percent">Disscount percent.</param>
        /// <returns>Returns disscount report as string. Blank if SendDocumentAtOnce is true.</returns>
        public string Discount(FlinkDiscountType discountType, decimal percent)
        {
            // The accepted range is inclusive at both ends, so 0 and 99.99 pass but 100 throws.
            if (percent < 0 || percent > 99.99m)
                throw new ArgumentOutOfRangeException(nameof(percent), "Percentage must be between 0 an 99.99 percent.");
            HttpFlinkCommand command = new HttpFlinkCommand('C');
            // Field order is the wire order: discount type first, then the percent.
            command.AddField((int)discountType);
            command.AddField(percent);


            return _SendOrStoreCommand(command);
        }

        /// <summary>
        /// Makes if possible a subtotal or a total of documens and continues the current receipt with payment calculation and close of the receipt.
        /// </summary>
        /// <param name="code">Type of the code in NKPT.</param>
        /// <param name="sum">Subtotal or total of documents.</param>
        /// <returns>Returns returns total report as string. Blank if SendDocumentAtOnce is true.</returns>
        public string TotalOrPayment(int code, decimal sum)
        {
            HttpFlinkCommand command = new HttpFlinkCommand('T');
            command.AddField(code);
            command.AddField(sum);


            return _SendOrStoreCommand(command);
        }

        /// <summary>
        /// Delete the last sold position on the receipt. It is permitted only in cancel receipt operation.
        /// </summary>
        /// <param name="code">EAN code of the position that has to be canceled.</param>
        /// <returns>Returns delete item report as string. Blank if SendDocumentAtOnce is true.</returns>
        public string ItemDelete(string code)
        {
            HttpFlinkCommand command = new HttpFlinkCommand('O'); 
            command.AddField(code);

            return _SendOrStoreCommand(command);
        }

        /// <summary>
        /// Show Text In Display (Two Lines)
        /// </summary>
        /// <param name="line1">Show Text at line one up to 22 char long.</param>
        /// <param name="line2">Show Text at line two up to 22 char long.</param>
        /// <returns>Returns item sale report as string. Blank if SendDocumentAtOnce is true.</returns>
        public string DisplayText(string line1, string line2)
        {
            HttpFlinkCommand command = new HttpFlinkCommand('E');
            command.AddField(line1);
            command.AddField(line2);


            // This always posts immediately, even when batching, so the customer display updates
            // without waiting for SendCommands.
            return _restServiceClient.Post(command, _encoding, false); // this command should be sent only immediately
        }

        /// <summary>
        /// Print barcode custom string with specified barcode type
        /// </summary>
        /// <param name="type">EAN code type Code128, EAN128, EAN8 or EAN13.</param>
        /// <param name="barcode">Barcode text up to 255 char.</param>
        /// <returns>Returns item sale report as string. Blank if SendDocumentAtOnce is true.</returns>
        public string PrintBarCode(BarcodeType type, string barcode)
        {
            HttpFlinkCommand command = new HttpFlinkCommand('V');
            // Since Operation 'V' is being used in Custom Format and for PrintBarcode we should adjust Operation command so card printer can print barcode properly.
            switch (_fiscalCountry) {
                case FiscalCountry.Romania:
                    command.AddField($"[54]{(int)type}[09]{barcode}[09]");
                    break;
                case FiscalCountry.Bulgaria:
                case FiscalCountry.Poland:
                    command.AddField($"[54]{(int)type}");
                    command.AddField(barcode);
                    break;
                default:
                    throw new NotSupportedException("Fiscal country not supported.");
            }
            
            return _SendOrStoreCommand(command);
        }

        /// <summary>
        /// Do item sale (POS).
        /// </summary>
        /// <param name="code">EAN code of the position up to 20 char long.</param>
        /// <param name="name">Name of the position up to 20 char long.</param>
        /// <param name="price">Price of one item up to 0,01-99 999 999,99.</param>
        /// <param name="quantity">Sold quantity up to 0,000-999 999,999.</param>
        /// <param name="stand">Stand up to 1-9. This parameter is optional.</param>
        /// <param name="articleGroup">Article group number 1-10. This parameter is optional.</param>
        /// <param name="taxGroup">Number of the tax group (0..4). This parameter is optional.</param>
        /// <param name="barcode">>Barcode number.</param>
        /// <param name="discountPercent">>Discount in percent.</param>
        /// <param name="discountAmount">>Discount amount.</param>
        /// <param name="quantityUnitId">>Quantity unit.</param>
        /// <returns>Returns item sale report as string. Blank if SendDocumentAtOnce is true.</returns>
        public string ItemSale(string code, string name, decimal price, decimal quantity, int? stand = null, int? articleGroup = null, int? taxGroup = null, 
            string barcode = null, int? discountPercent = null, decimal? discountAmount = null, string quantityUnitId = null)
        {
            // Only stand is range-checked here. Article group and tax group are passed through
            // unchecked.
            if (stand.HasValue && (stand.Value < 1 || stand.Value > 9))
                throw new ArgumentOutOfRangeException(nameof(stand), "Parameter stand value must be from 1 to 9.");
            HttpFlinkCommand command = new HttpFlinkCommand('S');
            // The name is passed with a limit of 22, while the XML doc says 20.
            command.AddField(name, 22);
            command.AddField(price);
            command.AddField(quantity);
            // Null optional values are still added, so every field keeps its fixed position in the
            // command.
            command.AddField(stand);
            command.AddField(articleGroup);
            command.AddField(taxGroup);
            command.AddField(barcode);
            command.AddField(code);
            command.AddField(discountPercent);
            command.AddField(discountAmount);
            command.AddField(quantityUnitId);

            return _SendOrStoreCommand(command);
        }

        /// <summary>
        /// Do offical cash in (ex 'A1') or cash out (ex 'A2') with text comment.
        /// </summary>
        /// <param name="value">Value to be movePAID. For cash out use negative number.</param>
        /// <param name="remark">Comment 25 chars long.</param>
        /// <returns>Returns cmd report as string. Blank if SendDocumentAtOnce is true.</returns>
        public string OfficalCashInCashOut(decimal value, string remark)
        {
            HttpFlinkCommand command = new HttpFlinkCommand('I');
            // The sign goes into a separate flag field (1 for cash out, 0 for cash in) and the
            // amount is sent as a magnitude. For example, -50.00 becomes fields 1 and 50.00.
            command.AddField((value < 0.0m) ? 1 : 0);
            command.AddField(Math.Abs(value));
            command.AddField(remark);

            return _SendOrStoreCommand(command);
        }


        /// <summary>
        /// Opens official receipt.
        /// </summary>
        /// <param name="line1">Show Text at line one up to 48 char long.</param>
        /// <param name="line2">Show Text at line two up to 48 char long.</param>
        /// <param name="line3">Show Text at line three up to 48 char long.</param>
        /// <param name="line4">Show Text at line four up to 48 char long.</param>
        /// <param name="line5">Show Text at line five up to 48 char long.</param>
        /// <returns></returns>
        public string OpenOfficialReceipt(string line1="", string line2="", string line3="", string line4="", string line5="")
        {
            HttpFlinkCommand command = new HttpFlinkCommand('Y');
            command.AddField(line1);
            command.AddField(line2);
            command.AddField(line3);
            command.AddField(line4);
            command.AddField(line5);

            return _SendOrStoreCommand(command);
        }

        /// <summary>
        /// Opens return cash receipt. (Operation 'K') 
        /// </summary>
        /// <returns>Returns return cash receipt report as string. Blank if SendDocumentAtOnce is true.</returns>
        public string OpenReturnReceipt(int? refNumber = null)
        {
            HttpFlinkCommand command = new HttpFlinkCommand('K');

            // Without a reference number the command is sent with no fields at all, not with an
            // empty field.
            if (refNumber != null) // only Flink return comes with ref. number
                command.AddField(refNumber);

            return _SendOrStoreCommand(command);
        }

        /// <summary>
        /// Return receipt details before ('K') or after closing receipt ('M')
        /// </summary>
        /// <param name="refBookDate">FM Receipt date</param>
        /// <param name="refFiscalDocumentNumber">Fiscal total count of receipt</param>
        /// <param name="refDocumentNumber">FM Receipt daily number</param>
        /// <param name="refDocumentNumberSeries">FM Receipt serial number.Only if FM is taken with leaflets</param>
        /// <param name="reason">Reason for return taken from GetReturnReasons (Only used for Flink returns)</param>
        /// <param name="reasonText">Other Reason for return</param>
        /// <returns>Returns return receipt details report as string. Blank if SendDocumentAtOnce is true.</returns>
        public string ReturnReceiptDetails(DateTime refBookDate, int refFiscalDocumentNumber, string refDocumentNumber, string refDocumentNumberSeries, int reason, string reasonText)
        {
            HttpFlinkCommand command = new HttpFlinkCommand('M');
            // Dates use the invariant culture so that the separators do not depend on the machine
            // locale. For example, 5 March 2024 14:07 gives "05.03.2024" and "14:07".
            command.AddField("original_trans_date=" + refBookDate.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture));
            command.AddField("original_trans_time=" + refBookDate.ToString("HH:mm", CultureInfo.InvariantCulture));
            command.AddField("original_trans_num="+refFiscalDocumentNumber.ToString()); // original_trans_num
            command.AddField("original_unp=" + refDocumentNumber); // original_unp
            command.AddField("reason="+reason); // reason
            command.AddField("reason_text="+reasonText); // reason_text

            // The series field is appended last and only when it has a value. Other fields are
            // always sent, even if empty.
            if (!String.IsNullOrEmpty(refDocumentNumberSeries))
                command.AddField("original_fmnumber="+refDocumentNumberSeries); // original_fmnumber

            return _SendOrStoreCommand(command);
        }

        /// <summary>
        /// Print (non fiscal) text (Printed on Customer and Store Receipt)
        /// </summary>
        /// <param name="line1">Print Text up to 48 char long.</param>
        /// <param name="line2">Print Text up to 48 char long.</param>
        /// <param name="line3">Print Text up to 48 char long.</param>
        /// <param name="line4">Print Text up to 48 char long.</param>
        /// <param name="line5">Print Text up to 48 char long.</param>
        /// <returns>Returns print text report as string. Blank if SendDocumentAtOnce is true.</returns>
        public string PrintText(string line1, string line2 = null, string line3 = null, string line4 = null, string line5 = null)
        {
            HttpFlinkCommand command = new HttpFlinkCommand('P');
            command.AddField(line1);
            command.AddField(line2);
            command.AddField(line3);
            command.AddField(line4);
            command.AddField(line5);

            return _SendOrStoreCommand(command);
        }

        /// <summary>
        /// Generates a closing (Z) report (Operation 'Z').
        /// </summary>
        /// <returns>Returns Z report as string.</returns>
        public string GenerateClosingOrCancelReceipt()
        {
            return _SendOrStoreCommand(new HttpFlinkCommand('Z'));
        }

        /// <summary>
        /// Synchronizes ECR and TSD with NRA servers and ECR clock with TSD.
        /// </summary>
        public string SynchronizeTime()
        {
            HttpFlinkCommand command = new HttpFlinkCommand('L');
            command.AddField("SynchronizeTime");

            return _SendOrStoreCommand(command);
        }

        /// <summary>
        /// Performs all collected commands.
        /// </summary>
        /// <param name="documentGuid">Document id.</param>
        /// <returns>Returns collected reports <see cref="FlinkCloudFiscalReport.ToJSON"/></returns>
        public string SendCommands(Guid? documentGuid = null)
        {
            // A null document id is sent as Guid.Empty. The queue is cleared only after
            // PostCommandList returns, so if it throws, the commands stay queued for a retry or
            // for ClearCommands.
            var reports = _restServiceClient.PostCommandList(_commandList, documentGuid ?? Guid.Empty, _encoding);
            _commandList.Clear();
            return reports;
        }

        /// <summary>
        /// Clears commands array.
        /// </summary>
        public void ClearCommands() => _commandList.Clear();

        /// <summary>
        /// Opens a drawer.
        /// </summary>
        public void OpenDrawer()
        {
            HttpFlinkCommand command = new HttpFlinkCommand('L');
            command.AddField("OPENDRAWER");
            // This posts immediately and ignores the response, so the drawer opens even while a
            // batched document is still being collected.
            _restServiceClient.Post(command, _encoding, false);
        }

        /// <summary>
        /// Gets and prints Z report by date.
        /// </summary>
        /// <param name="detailed">If true, a detailed Z report will be returned, If false, a short Z report will be returned.</param>
        /// <param name="fromDate">Date from report will be generated.</param>
        /// <param name="tillDate">Date till report will be generated.</param>
        /// <returns>Returns Z report as string or string.Empty if it fails to get a report.</returns>
        public string ExportZReportByDate(bool detailed, DateTime fromDate, DateTime tillDate)
        {
            // Equal dates are allowed, which gives a report for a single day.
            if (tillDate < fromDate)
                throw new ArgumentOutOfRangeException(nameof(tillDate), "tillDate must be greater or equal than fromDate.");
            HttpFlinkCommand command = new HttpFlinkCommand('R');
            // Code "6" asks for the detailed report and "5" for the short one. Both dates follow
            // as ddMMyy; for example, 1 Feb 2024 gives "010224".
            if (detailed)
                command.AddField("6"); // detailed report
            else
                command.AddField("5"); // short report
            command.AddField(fromDate.ToString("ddMMyy", CultureInfo.InvariantCulture));
            command.AddField(tillDate.ToString("ddMMyy", CultureInfo.InvariantCulture));
            return _restServiceClient.Post(command, _encoding, false); // this command should be sent only immediately
        }

        /// <summary>
        /// Gets and prints Z report by number.
        /// </summary>
        /// <param name="fromBlock">Number of Z report from which coomand must return reult.</param>
        /// <param name="toBlock">Number of Z report till which coomand must return reult.</param>
        /// <returns>Returns Z report as string or string.Empty if it fails to get a report.</returns>
        public string ExportZReportByBlock(uint fromBlock, uint toBlock)
        {
            // Equal block numbers are allowed, which gives a single Z report.
            if (toBlock < fromBlock)
                throw new ArgumentOutOfRangeException(nameof(toBlock), "toBlock must be greater or equal than fromBlock.");
            HttpFlinkCommand command = new HttpFlinkCommand('R');
            command.AddField("7");
            command.AddField(fromBlock);
            command.AddField(toBlock);
            return _restServiceClient.Post(command, _encoding, false); // this command should be sent only immediately
        }

      

        /// <summary>
        /// Exports KLEN report to printer on Customer Receipt. Flink Only.
        /// </summary>
        public string ExportKlen(uint zReportNumberFrom, uint zReportNumberTo)
        {
            if (zReportNumberTo < zReportNumberFrom)
                throw new ArgumentOutOfRangeException(nameof(zReportNumberTo), "zReportNumberTo must be greater or equal than zReportNumberFrom.");

            StringBuilder klenResult = new StringBuilder();
            HttpFlinkCommand command = new HttpFlinkCommand('V');           
            command.AddField($"[77]R,{zReportNumberFrom},{zReportNumberTo}"); 
            // KLEN export is paged. The first request names the Z-report range, then each
            // following "[77]N" request fetches the next page. The last argument is true for every
            // call in this loop, unlike the other posts.
            var res = _restServiceClient.Post(command, _encoding, true); // this command should be sent only immediately

            // Klen Flow
            while (!string.IsNullOrEmpty(res) && !res.Contains("W,1,______,_,__;F"))
            {
                // When the "*" continuation marker is present, only the text after it is kept
                // before the payload is cut out.
                if (res.Contains("W,1,______,_,__;*,"))
                    res = res.RightUntil("W,1,______,_,__;*,");

                // Only the text to the right of "P," is appended for each page.
                klenResult.Append(res.RightUntil("P,"));
                command = new HttpFlinkCommand('V');
                command.AddField($"[77]N");
                res = _restServiceClient.Post(command, _encoding, true); // this command should be sent only immediately
            }
            return klenResult.ToString(); 
        }

        /// <summary>
        /// Stores or sends command and returnes an according response.
        /// </summary>
        /// <param name="command">Command to process.</param>
        /// <returns>Command execution result.</returns>
        private string _SendOrStoreCommand(HttpFlinkCommand command)
        {
            // In batch mode the command is queued and an empty string is returned. Its real report
            // only arrives from SendCommands.
            if (SendDocumentAtOnce)
            {
                _commandList.Add(command);
                return string.Empty;
            }
            else
                return _restServiceClient.Post(command, _encoding, false);
        }
    }
}
