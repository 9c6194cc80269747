/*
 * Root classes that XmlSerializer turns into the fiscal receipt, fiscal report and non-fiscal XML
 * documents. Each root holds its commands in one object array. The serializer picks each entry's
 * element name from its runtime type, and the array order becomes the element order in the
 * document.
 */
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Italy.Printer.Epson.Schema
{
    // The document roots of the Epson fiscal ePOS-Print XML the driver sends (fiscal receipt, fiscal report,
    // non-fiscal document), written the way xsd generates them; only the sub-elements the driver uses are declared.

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    [XmlRoot(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print", IsNullable = false)]
    public partial class printerFiscalReceipt
    {
        /// <summary>
        /// One type, printRecItem, is mapped to two element names: printRecItem and printRecRefund.
        /// The runtime type alone cannot pick the name, so XmlChoiceIdentifier makes the serializer
        /// take it from ItemsElementName at the same index.
        /// </summary>
        [XmlElement("beginFiscalReceipt", typeof(beginFiscalReceipt))]
        [XmlElement("endFiscalReceipt", typeof(endFiscalReceipt))]
        [XmlElement("printBarCode", typeof(printBarCode))]
        [XmlElement("printRecItem", typeof(printRecItem))]
        [XmlElement("printRecItemAdjustment", typeof(printRecItemAdjustment))]
        [XmlElement("printRecMessage", typeof(printRecMessage))]
        [XmlElement("printRecRefund", typeof(printRecItem))]
        [XmlElement("printRecTotal", typeof(printRecTotal))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        /// <summary>
        /// Entry i names the element written for Items[i], so both arrays must have the same length
        /// and order. For example, a refund line is a printRecItem object with the printRecRefund
        /// choice beside it. XmlIgnore keeps this array itself out of the XML.
        /// </summary>
        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public ItemsChoiceType[] ItemsElementName { get; set; }
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    [XmlRoot(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print", IsNullable = false)]
    public partial class printerFiscalReport
    {
        /// <summary>
        /// Each type here maps to exactly one element name, so no choice array is needed. An entry
        /// of an unlisted type makes serialization throw.
        /// </summary>
        [XmlElement("printXReport", typeof(printXReport))]
        [XmlElement("printZReport", typeof(printZReport))]
        public object[] Items { get; set; }
    }

    [XmlType(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print")]
    [XmlRoot(Namespace = "http://www.epson-pos.com/schemas/2011/03/epos-print", IsNullable = false)]
    public partial class printerNonFiscal
    {
        /// <summary>
        /// Uses the same one-type-per-name mapping as the report root, with entries written in
        /// array order.
        /// </summary>
        [XmlElement("beginNonFiscal", typeof(beginNonFiscal))]
        [XmlElement("endNonFiscal", typeof(endNonFiscal))]
        [XmlElement("printNormal", typeof(printNormal))]
        public object[] Items { get; set; }
    }
}
