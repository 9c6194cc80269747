/*
 * Defines the XML data types carried by the message contracts: the errors and results that replies
 * return, the DocumentContainer that a document request sends with its customer, items, free lines
 * and payments, and the enums these types use. XmlType maps each type into the service namespace,
 * and every property is written as an unqualified child element by the XmlSerializer.
 * Reference-type properties left null are omitted, while value-type ones are always written unless
 * a matching Specified flag turns them off.
 */
namespace NorleZo.Fiscalisation.Implementation.Hungary.AdeleServiceHungary {
    using System.Xml.Schema;
    using System.Xml.Serialization;

    [XmlType(Namespace="http://service.adelehu.bbox.hu/")]
    public partial class adeleError {
        /// <summary>
        /// Shared error type: documentResult, ledStateData and several replies nest it, and it
        /// exposes a single errorType value.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public errorType AdeleErrorType { get; set; }
    }

    [XmlType(Namespace="http://service.adelehu.bbox.hu/")]
    public partial class documentResult {
        /// <summary>
        /// Nested error of a document reply; AdeleResponse exposes the outer DocumentResponse,
        /// whose return field holds this result.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public adeleError Error { get; set; }
        /// <summary>
        /// Kept as text; a reply without this element leaves it null.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string DocumentID { get; set; }
    }

    [XmlType(Namespace="http://service.adelehu.bbox.hu/")]
    public partial class adeleInfo {
        /// <summary>
        /// Five separate doubles rather than an array, so each maps to its own element, VAT1
        /// through VAT5.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public double VAT1 { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public double VAT2 { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public double VAT3 { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public double VAT4 { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public double VAT5 { get; set; }
    }

    [XmlType(Namespace="http://service.adelehu.bbox.hu/")]
    public partial class closureData {
        /// <summary>
        /// Held as a string, so the reply's text is not parsed into a date here.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string ClosureDate { get; set; }
    }

    [XmlType(Namespace="http://service.adelehu.bbox.hu/")]
    public partial class ledStateData {
        /// <summary>
        /// Same error type as in documentResult, returned beside the LedState string.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public adeleError AdeleError { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string LedState { get; set; }
    }

    [XmlType(Namespace="http://service.adelehu.bbox.hu/")]
    public partial class DocumentContainer {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public documentType ReceiptType { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string Reason { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public customer CustomerData { get; set; }
        /// <summary>
        /// A bool with no Specified flag, so false is still written as an element.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool Cancelled { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string OriginalDocument { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string IssueDate { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public double Amount { get; set; }
        /// <summary>
        /// XmlElement on an array writes each item as its own Items element with no enclosing list
        /// element; a null or empty array writes none.
        /// </summary>
        [XmlElement("Items", Form=XmlSchemaForm.Unqualified)]
        public Item[] Items { get; set; }
        /// <summary>
        /// FreeLines and Payments are flattened in the same way as Items.
        /// </summary>
        [XmlElement("FreeLines", Form=XmlSchemaForm.Unqualified)]
        public FreeLine[] FreeLines { get; set; }
        /// <summary>
        /// Written only when TakeawaySpecified is true; with the flag false the element is dropped,
        /// whatever Takeaway holds.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool Takeaway { get; set; }
        /// <summary>
        /// XmlSerializer Specified pattern: it is not serialized itself, it decides whether
        /// Takeaway is written, and on reading it is set when the element appears.
        /// </summary>
        [XmlIgnore]
        public bool TakeawaySpecified { get; set; }
        [XmlElement("Payments", Form=XmlSchemaForm.Unqualified)]
        public payment[] Payments { get; set; }
        /// <summary>
        /// No Specified companion, so an unset value goes out as DateTime.MinValue.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public System.DateTime DocumentOpen { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public System.DateTime DocumentClose { get; set; }
        /// <summary>
        /// Controls DocumentClose in the same way TakeawaySpecified controls Takeaway.
        /// </summary>
        [XmlIgnore]
        public bool DocumentCloseSpecified { get; set; }
    }

