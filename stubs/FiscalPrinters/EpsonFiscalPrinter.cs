// Stand-in for the Epson Italian fiscal printer (FP-81 II / FP-90 III, "RT") the Italian module reaches with
// Fiscal ePOS-Print XML posted to /cgi-bin/fpmate.cgi. It books the receipts it receives (sums lines, adjustments
// and payments, numbers them within the current Z period), voids and refunds against its own journal, closes the
// period on a Z report, and answers the commands the driver sends.
using System.Globalization;
using System.Xml.Linq;

namespace FiscalPrinters;

public class EpsonFiscalPrinter
{
    private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
    // The printer's identity and firmware; departments 1-4 carry the VAT rates, 10-15 the zero-rate natures N1-N6.
    private const string SerialNumber = "99MEX000001";
    private const string FirmwareRelease = "07.00";
    /// <summary>
    /// The department set is fixed in this stub and no command changes it; on an RT printer,
    /// departments and their VAT rates are set by programming the printer.
    /// </summary>
    private static readonly HashSet<int> Departments = new() { 1, 2, 3, 4, 10, 11, 12, 13, 14, 15 };
    private const int LotteryCodeCapacity = 1000;
    private static readonly NumberFormatInfo Comma = new() { NumberDecimalSeparator = "," };

    private int _zReportNumber = 1;
    private decimal _dailyAmount;
    private decimal _drawerCash;
    private int _lotteryCodesUsed;
    private int _lotteryCodesRejected;
    // Journal: (Z period, number) -> (date, amount, voided)
    private readonly Dictionary<(int Z, int Number), (DateTime Date, decimal Amount, bool Voided)> _journal = new();

    public (int Status, string Xml) Handle(string requestXml)
    {
        XElement document;
        try
        {
            document = XDocument.Parse(requestXml).Descendants(Soap + "Body").Elements().First();
        }
        catch (Exception ex)
        {
            return (200, Response(false, "FP_INVALID_XML: " + ex.Message, null));
        }

        var (success, code, addInfo) = document.Name.LocalName switch
        {
            "printerFiscalReceipt" => FiscalReceipt(document.Elements().ToList()),
            "printerFiscalReport" => FiscalReport(document.Elements().First()),
            "printerNonFiscal" => Done(document.Elements().First().Name.LocalName == "beginNonFiscal" && document.Elements().Last().Name.LocalName == "endNonFiscal", "EPTR_REC_EMPTY"),
            "printerCommand" or "printerCommands" => Commands(document.Elements().ToList()),
            _ => (false, "FP_UNKNOWN_DOCUMENT", null)
        };
        return (200, Response(success, code, addInfo));
    }

    private static (bool, string, Dictionary<string, string>) Done(bool success, string errorCode, Dictionary<string, string> addInfo = null) => (success, success ? string.Empty : errorCode, addInfo);

    private (bool, string, Dictionary<string, string>) FiscalReceipt(List<XElement> lines)
    {
        var reference = lines.FirstOrDefault(f => f.Name.LocalName == "printRecMessage" && (string)f.Attribute("messageType") == "4");
        (int Z, int Number)? referenced = null;
        if (reference != null)
        {
            // "VOID|REFUND zzzz nnnn ddmmyyyy serial" must name a document of this printer's journal.
            var parts = ((string)reference.Attribute("message")).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 5 || parts[4] != SerialNumber || !int.TryParse(parts[1], out var z) || !int.TryParse(parts[2], out var number)
                || !_journal.TryGetValue((z, number), out var original) || original.Date.ToString("ddMMyyyy") != parts[3] || original.Voided)
                return (false, "FP_INVALID_REFERENCE", null);
            referenced = (z, number);
            if (parts[0] == "VOID")
            {
                _journal[(z, number)] = original with { Voided = true };
                _dailyAmount -= original.Amount;
                return (true, string.Empty, Booked(original.Amount));
            }
        }

        decimal total = 0, paid = 0;
        foreach (var line in lines)
        {
            if (!byte.TryParse((string)line.Attribute("operator") ?? "1", out var op) || op < 1 || op > 12)
                return (false, "FP_INVALID_OPERATOR", null);
            switch (line.Name.LocalName)
            {
                case "printRecItem":
                case "printRecRefund":
                    if (!Departments.Contains((int?)line.Attribute("department") ?? 0))
                        return (false, "FP_INVALID_DEPARTMENT", null);
                    if (line.Name.LocalName == "printRecRefund" && referenced == null)
                        return (false, "FP_REFUND_WITHOUT_REFERENCE", null);
                    var value = Amount(line, "quantity") * Amount(line, "unitPrice");
                    total += line.Name.LocalName == "printRecRefund" ? -value : value;
                    break;
                case "printRecItemAdjustment":
                    // 3 = discount, 8 = surcharge on the last sale.
                    total += (string)line.Attribute("adjustmentType") == "8" ? Amount(line, "amount") : -Amount(line, "amount");
                    break;
                case "printRecLotteryID":
                    // A lottery code is 8 letters or digits; others are rejected.
                    if (((string)line.Attribute("code") ?? string.Empty).Length == 8 && ((string)line.Attribute("code")).All(char.IsLetterOrDigit))
                        _lotteryCodesUsed++;
                    else
                        _lotteryCodesRejected++;
                    break;
                case "printRecTotal":
                    paid += Amount(line, "payment");
                    if ((string)line.Attribute("paymentType") == "0")
                        _drawerCash += total < 0 ? -Amount(line, "payment") : Amount(line, "payment");
                    break;
            }
        }

