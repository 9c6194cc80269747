/*
 * Element classes and attribute enums of the Epson ePOS-Print fiscal XML, all in the epos-print
 * namespace so XmlSerializer qualifies them like the roots that contain them. A class without
 * members serializes as an empty element. A class with members writes each property as an
 * attribute, except setLogoCommand's Content, which is written as text. Byte and uint attributes
 * have no Specified flag, so they are written even at 0, while a null string attribute is left
 * out. Each enum member carries an XmlEnum text, and that text appears in the XML instead of the
 * member name.
 */
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Italy.Printer.Epson.Schema
{
    // Schema classes of the Epson fiscal ePOS-Print XML (the sub-elements printerCommand, printerCommands,
    // printerFiscalDocument, printerTicket, epos-print and the printer driver name), written the way xsd generates
    // them; only the attributes the driver sets are declared.

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class barcode { }

    /// <summary>
    /// Like barcode, this is a member-less element type: an instance serializes as a bare element
    /// with no attributes or children.
    /// </summary>
    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class command { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class cut { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class feed { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class hline { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class image { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class logo { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class page { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class pulse { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class sound { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class symbol { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class text { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class vlinebegin { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class vlineend { }

    /// <summary>
    /// The ticket types from here through printTicketVoid are also empty, so an instance can only
    /// name its command.
    /// </summary>
    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class beginTicket { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class clearTextBoxOfficeTickets { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class boxOfficeTicketsDisplayText { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class endTicket { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class enterTicket { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class exitTicket { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class boxOfficeTicketsOpenDrawer { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class printBarCodeBoxOfficeTicket { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class printTicket { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class printTicketVoid { }

    /// <summary>
    /// beginFiscalDocument and endFiscalDocument serialize with no attributes, and deserializing
    /// into them discards any attributes the XML carries.
    /// </summary>
    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class beginFiscalDocument { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class endFiscalDocument { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class directInvoicePrintRecItem { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class directInvoicePrintRecItemVoid { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class directInvoicePrintRecRefund { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class directInvoicePrintRecSubtotalAdjustment { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class directInvoicePrintRecTotal { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class printRecItemAdjustmentVoid { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class printRecMessageInvoice { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class printRecRefundVoid { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class printRecSubtotal { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class printRecSubtotalAdjustVoid { }

    /// <summary>
    /// clearText and rebootWebServer are attribute-less too, so an instance is written as a
    /// self-closing element.
    /// </summary>
    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class clearText { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class rebootWebServer { }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class displayText
    {
        /// <summary>
        /// The @ escapes the C# keyword so the XML attribute is named operator. As a byte it ranges
        /// from 0 to 255 and is written even when left at 0.
        /// </summary>
        [XmlAttribute] public byte @operator { get; set; }
        /// <summary>
        /// When data is null the attribute is omitted entirely.
        /// </summary>
        [XmlAttribute] public string data { get; set; }
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class openDrawer
    {
        /// <summary>
        /// Written on every serialization, so an unset property sends operator="0".
        /// </summary>
        [XmlAttribute] public byte @operator { get; set; }
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class directIO
    {
        /// <summary>
        /// Both directIO values are plain strings copied as-is into attributes, so any padding or
        /// digit format they need must be applied before assignment. The serializer escapes XML
        /// special characters but does not check the content.
        /// </summary>
        [XmlAttribute] public string command { get; set; }
        [XmlAttribute] public string data { get; set; }
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class getSerialNumber
    {
        /// <summary>
        /// The same always-written byte operator attribute as the other commands.
        /// </summary>
        [XmlAttribute] public byte @operator { get; set; }
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class setLogoCommand
    {
        [XmlAttribute] public byte @operator { get; set; }
        /// <summary>
        /// A uint, so negative indexes cannot be expressed; for example, 3 is written as index="3".
        /// </summary>
        [XmlAttribute] public uint index { get; set; }
        /// <summary>
        /// The only member, B, serializes as "B" and is also the default, so an unset property
        /// still writes graphicFormat="B".
        /// </summary>
        [XmlAttribute] public graphicFormats graphicFormat { get; set; }
        /// <summary>
        /// XmlText writes this value as the element's text content rather than as an attribute;
        /// null writes no text.
        /// </summary>
        [XmlText] public string Content { get; set; }
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class printRecItemAdjustment
    {
        [XmlAttribute] public byte @operator { get; set; }
        [XmlAttribute] public byte adjustmentType { get; set; }
        [XmlAttribute] public string description { get; set; }
        /// <summary>
        /// Amount is a string, so its decimal separator and digits are exactly as the caller
        /// formatted them; no culture conversion happens here.
        /// </summary>
        [XmlAttribute] public string amount { get; set; }
        /// <summary>
        /// Department and justification are bytes that are always written, so 0 is sent when they
        /// are not set.
        /// </summary>
        [XmlAttribute] public byte department { get; set; }
        [XmlAttribute] public byte justification { get; set; }
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class beginFiscalReceipt
    {
        /// <summary>
        /// The only attribute of beginFiscalReceipt.
        /// </summary>
        [XmlAttribute] public byte @operator { get; set; }
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class printRecItem
    {
        [XmlAttribute] public byte @operator { get; set; }
        [XmlAttribute] public string description { get; set; }
        /// <summary>
        /// Quantity and unitPrice are passed through unformatted, like amount. This class also
        /// serves refund lines through the printRecRefund choice of printerFiscalReceipt.
        /// </summary>
        [XmlAttribute] public string quantity { get; set; }
        [XmlAttribute] public string unitPrice { get; set; }
        [XmlAttribute] public byte department { get; set; }
        [XmlAttribute] public byte justification { get; set; }
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class printRecMessage
    {
        [XmlAttribute] public byte @operator { get; set; }
        /// <summary>
        /// messageType and index are bytes, written even at 0.
        /// </summary>
        [XmlAttribute] public byte messageType { get; set; }
        [XmlAttribute] public byte index { get; set; }
        /// <summary>
        /// A null message omits the attribute.
        /// </summary>
        [XmlAttribute] public string message { get; set; }
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public class printRecTotal
    {
        [XmlAttribute] public byte @operator { get; set; }
        [XmlAttribute] public string description { get; set; }
        /// <summary>
        /// Payment is a preformatted string, while paymentType and index are bytes.
        /// </summary>
        [XmlAttribute] public string payment { get; set; }
        [XmlAttribute] public byte paymentType { get; set; }
        [XmlAttribute] public byte index { get; set; }
        [XmlAttribute] public byte justification { get; set; }
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public enum directions
    {
        /// <summary>
        /// Serialized as "1" and "2". Item1 is the default value, so an unset directions property
        /// writes "1".
        /// </summary>
        [XmlEnum("1")] Item1,
        [XmlEnum("2")] Item2,
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public enum forms
    {
        /// <summary>
        /// This is a single-member enum, and the default is Item1, so the written text is always
        /// "1".
        /// </summary>
        [XmlEnum("1")] Item1,
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public enum fonts
    {
        [XmlEnum("1")] Item1,
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public enum graphicFormats
    {
        [XmlEnum("B")] B,
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public enum hRIFonts
    {
        /// <summary>
        /// Written as "A", from the XmlEnum text rather than the member name.
        /// </summary>
        [XmlEnum("A")] A,
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public enum hRIPositions
    {
        /// <summary>
        /// The member name follows the XmlEnum text, so Item0 serializes as "0".
        /// </summary>
        [XmlEnum("0")] Item0,
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public enum logoLocationOptions
    {
        [XmlEnum("1")] Item1,
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public enum logoOptions
    {
        [XmlEnum("0")] Item0,
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public enum qRCodeAlignments
    {
        [XmlEnum("0")] Item0,
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public enum qRCodeDataTypes
    {
        [XmlEnum("0")] Item0,
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public enum qRCodeErrorCorrections
    {
        [XmlEnum("0")] Item0,
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public enum statusTypes
    {
        [XmlEnum("0")] Item0,
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    public enum clearEFTPOSBufferOptions
    {
        /// <summary>
        /// As with every enum here, reading back text that matches no member's XmlEnum value makes
        /// XmlSerializer throw.
        /// </summary>
        [XmlEnum("0")] Item0,
    }
}
