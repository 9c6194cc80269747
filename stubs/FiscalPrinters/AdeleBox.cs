// Stand-in for the Adele box, the Hungarian fiscal middleware/printer (AEE) the Hungarian module reaches over SOAP
// (AdeleService, namespace http://service.adelehu.bbox.hu/). It keeps a fiscal day, numbers the documents it accepts,
// checks them the way the box refuses documents, and answers the operations the module calls.
using System.Globalization;
using System.Xml.Linq;

namespace FiscalPrinters;

public class AdeleBox
{
    private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
    private static readonly XNamespace Service = "http://service.adelehu.bbox.hu/";
    // The box's identity (AP number) and its VAT table: slots A-E = 5%, 18%, 27%, AJT 0%, TAM 0%.
    private const string ApNumber = "A29000001";
    private static readonly double[] VatRates = { 5, 18, 27, 0, 0 };

    private bool _dayOpen;
    private DateTime _dayOpenedAt;
    private int _fiscalDay;
    private int _documentNumber;
    private bool _usbEnabled;
    private double _drawerCash;
    private readonly List<DateTime> _closures = new();
    private readonly HashSet<string> _documents = new();

    public (int Status, string Xml) Handle(string requestXml)
    {
        XElement operation;
        try
        {
            operation = XDocument.Parse(requestXml).Descendants(Soap + "Body").Elements().First();
        }
        catch (Exception ex)
        {
            return (500, Fault("Client", "Invalid SOAP request: " + ex.Message));
        }

        string Arg(int index) => operation.Element("arg" + index)?.Value;
        object result = operation.Name.LocalName switch
        {
            "Ping" => Error("errOK"),
            "EnableUSB" => SwitchUsb(true),
            "DisableUSB" => SwitchUsb(false),
            "GetLedState" => new XElement("return", Error("errOK", "AdeleError"), new XElement("LedState", _usbEnabled ? "BLUE" : _dayOpen ? "GREEN" : "YELLOW")),
            "PrintDocumentList" => Error(int.TryParse(Arg(0), out var day) && day >= 1 && day <= _fiscalDay ? "errOK" : "errInvalidFiscalDay"),
            "GetMiddlewareParameter" => new XElement("return", Arg(0) switch
            {
                "FiscaldayState" => _dayOpen ? "OPENED" : "CLOSED",
                "GetLastClosureNumber" => _closures.Count.ToString(CultureInfo.InvariantCulture),
                _ => string.Empty
            }),
            "GetClosureData" => int.TryParse(Arg(0), out var closure) && closure >= 1 && closure <= _closures.Count
                ? new XElement("return", new XElement("ClosureDate", _closures[closure - 1].ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture)))
                : null,
            "GetAdeleInfo" => new XElement("return", VatRates.Select((rate, i) => new XElement("VAT" + (i + 1), rate.ToString(CultureInfo.InvariantCulture)))),
            "Document" => StoreDocument(operation.Element("arg0")),
            "CloseFiscalDay" => CloseDay(),
            "CashReport" => Error(_dayOpen ? "errOK" : "errEkasaOpenedDayRequired"),
            "PrintReceiptCopy" => Error(_documents.Any(a => a.EndsWith("/" + Arg(0), StringComparison.Ordinal)) ? "errOK" : "errInvalidReceiptNumber"),
            "OpenDrawer" or "WriteCustomerDisplay" => Error("errOK"),
            _ => "unknown"
        };

        if (result is string)
            return (500, Fault("Client", $"Operation '{operation.Name.LocalName}' is not served by this stand-in."));

