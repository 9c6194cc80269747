/*
 * Builds single-letter Flink device commands for receipt, payment, display and report operations
 * and sends them through FlinkHttpClient. Receipt-building calls go through _SendOrStoreCommand:
 * when SendDocumentAtOnce is true they are only queued in _commandList and return an empty string,
 * and SendCommands later posts the whole queue; otherwise each one is posted immediately and the
 * device reply is returned. DisplayText, DuplicateDocument, OpenDrawer, GetMemoryStatus, the
 * export methods and IsPaperOut always post directly and bypass the queue. Most free-text fields
 * pass through the ReplacementChars map, and the optional encoding is handed to every post.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System.Text.RegularExpressions;
using System.Globalization;
using Microsoft.Extensions.Logging;
using NorleZo.Cloud.Shared.DebugInfoWriter;

namespace NorleZo.Fiscalisation.Implementation.Shared.Flink
{
    public class HttpFlinkInterface : IFlinkInterface
    {
        private FlinkHttpClient _restServiceClient;
        /// <summary>
        /// Queue of commands waiting for SendCommands; it is filled only when SendDocumentAtOnce is
        /// true and is emptied by SendCommands and ClearCommands.
        /// </summary>
        private List<HttpFlinkCommand> _commandList;
        /// <summary>
        /// Optional encoding handed unchanged to every post made by this class.
        /// </summary>
        private int? _encoding;
        /// <summary>
        /// Selects the country-specific format in PrintBarCode and GetMemoryStatus;
        /// DuplicateDocument reads the country from the document instead.
        /// </summary>
        private readonly FiscalCountry _fiscalCountry;

        public HttpFlinkInterface(ILogger logger, FiscalCountry fiscalCountry, bool sendDocumentAtOnce, IDebugInfoWriter debugInfoWriter,
            string baseUrl = "http://localhost:5530", int? encoding = null)
        {
            // The default parameter value only applies when the argument is omitted; this check
            // also covers an explicit null or empty URL, e.g. a missing FlinkHttpInterfaceUrl in
            // the client configuration.
            if (string.IsNullOrEmpty(baseUrl))
                baseUrl = "http://localhost:5530";

            SendDocumentAtOnce = sendDocumentAtOnce;
            _fiscalCountry = fiscalCountry;
            _commandList = new List<HttpFlinkCommand>();
            _restServiceClient = new FlinkHttpClient(baseUrl, logger, debugInfoWriter);
            _encoding = encoding;
        }

        /// <summary>
        /// Fixed at construction: true queues receipt commands for SendCommands, and false posts
        /// each command at once.
        /// </summary>
        public bool SendDocumentAtOnce { get; private set; }

        /// <summary>
        /// Maps each character to its substitute and is applied by _ReplaceCharacters; null or
        /// empty disables substitution.
        /// </summary>
        public Dictionary<char, char> ReplacementChars { get; set; }

        public string CancelReceipt()
        {
            return this._SendOrStoreCommand(new HttpFlinkCommand('N'));
        }

        public string Discount(FlinkDiscountType discountType, decimal percent)
        {
            // Accepts 0 to 99.99 inclusive; e.g. 100 or -1 throw before any command is built or
            // queued.
            if (percent < 0 || percent > 99.99m)
                throw new ArgumentOutOfRangeException("percent", "Percentage must be between 0 an 99.99 percent.");

            var command = new HttpFlinkCommand('C');
            command.AddField((int)discountType);
            command.AddField(percent, false);

            return _SendOrStoreCommand(command);
        }

        public string TotalOrPayment(int code, decimal sum)
        {
            var command = new HttpFlinkCommand('T');
            command.AddField(code);
            command.AddField(sum, false);

            return _SendOrStoreCommand(command);
        }

        public string ItemDelete(string code)
        {
            var command = new HttpFlinkCommand('O');
            command.AddField(code);

            return _SendOrStoreCommand(command);
        }

        public string DisplayText(string line1, string line2)
        {
            var command = new HttpFlinkCommand('E');
            command.AddField(this._ReplaceCharacters(line1));
            command.AddField(this._ReplaceCharacters(line2));

            // Display text is posted immediately even while commands are being queued, so it does
            // not wait for SendCommands.
            return this._restServiceClient.Post(command, this._encoding);
        }

        public string PrintBarCode(BarcodeType type, string barcode)
        {
            var command = new HttpFlinkCommand('V');
            switch (_fiscalCountry)
            {
                case FiscalCountry.Bulgaria:
                case FiscalCountry.Poland:
                case FiscalCountry.Latvia:
                case FiscalCountry.Lithuania:
                    // Bulgaria, Poland, Latvia and Lithuania take type and barcode as two fields; Romania and Kazakhstan take
                    // one field with the barcode between [09] markers, e.g. type 2 and "123" give
                    // "[54]2[09]123[09]".
                    command.AddField($"[54]{(int)type}");
                    command.AddField(barcode);
                    break;
                case FiscalCountry.Romania:
                case FiscalCountry.Kazakhstan:
                    command.AddField($"[54]{(int)type}[09]{barcode}[09]");
                    break;
                default:
                    // Other countries fail here, before anything is queued or sent.
                    throw new NotSupportedException("Fiscal country not supported.");
            }

            return _SendOrStoreCommand(command);
        }

        public string ItemSale(string code, string name, decimal price, decimal quantity, int? stand = null, int? articleGroup = null, int? taxGroup = null, string barcode = null, int? discountPercent = null, decimal? discountAmount = null, string quantityUnitId = null)
        {
            // stand is optional, but when it is given it must lie between 1 and 9.
            if (stand.HasValue)
            {
                if (stand.Value < 1 || stand.Value > 9)
                    throw new ArgumentOutOfRangeException("stand", "Parameter stand value must be from 1 to 9.");
            }

            var command = new HttpFlinkCommand('S');
            // Only the name goes through character replacement; code and barcode are sent as
            // given.
            command.AddField(this._ReplaceCharacters(name), 22);
            command.AddField(price, false);
            command.AddField(quantity, true);
            // Every optional argument is passed to AddField even when null, and the calls keep
            // this fixed field order.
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

        public string OfficalCashInCashOut(decimal value, string remark)
        {
            var command = new HttpFlinkCommand('I');
            // The sign goes into a separate flag and the amount is sent unsigned: -25.50 gives
            // fields 1 and 25.50, and 25.50 gives 0 and 25.50; zero takes flag 0.
            command.AddField(value < 0 ? 1 : 0);
            command.AddField(Math.Abs(value), false);
            command.AddField(this._ReplaceCharacters(remark));

            return _SendOrStoreCommand(command);
        }

        public string OpenOfficialReceipt(string line1 = "", string line2 = "", string line3 = "", string line4 = "", string line5 = "")
        {
            var command = new HttpFlinkCommand('Y');
            command.AddField(this._ReplaceCharacters(line1));
            command.AddField(this._ReplaceCharacters(line2));
            command.AddField(this._ReplaceCharacters(line3));
            command.AddField(this._ReplaceCharacters(line4));
            command.AddField(this._ReplaceCharacters(line5));

            return this._SendOrStoreCommand(command);
        }

        public string OpenReturnReceipt(int? refNumber = null)
        {
            var command = new HttpFlinkCommand('K');
            // The reference number field is added only when one is given, so without it the
            // command carries no fields.
            if (refNumber != null)
                command.AddField(refNumber);

            return this._SendOrStoreCommand(command);
        }

        public string ReturnReceiptDetails(DateTime refBookDate, int refFiscalDocumentNumber, string refDocumentNumber, string refDocumentNumberSeries, int reason, string reasonText)
        {
            var command = new HttpFlinkCommand('M');
            // Date and time come from the same DateTime and are formatted with the invariant
            // culture, so the separators do not depend on the machine's locale.
            command.AddField("original_trans_date=" + refBookDate.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture));
            command.AddField("original_trans_time=" + refBookDate.ToString("HH:mm", CultureInfo.InvariantCulture));
            command.AddField($"original_trans_num={refFiscalDocumentNumber}");
            command.AddField("original_unp=" + refDocumentNumber);
            command.AddField($"reason={reason}");
            command.AddField("reason_text=" + this._ReplaceCharacters(reasonText));

            // The series field is optional and, when present, comes last, after the reason text.
            if (!string.IsNullOrEmpty(refDocumentNumberSeries))
                command.AddField("original_fmnumber=" + refDocumentNumberSeries);

            return this._SendOrStoreCommand(command);
        }

        public string PrintFiscalCode(string vatNumber)
        {
            var command = new HttpFlinkCommand('V');
            // The VAT number is placed between the fixed prefix and suffix without character
            // replacement or any check.
            command.AddField("1$N" + vatNumber + "[13]");

            return this._SendOrStoreCommand(command);
        }

        public string PrintText(string line1, string line2 = null, string line3 = null, string line4 = null, string line5 = null)
        {
            var command = new HttpFlinkCommand('P');
            command.AddField(this._ReplaceCharacters(line1));
            command.AddField(this._ReplaceCharacters(line2));
            command.AddField(this._ReplaceCharacters(line3));
            command.AddField(this._ReplaceCharacters(line4));
            command.AddField(this._ReplaceCharacters(line5));

            return this._SendOrStoreCommand(command);
        }

        public string GenerateClosingOrCancelReceipt()
        {
            var command = new HttpFlinkCommand('Z');
            return this._SendOrStoreCommand(command);
        }

        public string SynchronizeTime()
        {
            var command = new HttpFlinkCommand('L');
            command.AddField("SynchronizeTime");
            return this._SendOrStoreCommand(command);
        }

        public string DuplicateDocument(Document document)
        {
            var command = new HttpFlinkCommand('G');
            command.AddField("LastReceiptNumber");

            // Asks the device for its last receipt number; this is posted directly even while
            // commands are being queued.
            var statusPagesResponse = _restServiceClient.Post(command, _encoding);
            var splittedResponseValues = statusPagesResponse.Split(',');
            var receiptNumber = "0";
            var receiptType = "1";
            // Expects exactly five comma-separated parts, with the fifth holding three
            // semicolon-separated values and the receipt number last; e.g. a fifth part "A;B; 17"
            // gives receipt "17". Any other shape, or receipt "0", skips the reprint and returns
            // the status reply unchanged.
            if (splittedResponseValues != null)
            {
                if (splittedResponseValues.Length == 5)
                {
                    var splittedReceiptValues = splittedResponseValues[4].Split(';');
                    if (splittedReceiptValues != null)
                    {
                        if (splittedReceiptValues.Length == 3)
                        {
                            receiptNumber = splittedReceiptValues[2].Trim();
                            if (receiptNumber != "0")
                            {
                                // The country is read from the document's client here, not from
                                // the country given to the constructor.
                                if (document.FiscalClient.FiscalCountry == FiscalCountry.Kazakhstan)
                                {
                                    command = new HttpFlinkCommand('V');
                                    command.AddField("[7D]3[09]" + receiptNumber + "[09]0[09]");
                                }
                                else
                                {
                                    // receiptType stays "1" as initialised above, and the first
                                    // field is a constant 1.
                                    command = new HttpFlinkCommand('D');
                                    command.AddField(1);
                                    command.AddField(receiptType);
                                    command.AddField(receiptNumber);
                                }

                                // When this runs, the reply to the reprint command replaces the
                                // status reply as the return value.
                                statusPagesResponse = _restServiceClient.Post(command, _encoding);
                            }
                        }
                    }
                }
            }

            return statusPagesResponse;
        }

        public string SendCommands(Guid? documentGuid = null)
        {
            // A null document identifier is sent as Guid.Empty.
            var response = _restServiceClient.PostCommandList(_commandList, documentGuid ?? Guid.Empty, _encoding);
            // The queue is cleared only after PostCommandList returns, so if that call throws, the
            // commands stay queued.
            _commandList.Clear();

            return response;
        }

        public void ClearCommands()
        {
            this._commandList.Clear();
        }

        public void OpenDrawer()
        {
            var command = new HttpFlinkCommand('L');
            command.AddField("OPENDRAWER");
            // Posted directly, and the device reply is discarded.
            _restServiceClient.Post(command, this._encoding);
        }

        public MemoryStatus GetMemoryStatus()
        {
            var command = new HttpFlinkCommand('V');
            command.AddField("[44]");

            // The device is queried before the country is checked, so an unsupported country
            // throws only after the request has been made.
            var response = _restServiceClient.Post(command, this._encoding, true);

            var memoryStatus = new MemoryStatus();

            switch (_fiscalCountry)
            {
                case FiscalCountry.Bulgaria:
                case FiscalCountry.Latvia:
                    // E.g. part 4 "__120;" becomes 120 once '_' and ';' are removed, and part 5 "
                    // 2000" becomes 2000 once whitespace is removed, giving MemorySize 2000 and
                    // MemoryLeft 1880. A non-numeric part makes Convert.ToInt32 throw, and fewer
                    // than six parts leave both values at their defaults.
                    var splittedResponse = response.Split(',');
                    if (splittedResponse != null && splittedResponse.Length > 5)
                    {
                        var memoryLeft = Convert.ToInt32(new string(splittedResponse[4].Where(c => c != '_' && c != ';')
                            .ToArray()));
                        var memorySize = Convert.ToInt32(new string(splittedResponse[5].Where(c => !char.IsWhiteSpace(c))
                            .ToArray()));
                        memoryStatus.MemorySize = memorySize;
                        memoryStatus.MemoryLeft = memorySize - memoryLeft;
                    }

                    break;
                case FiscalCountry.Romania:
                case FiscalCountry.Kazakhstan:
                    // The pattern matches a literal backslash followed by a hyphen; e.g.
                    // "abc\-350" splits into "abc" and "350", giving MemoryLeft 350 while
                    // MemorySize stays null. Only the second piece is read.
                    var dataToSplit = Regex.Split(response, @"\\-");
                    if (dataToSplit != null && dataToSplit.Length > 1)
                    {
                        memoryStatus.MemoryLeft = Convert.ToInt32(dataToSplit[1]);
                    }

                    break;
                default:
                    throw new NotSupportedException("Fiscal country not supported.");
            }

            return memoryStatus;
        }

        /// <summary>
        /// Export Z report text by date from fromDate until toDate inclusive
        /// </summary>
        /// <param name="fromDate">Date from export Z report text.</param>
        /// <param name="tillDate">Date till export Z report text.</param>
        public string ExportZReportByDate(bool detailed, DateTime fromDate, DateTime tillDate)
        {
            // Equal dates are allowed; only day, month and two-digit year are sent, so the time of
            // day has no effect.
            if(tillDate < fromDate)
                throw new ArgumentOutOfRangeException("tillDate", "tillDate must be greater or equal than fromDate.");

            var command = new HttpFlinkCommand('R');
            // Mode 6 is sent when detailed is true and mode 5 otherwise; either mode is followed
            // by the two dates.
            if (detailed)
            {
                command.AddField("6");
            }
            else
            {
                command.AddField("5");
            }
            command.AddField(fromDate.ToString("ddMMyy", CultureInfo.InvariantCulture));
            command.AddField(tillDate.ToString("ddMMyy", CultureInfo.InvariantCulture));

            return _restServiceClient.Post(command, this._encoding);
        }

        /// <summary>
        /// Export Z report text by block numbers from fromBlock until toBlock inclusive
        /// </summary>
        public string ExportZReportByBlock(uint fromBlock, uint toBlock)
        {
            if (toBlock < fromBlock)
                throw new ArgumentOutOfRangeException("toBlock", "toBlock must be greater or equal than fromBlock.");

            var command = new HttpFlinkCommand('R');
            // Mode 7 selects a block range, and equal bounds are allowed.
            command.AddField("7");
            command.AddField(fromBlock);
            command.AddField(toBlock);

            return _restServiceClient.Post(command, _encoding);
        }

        /// <summary>
        /// Export text by z report numbers from zReportNumberFrom until zReportNumberTo inclusive
        /// </summary>
        /// <param name="zReportNumberFrom">Z report number from.</param>
        /// <param name="zReportNumberTo">Z report number till.</param>
        public string ExportKlen(uint zReportNumberFrom, uint zReportNumberTo)
        {
            if (zReportNumberTo < zReportNumberFrom)
                throw new ArgumentOutOfRangeException("zReportNumberTo", "zReportNumberTo must be greater or equal than zReportNumberFrom.");

            var rawResults = new StringBuilder();
            var command = new HttpFlinkCommand('V');
            // The first request carries the range; after each reply the loop below sends [77]N.
            command.AddField($"[77]R,{zReportNumberFrom},{zReportNumberTo}");

            var message = _restServiceClient.Post(command, _encoding, removeJEntries: true);

            // The loop ends only when a reply is empty or contains the F marker; that final reply
            // is not appended, so the result holds only the replies before it.
            while (!string.IsNullOrEmpty(message) && !message.Contains("W,1,______,_,__;F"))
            {
                // A reply carrying the '*,' marker is first cut with RightUntil at that marker,
                // and every reply is then cut at 'P,' before it is appended.
                if (message.Contains("W,1,______,_,__;*,"))
                {
                    message = message.RightUntil("W,1,______,_,__;*,");
                }

                rawResults.Append(message.RightUntil("P,"));

                command = new HttpFlinkCommand('V');
                command.AddField("[77]N");

                message = _restServiceClient.Post(command, _encoding, removeJEntries: true);
            }

            return rawResults.ToString();
        }

        public bool IsPaperOut()
        {
            var paperOutOrError = false;
            var response = _ReadStatus();
            // Any status reply containing ERROR counts as paper out, so other device errors also
            // return true.
            if (response.Contains("ERROR"))
            {
                paperOutOrError = true;
            }

            return paperOutOrError;
        }

        /// <summary>
        /// Queued commands return an empty string, so callers see no device reply until
        /// SendCommands.
        /// </summary>
        private string _SendOrStoreCommand(HttpFlinkCommand command)
        {
            if (SendDocumentAtOnce)
            {
                this._commandList.Add(command);
                return string.Empty;
            }
            else
            {
                return this._restServiceClient.Post(command, this._encoding);
            }
        }

        private string _ReadStatus()
        {
            return _restServiceClient.PostSimple("readstatus", "status");
        }

        private string _ReplaceCharacters(string replacementString)
        {
            // Null or empty input, or a missing or empty replacement map, returns the input
            // unchanged.
            if (this.ReplacementChars == null || this.ReplacementChars.Count == 0 || string.IsNullOrEmpty(replacementString))
                return replacementString;

            // Replacements run one key after another on the result of the previous one, so a
            // character produced by one entry can be replaced again by a later entry; e.g. with
            // 'a' to 'b' and 'b' to 'c', "a" may end up as "c", depending on key order.
            foreach (var replacementKey in this.ReplacementChars.Keys)
            {
                replacementString = replacementString.Replace(replacementKey, this.ReplacementChars[replacementKey]);
            }

            return replacementString;
        }
    }
}