        if (lines.LastOrDefault()?.Name.LocalName != "endFiscalReceipt")
            return (false, "EPTR_REC_EMPTY", null);
        if (paid < Math.Abs(total))
            return (false, "FP_NOT_PAID", null);

        _dailyAmount += total;
        return (true, string.Empty, Booked(total));
    }

    private Dictionary<string, string> Booked(decimal amount)
    {
        var number = _journal.Keys.Count(c => c.Z == _zReportNumber) + 1;
        var now = DateTime.Now;
        _journal[(_zReportNumber, number)] = (now, amount, false);
        return new Dictionary<string, string>
        {
            ["lastCommand"] = "74",
            ["fiscalReceiptNumber"] = number.ToString(CultureInfo.InvariantCulture),
            ["fiscalReceiptAmount"] = Math.Abs(amount).ToString("0.00", Comma),
            ["fiscalReceiptDate"] = now.ToString("d/M/yyyy", CultureInfo.InvariantCulture),
            ["fiscalReceiptTime"] = now.ToString("HH:mm", CultureInfo.InvariantCulture),
            ["zRepNumber"] = _zReportNumber.ToString(CultureInfo.InvariantCulture)
        };
    }

    private (bool, string, Dictionary<string, string>) FiscalReport(XElement report)
    {
        var addInfo = new Dictionary<string, string>
        {
            ["lastCommand"] = report.Name.LocalName == "printZReport" ? "74" : "73",
            ["zRepNumber"] = _zReportNumber.ToString(CultureInfo.InvariantCulture),
            ["dailyAmount"] = _dailyAmount.ToString("0.00", Comma)
        };
        switch (report.Name.LocalName)
        {
            case "printZReport":
                // The period closes with no transmission, whereas an RT printer sends the day's
                // totals to the Italian tax agency when it closes the day with a Z report.
                _zReportNumber++;
                _dailyAmount = 0;
                return (true, string.Empty, addInfo);
            case "printXReport":
                return (true, string.Empty, addInfo);
            default:
                return (false, "FP_UNKNOWN_REPORT", null);
        }
    }

    private (bool, string, Dictionary<string, string>) Commands(List<XElement> commands)
    {
        var addInfo = new Dictionary<string, string>();
        foreach (var command in commands)
        {
            switch (command.Name.LocalName)
            {
                case "openDrawer":
                    // No drawer is opened; the command only succeeds.
                    break;
                case "printDuplicateReceipt":
                    // No copy is printed: any entry in the journal lets the command succeed,
                    // whereas the printer prints a copy of its last document.
                    if (_journal.Count == 0)
                        return (false, "FP_DOCUMENT_NOT_FOUND", null);
                    break;
                case "displayText":
                    if (((string)command.Attribute("data") ?? string.Empty).Length > 40)
                        return (false, "FP_DISPLAY_TEXT_TOO_LONG", null);
                    break;
                case "getSerialNumber":
                    addInfo["serialNumber"] = SerialNumber;
                    break;
                case "queryPrinterStatus":
                    // Only the firmware release is reported, whereas the printer's own answer also
                    // carries its status fields.
                    addInfo["cpuRel"] = FirmwareRelease;
                    break;
                case "printRecCash":
                    // direction 1 = cash in, 2 = cash out; the drawer may not go negative.
                    var amount = Amount(command, "amount");
                    if ((string)command.Attribute("direction") == "2" && _drawerCash < amount)
                        return (false, "FP_DRAWER_CASH_NEGATIVE", null);
                    _drawerCash += (string)command.Attribute("direction") == "2" ? -amount : amount;
                    break;
                case "printContentByNumbers":
                    var date = $"{(string)command.Attribute("day")}{(string)command.Attribute("month")}{(string)command.Attribute("year")}";
                    var from = (int?)command.Attribute("fromNumber") ?? 0;
                    if (!_journal.Any(a => a.Key.Number == from && a.Value.Date.ToString("ddMMyy") == date))
                        return (false, "FP_DOCUMENT_NOT_FOUND", null);
                    break;
                case "directIO" when (string)command.Attribute("command") == "1077":
                    // Lottery state: activated, codes still available, rejected codes, status.
                    addInfo["responseCommand"] = "1077";
                    addInfo["responseData"] = $"1{LotteryCodeCapacity - _lotteryCodesUsed:D4}{_lotteryCodesRejected:D4}00";
                    break;
                case "setLogo":
                    try
                    {
                        // The logo is only checked to be Base64 and is then dropped, whereas the
                        // printer stores it and prints it on its documents.
                        Convert.FromBase64String(command.Value);
                    }
                    catch (FormatException)
                    {
                        return (false, "FP_INVALID_GRAPHIC", null);
                    }
                    break;
                default:
                    return (false, "FP_UNSUPPORTED_COMMAND", null);
            }
        }
        return (true, string.Empty, addInfo);
    }

    private static decimal Amount(XElement element, string attribute) =>
        decimal.Parse(((string)element.Attribute(attribute) ?? "0").Replace(".", string.Empty), Comma);

    private static string Response(bool success, string code, Dictionary<string, string> addInfo)
    {
        var response = new XElement("response", new XAttribute("success", success ? "true" : "false"), new XAttribute("code", code ?? string.Empty), new XAttribute("status", success ? "2" : "0"));
        if (addInfo != null)
            response.Add(new XElement("addInfo", new XElement("elementList", string.Join(",", addInfo.Keys)), addInfo.Select(s => new XElement(s.Key, s.Value))));
        return new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soapenv", Soap.NamespaceName), new XElement(Soap + "Body", response))).ToString(SaveOptions.DisableFormatting);
    }
}