        var response = new XElement(Service + (operation.Name.LocalName + "Response"), new XAttribute(XNamespace.Xmlns + "ns2", Service.NamespaceName), result);
        return (200, new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap.NamespaceName), new XElement(Soap + "Body", response))).ToString(SaveOptions.DisableFormatting));
    }

    private static XElement Error(string errorType, string name = "return") => new XElement(name, new XElement("AdeleErrorType", errorType));

    private XElement SwitchUsb(bool enable)
    {
        if (_usbEnabled == enable)
            return Error(enable ? "errEkasaEUSBFailed" : "errEkasaDUSBFailed");
        _usbEnabled = enable;
        return Error("errOK");
    }

    private XElement CloseDay()
    {
        if (!_dayOpen)
            return Error("errEkasaOpenedDayRequired");
        _dayOpen = false;
        _closures.Add(DateTime.Now);
        return Error("errOK");
    }

    private XElement StoreDocument(XElement document)
    {
        var error = CheckDocument(document);
        if (error != "errOK")
            return new XElement("return", Error(error, "Error"));

        if ((string)document.Element("ReceiptType") == "DayOpening")
        {
            _dayOpen = true;
            _dayOpenedAt = DateTime.Now;
            _fiscalDay++;
            _documentNumber = 0;
        }

        _documentNumber++;
        // A pay-out's cash leaves the drawer (the box gets its amounts unsigned).
        _drawerCash += ((string)document.Element("ReceiptType") == "PayOut" ? -1 : 1) * document.Elements("Payments").Where(w => (string)w.Element("PaymentType") == "Cash").Sum(s => Number(s, "Amount"));
        var documentId = $"{ApNumber}/{_fiscalDay:D4}/{_documentNumber:D5}";
        _documents.Add(documentId);
        return new XElement("return", Error("errOK", "Error"), new XElement("DocumentID", documentId));
    }

    /// <summary>
    /// The box's checks, in the order it reports them.
    /// </summary>
    private string CheckDocument(XElement document)
    {
        var type = (string)document?.Element("ReceiptType");
        if (type == null)
            return "errRequestCompilation";
        if (type == "DayOpening" && _dayOpen)
            return "errEkasaClosedDayRequired";
        if (type != "DayOpening" && !_dayOpen)
            return "errEkasaOpenedDayRequired";
        // A fiscal day may last 24 hours at most.
        if (_dayOpen && DateTime.Now - _dayOpenedAt > TimeSpan.FromHours(24))
            return "errEkasaClosedDayRequired";

        var payments = document.Elements("Payments").ToList();
        if (payments.Count == 0)
            return "errEkasaPaymentLinesMissing";
        var amount = Number(document, "Amount");
        if (Math.Abs(payments.Sum(s => Number(s, "Amount")) - amount) >= 1)
            return "errEkasaDocumentIsNotPayedTotally";
        if (type is "PayIn" or "PayOut" && string.IsNullOrEmpty((string)document.Element("Reason")))
            return "errEkasaInvalidOrMissingReason";
        if (type == "PayOut" && _drawerCash - amount < 0)
            return "errEkasaCashdrawerContentCannotBeNegative";
        if (type == "Invoice" && document.Element("CustomerData") == null)
            return "errEkasaCustomerDataInvalidOrMissing";

        if (type is "Receipt" or "Invoice")
        {
            var items = document.Elements("Items").ToList();
            if (items.Count == 0)
                return "errEkasaItemInvalidOrMissing";
            foreach (var item in items)
            {
                var vatRate = (int?)item.Element("VatRate") ?? 0;
                if (vatRate < 1 || vatRate > VatRates.Length)
                    return "errEkasaInvalidVatRate";
                if (string.IsNullOrWhiteSpace((string)item.Element("Name")))
                    return "errEkasaInvalidItemName";
                if ((string)item.Element("ItemType") == "Item" && string.IsNullOrWhiteSpace((string)item.Element("QuantityUnit")))
                    return "errEkasaInvalidQuantityUnit";
            }

            // Discount and surcharge lines carry the amount taken off the line before them.
            var itemTotal = items.Sum(s => (string)s.Element("ItemType") is "Discount" or "Surcharge" ? -Number(s, "Value") : Number(s, "Value"));
            if (Math.Abs(itemTotal - amount) >= 1)
                return "errEkasaInvalidAmount";
        }

        return "errOK";
    }

    private static double Number(XElement element, string name) => double.Parse((string)element.Element(name) ?? "0", CultureInfo.InvariantCulture);

    private static string Fault(string code, string message) =>
        new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap.NamespaceName),
            new XElement(Soap + "Body", new XElement(Soap + "Fault", new XElement("faultcode", "soap:" + code), new XElement("faultstring", message))))).ToString(SaveOptions.DisableFormatting);
}
