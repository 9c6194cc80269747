/*
 * Maps documents and device requests onto printer commands: each public operation builds a schema
 * object (fiscal receipt, fiscal report, non-fiscal document or single command) and hands it to
 * _send, which wraps it in a SOAP envelope, posts it and reduces the answer to a PrinterAnswer.
 * Device commands pass that answer through _checkSuccess, which throws on failure, while the
 * booking methods return a failed answer inside a PrinterResponse. Amounts leave through _format
 * with a comma decimal separator and come back through _parse. The printer serial number is
 * fetched once and cached, and references to earlier documents are rebuilt from responses kept by
 * the document storage provider. Five of the base operations throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.Extensions.Logging;
using NorleZo.Common;
using NorleZo.Fiscalisation.Implementation.Italy.Printer.Epson.Schema;
using NorleZo.Fiscalisation.Implementation.Shared.Printer;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage.DocumentStorage;

namespace NorleZo.Fiscalisation.Implementation.Italy.Printer.Epson
{
    /// <summary>
    /// Driver for the Epson Italian fiscal printers (FP-81 II, FP-90 III): Fiscal ePOS-Print XML in a SOAP envelope,
    /// posted over HTTP to the printer's fpmate.cgi service; the printer's answer is a response element whose
    /// addInfo children carry the fiscal data.
    /// </summary>
    public class EpsonPrinter : PrinterBase
    {
        private const string SOAP_NAMESPACE = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string EPOS_NAMESPACE = "http://www.epson-pos.com/schemas/2011/03/epos-print";
        // directIO command that reads the lottery state; the answer's responseData is
        // "<activated 1 digit><codes available 4 digits><rejected items 4 digits><status 2 digits>".
        private const string LOTTERY_STATUS_COMMAND = "1077";
        // printRecMessage types: 3 = additional description line, 4 = VOID / REFUND reference of an earlier document.
        private const byte MESSAGE_TYPE_DESCRIPTION = 3;
        private const byte MESSAGE_TYPE_REFERENCE = 4;
        // printRecItemAdjustment types: 3 = discount on the last sale, 8 = surcharge on the last sale.
        private const byte ADJUSTMENT_DISCOUNT = 3;
        private const byte ADJUSTMENT_SURCHARGE = 8;

        /// <summary>
        /// One static client is shared by all printer instances; every request blocks on .Result
        /// until the printer answers.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// Comma as decimal separator and no grouping: _format(1234.5m) gives "1234,50".
        /// </summary>
        private static readonly NumberFormatInfo _numberFormat = new NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = "" };

        /// <summary>
        /// printRecTotal paymentType and index per payment type: 0 = cash, 1 = cheque, 2 = credit or card
        /// (index 1 = electronic payment), 3 = ticket, 5 = not paid.
        /// </summary>
        private static readonly Dictionary<PaymentType, (byte PaymentType, byte Index)> _paymentTypes = new Dictionary<PaymentType, (byte, byte)>
        {
            { PaymentType.Cash, (0, 0) },
            { PaymentType.Cheque, (1, 0) },
            { PaymentType.EcCard, (2, 1) },
            { PaymentType.CreditCard, (2, 1) },
            { PaymentType.PaymentProvider, (2, 1) },
            { PaymentType.MobilePhoneApps, (2, 1) },
            { PaymentType.Crypto, (2, 1) },
            { PaymentType.BankAccount, (2, 1) },
            { PaymentType.TicketVoucher, (3, 1) },
        };

        private readonly IDocumentStorageProvider _documentStorageProvider;
        private readonly string _printerPath;
        private readonly string _serviceUrl;
        private readonly bool _printSerial;
        /// <summary>
        /// Filled lazily by _getSerialNumber; stays null until the first successful fiscal receipt
        /// or an explicit query.
        /// </summary>
        private string _serialNumber;

        public EpsonPrinter(ILogger logger, PrinterConfiguration printerConfiguration, IDocumentStorageProvider documentStorageProvider, string printerPath, string ipAddress, bool printSerial)
            : base(logger, printerConfiguration)
        {
            _documentStorageProvider = documentStorageProvider;
            _printerPath = printerPath;
            // The target is fixed per instance from the IP address given to the constructor.
            _serviceUrl = $"http://{ipAddress}/cgi-bin/fpmate.cgi?devid=local_printer&timeout=10000";
            _printSerial = printSerial;
        }

        public override PrinterResponse BookSalesReceipt(Document document)
        {
            var op = _getOperator(document.User);
            // Element name and payload are kept together so _getFiscalReceipt can split them into
            // two parallel arrays of the same order; the list order is the printed order.
            var receipt = new List<(ItemsChoiceType, object)>();

            // A cancellation voids the referenced document as a whole: the printer only needs the reference.
            if (document.CancellationDocument)
            {
                receipt.Add((ItemsChoiceType.printRecMessage, new printRecMessage { @operator = op, messageType = MESSAGE_TYPE_REFERENCE, message = "VOID " + _getReference(document.DocumentReference) }));
                // This receipt carries only the VOID message, with no beginFiscalReceipt or
                // endFiscalReceipt; _getReference throws if the referenced response is not stored.
                return _getReceiptResponse(_send(_getFiscalReceipt(receipt)));
            }

            // Returned goods are booked as refund lines after the reference of the original document.
            var items = document.GetItemPositions();
            // The REFUND reference is added only when at least one item position is negative and a
            // reference exists; it comes before beginFiscalReceipt.
            if (items.Any(a => a.GrossValue < 0) && document.DocumentReference != null)
            {
                receipt.Add((ItemsChoiceType.printRecMessage, new printRecMessage { @operator = op, messageType = MESSAGE_TYPE_REFERENCE, message = "REFUND " + _getReference(document.DocumentReference) }));
            }

            receipt.Add((ItemsChoiceType.beginFiscalReceipt, new beginFiscalReceipt { @operator = op }));
            // With printUserId set to "1", _getOperator always returns 1, so the user id is
            // printed as a text line instead.
            if (_getParameter("printUserId") == "1")
            {
                receipt.Add((ItemsChoiceType.printRecMessage, new printRecMessage { @operator = op, messageType = MESSAGE_TYPE_DESCRIPTION, message = $"Operatore {document.User.Id}" }));
            }

            foreach (var position in document.Positions)
            {
                switch (position)
                {
                    case DocumentPositionItem item:
                        // The VAT identification is turned into the printer department; the same
                        // department is reused for the item's adjustments.
                        var department = ItalianValidation.VatDictionary[item.VatIdentification];
                        // With discounts, the base gross value is printed and each discount
                        // follows as its own adjustment line, so the printer arrives at the
                        // discounted total itself.
                        var grossValue = item.Discounts?.Count > 0 ? item.BaseGrossValue : item.GrossValue;
                        // Negative values become printRecRefund with absolute values: gross -10.00
                        // and quantity -4 give quantity "4" and unitPrice "2,50". A quantity of 0
                        // ends in a DivideByZeroException from the decimal division.
                        receipt.Add((grossValue < 0 ? ItemsChoiceType.printRecRefund : ItemsChoiceType.printRecItem, new printRecItem
                        {
                            @operator = op,
                            description = item.ItemCaption.SubstringChecked(0, 38),
                            quantity = _format(Math.Abs(item.Quantity), "0.###"),
                            unitPrice = _format(Math.Abs(grossValue / item.Quantity)),
                            department = department,
                            justification = 1
                        }));
                        // A negative discount value is sent as a surcharge, a positive one as a
                        // discount, both with the absolute amount.
                        foreach (var discount in item.Discounts ?? new List<Discount>())
                        {
                            receipt.Add((ItemsChoiceType.printRecItemAdjustment, new printRecItemAdjustment
                            {
                                @operator = op,
                                adjustmentType = discount.DiscountValue < 0 ? ADJUSTMENT_SURCHARGE : ADJUSTMENT_DISCOUNT,
                                description = discount.Caption.SubstringChecked(0, 38),
                                amount = _format(Math.Abs(discount.DiscountValue)),
                                department = department,
                                justification = 1
                            }));
                        }
                        break;
                    // A booking is always printed as one unit at its absolute gross value.
                    case DocumentPositionBooking booking:
                        receipt.Add((booking.GrossValue < 0 ? ItemsChoiceType.printRecRefund : ItemsChoiceType.printRecItem, new printRecItem
                        {
                            @operator = op,
                            description = booking.Caption.SubstringChecked(0, 38),
                            quantity = "1",
                            unitPrice = _format(Math.Abs(booking.GrossValue)),
                            department = ItalianValidation.VatDictionary[booking.VatIdentification],
                            justification = 1
                        }));
                        break;
                    // A text position with both a barcode type and a barcode prints only the
                    // barcode; its text is not printed.
                    case DocumentPositionText text when text.BarcodeType.HasValue && !string.IsNullOrEmpty(text.Barcode):
                        receipt.Add((ItemsChoiceType.printBarCode, new printBarCode { @operator = op, codeType = text.BarcodeType.Value.ToString().ToUpperInvariant(), code = text.Barcode }));
                        break;
                    // Text positions with neither barcode nor text, and any other position type,
                    // add nothing.
                    case DocumentPositionText text when !string.IsNullOrEmpty(text.Text):
                        receipt.Add((ItemsChoiceType.printRecMessage, new printRecMessage { @operator = op, messageType = MESSAGE_TYPE_DESCRIPTION, message = text.Text.SubstringChecked(0, 46) }));
                        break;
                }
            }

            // The serial line may trigger a getSerialNumber request the first time.
            if (_printSerial)
            {
                receipt.Add((ItemsChoiceType.printRecMessage, new printRecMessage { @operator = op, messageType = MESSAGE_TYPE_DESCRIPTION, message = $"Matricola {_getSerialNumber()}" }));
            }

            foreach (var payment in document.Payments)
            {
                // Payment types without an own printer payment are booked as not paid.
                var printerPayment = _paymentTypes.TryGetValue(payment.PaymentType.GetValueOrDefault(), out var value) ? value : ((byte)5, (byte)0);
                receipt.Add((ItemsChoiceType.printRecTotal, new printRecTotal
                {
                    @operator = op,
                    description = payment.Caption.SubstringChecked(0, 38),
                    payment = _format(Math.Abs(payment.Amount)),
                    paymentType = printerPayment.Item1,
                    index = printerPayment.Item2,
                    justification = 1
                }));
            }

            // endFiscalReceipt closes the receipt after all totals; the answer's addInfo supplies
            // the receipt number, amount and time.
            receipt.Add((ItemsChoiceType.endFiscalReceipt, new endFiscalReceipt { @operator = op }));
            return _getReceiptResponse(_send(_getFiscalReceipt(receipt)));
        }

        public override PrinterResponse BookEndOfDay(Document document)
        {
            // Z report: the answer's zRepNumber and dailyAmount go into the response through
            // _getReportResponse.
            return _getReportResponse(_send(new printerFiscalReport { Items = new object[] { new printZReport { @operator = _getOperator(document.User) } } }));
        }

        public override PrinterResponse BookCashCheck(Document document)
        {
            // X report, read the same way as the Z report.
            return _getReportResponse(_send(new printerFiscalReport { Items = new object[] { new printXReport { @operator = _getOperator(document.User) } } }));
        }

        public override PrinterResponse BookCashTransfer(Document document)
        {
            // Money taken from the drawer (pay out, removal to the safe) goes out, everything else goes in.
            var direction = document.DocumentType.In(DocumentType.PayOut, DocumentType.RemovalToSafe) ? directions.Item2 : directions.Item1;
            // The sign of the payments is dropped; the direction alone decides in or out.
            var amount = Math.Abs(document.Payments.Sum(s => s.Amount));
            var command = new printRecCash { @operator = _getOperator(document.User), direction = direction, form = forms.Item1, amount = _format(amount) };
            return _getPrinterResponse(_send(_getCommand(ItemChoiceType.printRecCash, command)));
        }

        public override PrinterResponse PrintNonFiscal(Document document)
        {
            var op = _getOperator(document.User);
            var lines = new List<object> { new beginNonFiscal { @operator = op } };
            foreach (var position in document.Positions)
            {
                // Items and bookings print caption (up to 30 characters) and gross value; a text
                // position with null text yields null and is skipped below.
                var line = position switch
                {
                    DocumentPositionText text => text.Text,
                    DocumentPositionItem item => $"{item.ItemCaption.SubstringChecked(0, 30)} {_format(item.GrossValue)}",
                    DocumentPositionBooking booking => $"{booking.Caption.SubstringChecked(0, 30)} {_format(booking.GrossValue)}",
                    _ => null
                };
                if (line != null)
                {
                    lines.Add(new printNormal { @operator = op, font = fonts.Item1, data = line });
                }
            }

            lines.Add(new endNonFiscal { @operator = op });
            return _getPrinterResponse(_send(new printerNonFiscal { Items = lines.ToArray() }));
        }

        public override void OpenDrawer(User user)
        {
            _checkSuccess(_send(_getCommand(ItemChoiceType.openDrawer, new openDrawer { @operator = _getOperator(user) })), "openDrawer");
        }

        public override void DisplayText(string line1, string line2, User user)
        {
            // The customer display shows two lines of 20 characters.
            var data = line1.SubstringChecked(0, 20).PadRight(20) + line2.SubstringChecked(0, 20);
            // line1 is padded to 20 so line2 starts in the second row: "Totale" and "12,00" give
            // "Totale" plus 14 spaces, then "12,00".
            _checkSuccess(_send(_getCommand(ItemChoiceType.displayText, new displayText { @operator = _getOperator(user), data = data })), "displayText");
        }

        public override LotteryStatus GetLotteryStatus(bool isInstantLottery)
        {
            // Sends the lottery status query as a directIO command; a failed answer throws here.
            var answer = _checkSuccess(_send(_getCommand(ItemChoiceType.directIO, new directIO { command = LOTTERY_STATUS_COMMAND, data = isInstantLottery ? "011" : "010" })), "lotteryStatus");
            // A missing responseData is treated as empty, so every field of the result except
            // Activated becomes null.
            var data = answer.AddInfo.GetValueOrDefault("responseData") ?? string.Empty;
            // Each part is read only if the string is long enough: "10012000300" gives Activated
            // true, CodesAvailable 12, RejectedItems 3 and Status "00".
            return new LotteryStatus
            {
                Activated = data.Length > 0 && data[0] == '1',
                CodesAvailable = data.Length >= 5 ? int.Parse(data.Substring(1, 4), CultureInfo.InvariantCulture) : null,
                RejectedItems = data.Length >= 9 ? int.Parse(data.Substring(5, 4), CultureInfo.InvariantCulture) : null,
                Status = data.Length >= 11 ? data.Substring(9, 2) : null
            };
        }

        public override DateTime GetInstantLotteryActivationDate()
        {
            throw new NotSupportedException("Reading the instant lottery activation date is not supported by this driver.");
        }

        public override DocumentState GetLastDocumentState(User user)
        {
            throw new NotSupportedException("Reading the last document state is not supported by this driver.");
        }

        public override string GetFirmwareVersion(User user)
        {
            var answer = _checkSuccess(_send(_getCommand(ItemChoiceType.queryPrinterStatus, new queryPrinterStatus { @operator = _getOperator(user) })), "queryPrinterStatus");
            // Returns null when the answer carries no cpuRel.
            return answer.AddInfo.GetValueOrDefault("cpuRel");
        }

        public override bool IsDocumentVoidable(Document document, FiscalResponse response)
        {
            throw new NotSupportedException("The voidability check is not supported by this driver.");
        }

        public override bool IsDocumentRefundable(Document document, FiscalResponse response)
        {
            throw new NotSupportedException("The refundability check is not supported by this driver.");
        }

        public override void ReprintLastDocument(User user)
        {
            _checkSuccess(_send(_getCommand(ItemChoiceType.printDuplicateReceipt, new printDuplicateReceipt { @operator = _getOperator(user) })), "printDuplicateReceipt");
        }

        public override void UploadGraphicsFromDirectory(string directoryPath, int index)
        {
            // Each bitmap of the directory is stored in the printer's logo memory, starting at index.
            foreach (var file in Directory.GetFiles(directoryPath, "*.bmp").OrderBy(o => o))
            {
                // Operator 1 is fixed here; index grows by one per file, so starting at 2 with two
                // bitmaps uses 2 and 3. A failure throws and stops the remaining files.
                var command = new setLogoCommand { @operator = 1, index = (uint)index++, graphicFormat = graphicFormats.B, Content = Convert.ToBase64String(File.ReadAllBytes(file)) };
                _checkSuccess(_send(_getCommand(ItemChoiceType.setLogo, command)), "setLogo");
            }
        }

        public override void ReprintDocument(Document document, string reason)
        {
            // The printer reprints from its journal by day and fiscal document number.
            var date = DateTimeOffset.FromUnixTimeSeconds(document.FiscalResponse.FiscalDocumentStartTime).LocalDateTime;
            // The document number is cast to uint, and the same value is used as both ends of the
            // range so only that one document is reprinted.
            var number = (uint)document.FiscalResponse.FiscalisationDocumentNumber;
            // The start time is converted to the local date before its day, month and two-digit
            // year are taken.
            var command = new queryPrintContentByNumbers { @operator = _getOperator(document.User), dataType = 1, day = date.ToString("dd"), month = date.ToString("MM"), year = date.ToString("yy"), fromNumber = number, toNumber = number };
            _checkSuccess(_send(_getCommand(ItemChoiceType.printContentByNumbers, command)), "printContentByNumbers");
        }

        public override PaperState GetPaperState()
        {
            throw new NotSupportedException("Paper state is not available through the Epson fiscal ePOS-Print interface.");
        }

        // Helpers

        /// <summary>
        /// The printer's answer: the response element's attributes and its addInfo children by name.
        /// </summary>
        private sealed class PrinterAnswer
        {
            public response Response { get; init; }
            public Dictionary<string, string> AddInfo { get; init; }
            public string Xml { get; init; }
        }

        private PrinterAnswer _send(object printerDocument)
        {
            string request;
            // The XmlWriter is disposed before the stream is read, so all elements are flushed and
            // closed.
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    // The SOAP Envelope and Body are written by hand around the serialized schema
                    // object.
                    writer.WriteStartElement("s", "Envelope", SOAP_NAMESPACE);
                    writer.WriteStartElement("s", "Body", SOAP_NAMESPACE);
                    var namespaces = new XmlSerializerNamespaces();
                    // Setting the ePOS namespace as the default keeps the serializer from adding
                    // prefixes to the command elements.
                    namespaces.Add(string.Empty, EPOS_NAMESPACE);
                    new XmlSerializer(printerDocument.GetType()).Serialize(writer, printerDocument, namespaces);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                // UTF8Encoding(false) writes no byte order mark, so decoding the bytes gives the
                // plain XML text.
                request = Encoding.UTF8.GetString(stream.ToArray());
            }

            Logger.LogDebug("Epson printer request: {Request}", request);
            // Request and response are logged before the status check, so an HTTP error body still
            // reaches the debug log.
            var httpResponse = _httpClient.PostAsync(_serviceUrl, new StringContent(request, Encoding.UTF8, "text/xml")).Result;
            var answer = httpResponse.Content.ReadAsStringAsync().Result;
            Logger.LogDebug("Epson printer response: {Response}", answer);
            // A non-success HTTP status throws HttpRequestException here, before the diagnosis
            // files below are written.
            httpResponse.EnsureSuccessStatusCode();

            // The last exchange stays in the printer folder of the client for diagnosis.
            Directory.CreateDirectory(_printerPath);
            // Only the latest exchange is kept; each call overwrites both files.
            File.WriteAllText(Path.Combine(_printerPath, "lastRequest.xml"), request);
            File.WriteAllText(Path.Combine(_printerPath, "lastResponse.xml"), answer);

            // The response element is found by local name anywhere in the document, whatever its
            // namespace.
            var responseElement = XDocument.Parse(answer).Descendants().FirstOrDefault(f => f.Name.LocalName == "response")
                ?? throw new InvalidOperationException("The printer answer holds no response element.");
            // A missing success attribute counts as false; a missing or non-numeric status becomes
            // 0.
            var status = (string)responseElement.Attribute("status");
            // Children of addInfo are keyed by local name and only the first of duplicate names is
            // kept; without addInfo the dictionary is empty, so lookups return null.
            return new PrinterAnswer
            {
                Response = new response
                {
                    success = (string)responseElement.Attribute("success") == "true",
                    successSpecified = responseElement.Attribute("success") != null,
                    code = (string)responseElement.Attribute("code"),
                    status = uint.TryParse(status, out var statusValue) ? statusValue : 0,
                    statusSpecified = status != null
                },
                AddInfo = responseElement.Elements().FirstOrDefault(f => f.Name.LocalName == "addInfo")?.Elements()
                    .GroupBy(g => g.Name.LocalName).ToDictionary(k => k.Key, v => v.First().Value) ?? new Dictionary<string, string>(),
                Xml = responseElement.ToString(SaveOptions.DisableFormatting)
            };
        }

        private PrinterAnswer _checkSuccess(PrinterAnswer answer, string command)
        {
            // Also throws when the success attribute is absent, since that is read as false.
            if (!answer.Response.success)
                throw new InvalidOperationException($"Error '{answer.Response.code}' (status {answer.Response.status}) from printer command '{command}'.");
            return answer;
        }

        private PrinterResponse _getPrinterResponse(PrinterAnswer answer)
        {
            // The serial number is whatever is cached so far and may be null.
            return new PrinterResponse
            {
                Success = answer.Response.success,
                ErrorMessage = answer.Response.success ? null : $"Printer error '{answer.Response.code}' (status {answer.Response.status}).",
                ResponseData = answer.Xml,
                PrinterSerialNumber = _serialNumber
            };
        }

        private PrinterResponse _getReceiptResponse(PrinterAnswer answer)
        {
            // On failure the response is returned without reading any fiscal data.
            var result = _getPrinterResponse(answer);
            if (!result.Success)
                return result;

            // Queries and caches the serial number on the first successful receipt.
            result.PrinterSerialNumber = _getSerialNumber();
            // A missing receipt number becomes 0; a non-numeric one makes int.Parse throw.
            result.FiscalReceiptNumber = int.Parse(answer.AddInfo.GetValueOrDefault("fiscalReceiptNumber") ?? "0", CultureInfo.InvariantCulture);
            result.FiscalZReportNumber = answer.AddInfo.GetValueOrDefault("zRepNumber");
            result.FiscalReceiptAmount = _parse(answer.AddInfo.GetValueOrDefault("fiscalReceiptAmount"));
            // The printer reports date and time as "d/M/yyyy" and "HH:mm".
            if (DateTime.TryParseExact($"{answer.AddInfo.GetValueOrDefault("fiscalReceiptDate")} {answer.AddInfo.GetValueOrDefault("fiscalReceiptTime")}", "d/M/yyyy H:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var receiptDateTime))
                result.FiscalReceiptDateTime = receiptDateTime;
            // If date or time is missing or in another format, FiscalReceiptDateTime is left
            // unset; the "H:mm" pattern also accepts two-digit hours.
            return result;
        }

        private PrinterResponse _getReportResponse(PrinterAnswer answer)
        {
            var result = _getPrinterResponse(answer);
            if (result.Success)
            {
                // Only successful reports carry the Z report number and the daily amount.
                result.FiscalZReportNumber = answer.AddInfo.GetValueOrDefault("zRepNumber");
                result.FiscalReceiptAmount = _parse(answer.AddInfo.GetValueOrDefault("dailyAmount"));
            }
            return result;
        }

        private string _getSerialNumber()
        {
            // If the answer has no serialNumber, the field stays null and the next call queries
            // again.
            if (_serialNumber == null)
            {
                var answer = _checkSuccess(_send(_getCommand(ItemChoiceType.getSerialNumber, new getSerialNumber { @operator = 1 })), "getSerialNumber");
                _serialNumber = answer.AddInfo.GetValueOrDefault("serialNumber");
            }
            return _serialNumber;
        }

        /// <summary>
        /// "zzzz nnnn ddMMyyyy serial" of the referenced document, from its stored fiscal response: Z report number,
        /// fiscal document number, date and the serial number of the printer that printed it.
        /// </summary>
        private string _getReference(DocumentReference reference)
        {
            // Fails both for a missing reference and for one whose response the storage provider
            // does not return.
            var response = reference == null ? null : _documentStorageProvider.GetDocumentResponse(reference);
            if (response == null)
                throw new InvalidOperationException("The referenced document was not printed by this client.");

            var date = DateTimeOffset.FromUnixTimeSeconds(response.FiscalDocumentStartTime).LocalDateTime;
            // Z report "12" and document number 34 give "0012 0034" followed by the local date and
            // the printer serial; a missing Z report number is printed as 0000.
            return $"{int.Parse(response.ZReportNumber() ?? "0", CultureInfo.InvariantCulture):0000} {response.FiscalisationDocumentNumber:0000} {date:ddMMyyyy} {response.PrinterSerial()}";
        }

        private static printerFiscalReceipt _getFiscalReceipt(List<(ItemsChoiceType Name, object Item)> receipt)
        {
            // Items and ItemsElementName must match index by index, which the shared list
            // guarantees.
            return new printerFiscalReceipt { Items = receipt.Select(s => s.Item).ToArray(), ItemsElementName = receipt.Select(s => s.Name).ToArray() };
        }

        private static printerCommand _getCommand(ItemChoiceType name, object command)
        {
            // Wraps a single command and names its element through ItemElementName.
            return new printerCommand { Item = command, ItemElementName = name };
        }

        /// <summary>
        /// The operator is the user id (1 to 12, checked by the module's validation), or 1 when the user id is printed
        /// instead of the operator code.
        /// </summary>
        private byte _getOperator(User user)
        {
            // A null user also gets operator 1.
            if (_getParameter("printUserId") == "1" || user == null)
                return 1;
            // A user id that is not a number or exceeds 255 makes byte.Parse throw.
            return byte.Parse(user.Id, CultureInfo.InvariantCulture);
        }

        private string _getParameter(string name)
        {
            // Returns null when the parameter is not configured; the first entry wins if a name
            // repeats.
            return PrinterConfiguration.PrinterParameter.FirstOrDefault(f => f.ParameterName == name)?.ParameterValue;
        }

        /// <summary>
        /// The default format gives two decimals; the item quantity uses "0.###", so 2 gives "2"
        /// and 1.5 gives "1,5".
        /// </summary>
        private static string _format(decimal value, string format = "0.00") => value.ToString(format, _numberFormat);

        /// <summary>
        /// Dots are removed before parsing with the comma format, so "1.234,56" gives 1234.56; null
        /// or empty gives 0.
        /// </summary>
        private static decimal _parse(string value) => string.IsNullOrEmpty(value) ? 0 : decimal.Parse(value.Replace(".", string.Empty), _numberFormat);
    }
}