    [XmlType(Namespace="http://service.adelehu.bbox.hu/")]
    public partial class customer {
        /// <summary>
        /// All customer fields are strings, so any left null are omitted from CustomerData.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string CustomerName { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string AddressPublicPlace { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string AddressPublicPlaceType { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string AddressHouseNumber { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string AddressZip { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string AddressCity { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string Taxid { get; set; }
    }

    [XmlType(Namespace="http://service.adelehu.bbox.hu/")]
    public partial class Item {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public itemTypes ItemType { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string ArticleNumber { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string ItemCode { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string Name { get; set; }
        /// <summary>
        /// Price, Quantity and Value are separate doubles; nothing in these types computes one from
        /// the others.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public double Price { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public double Quantity { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string QuantityUnit { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public double Value { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int VatRate { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string MainCategory { get; set; }
    }

    [XmlType(Namespace="http://service.adelehu.bbox.hu/")]
    public partial class payment {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public paymentType PaymentType { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string PaymentName { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string OtherName { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public double Amount { get; set; }
        /// <summary>
        /// Amount, PaymentRate and ConvertedAmount are independent doubles; no conversion happens
        /// in these types.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public double PaymentRate { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public double ConvertedAmount { get; set; }
    }

    [XmlType(Namespace="http://service.adelehu.bbox.hu/")]
    public partial class FreeLine {
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public freeLineTypes FreeLineType { get; set; }
        /// <summary>
        /// ItemIndex is a plain int with no Specified flag, so 0 is sent when it is unset.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int ItemIndex { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string FreeLineText { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public freeLineFormat FreeLineFormat { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public freeLineAlignment FreeLineAlignment { get; set; }
        /// <summary>
        /// Barcode and QR fields sit on every FreeLine; the value-type ones, such as BarcodeWidth,
        /// are written even on a text line.
        /// </summary>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string BarcodeData { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public barcodeTypes BarcodeType { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int BarcodeWidth { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int BarcodeHeight { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public barcodeHRIPositions BarcodeHRIPosition { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int BarcodeHRIFont { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public barcodeAlignments BarcodeAlignment { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int QRModel { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int QRSize { get; set; }
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int QRCorrectionLevel { get; set; }
    }

    [XmlType(Namespace="http://service.adelehu.bbox.hu/")]
    public partial class itemRow {
    }

    /// <summary>
    /// Enums are written as their member names, not their numbers: Bankcard goes out as the text
    /// Bankcard, and a reply holding a name not listed here fails to deserialize.
    /// </summary>
    [XmlType(Namespace="http://service.adelehu.bbox.hu/")]
    public enum paymentType {
        Cash,
        Bankcard,
        Other,
    }

    /// <summary>
    /// Only two members; renaming either changes the text that is sent.
    /// </summary>
    [XmlType(Namespace="http://service.adelehu.bbox.hu/")]
    public enum freeLineTypes {
        FreeLineText,
        Barcode,
    }

    /// <summary>
    /// Only one member, so each FreeLine sends None as its format.
    /// </summary>
    [XmlType(Namespace="http://service.adelehu.bbox.hu/")]
    public enum freeLineFormat {
        None,
    }

    /// <summary>
    /// Single member, so each FreeLine sends LeftAligned.
    /// </summary>
    [XmlType(Namespace="http://service.adelehu.bbox.hu/")]
    public enum freeLineAlignment {
        LeftAligned,
    }

    /// <summary>
    /// Single member, so each FreeLine sends Below as its position.
    /// </summary>
    [XmlType(Namespace="http://service.adelehu.bbox.hu/")]
    public enum barcodeHRIPositions {
        Below,
    }

    /// <summary>
    /// Single member, so each FreeLine sends Center as its barcode alignment.
    /// </summary>
    [XmlType(Namespace="http://service.adelehu.bbox.hu/")]
    public enum barcodeAlignments {
        Center,
    }
}
