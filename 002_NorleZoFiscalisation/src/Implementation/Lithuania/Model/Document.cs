/*
 * XmlSerializer classes for the i.EKA payload in the payments uploader namespace. A Document pairs
 * a header with one body object chosen by its type, and the nested classes hold amounts, tax
 * lines, payments and cash movements. Optional numbers use a bool flag with a Specified suffix and
 * XmlIgnore, and that flag decides whether the element is written at all. Hash, signature and code
 * fields are byte arrays written as Base64 text. Decimals and dates are formatted by XmlSerializer
 * in invariant form, not in the current culture.
 */
using System;
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.Model
{
    // i.EKA payload schema classes (namespace http://payments.uploader.ieka.vmi.lt/payload) that the
    // other files of this folder and the module name; only the elements the code reads or sets.

    /// <summary>
    /// One document of a package: its header and one of the document kinds as Item.
    /// </summary>
    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class Document
    {
        /// <summary>
        /// A null header is left out of the XML.
        /// </summary>
        public DocumentHeader documentHeader { get; set; }

        /// <summary>
        /// Each listed type has its own element name, so Item's runtime type decides the element;
        /// for example, a Receipt object is written as receipt. Null writes no body, and an
        /// unlisted type makes serialization throw.
        /// </summary>
        [XmlElement("fiscalDay", typeof(FiscalDay))]
        [XmlElement("receipt", typeof(Receipt))]
        [XmlElement("nonFiscalDocument", typeof(NonFiscalDocument))]
        [XmlElement("nonFiscalCollectionDocument", typeof(NonFiscalCollectionDocument))]
        [XmlElement("nonFiscalCancelationDocument", typeof(NonFiscalCancelationDocument))]
        [XmlElement("preOrderDocument", typeof(PreOrderDocument))]
        [XmlElement("nonFiscalReturnDocument", typeof(NonFiscalReturnDocument))]
        [XmlElement("nonFiscalFinancialDocument", typeof(NonFiscalFinancialDocument))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class DocumentHeader
    {
        public int documentNumber { get; set; }

        /// <summary>
        /// Written as xs:dateTime. The DateTime Kind decides the suffix: Utc adds Z, Local adds the
        /// offset and Unspecified adds none.
        /// </summary>
        public DateTime documentDateTime { get; set; }

        public SpecificDocumentTypeNumber specificDocumentTypeNumber { get; set; }

        public Location location { get; set; }

        /// <summary>
        /// This and the following byte arrays are written as Base64 text, and a null array drops
        /// its element.
        /// </summary>
        [XmlElement(DataType = "base64Binary")]
        public byte[] previousDocumentHash { get; set; }

        [XmlElement(DataType = "base64Binary")]
        public byte[] documentHash { get; set; }

        [XmlElement(DataType = "base64Binary")]
        public byte[] documentSignature { get; set; }

        [XmlElement(DataType = "base64Binary")]
        public byte[] documentInfoBlockCrypto { get; set; }

        [XmlElement(DataType = "base64Binary")]
        public byte[] documentCode { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class SpecificDocumentTypeNumber
    {
        /// <summary>
        /// Always written because it has no Specified flag, so 0 is sent if it is unset.
        /// </summary>
        public int fiscalDayNumber { get; set; }

        /// <summary>
        /// Written only when receiptNumberInFiscalDaySpecified is true; setting the number alone
        /// leaves it out. On reading, the serializer sets the flag when the element is present.
        /// </summary>
        public int receiptNumberInFiscalDay { get; set; }

        [XmlIgnore]
        public bool receiptNumberInFiscalDaySpecified { get; set; }

        /// <summary>
        /// Follows the same rule, controlled by nonFiscalDocumentNumberInFiscalDaySpecified.
        /// </summary>
        public int nonFiscalDocumentNumberInFiscalDay { get; set; }

        [XmlIgnore]
        public bool nonFiscalDocumentNumberInFiscalDaySpecified { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class Location
    {
        public string locationUID { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public enum Direction
    {
        /// <summary>
        /// Written by member name, as IN or OUT.
        /// </summary>
        IN,
        OUT,
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class Receipt
    {
        public DocumentFiscalAmounts documentFiscalAmounts { get; set; }

        /// <summary>
        /// XmlArrayItem wraps the entries in an otherCashCollectionOperations element with one
        /// otherCashCollectionOperation child per entry. A null array omits the wrapper.
        /// </summary>
        [XmlArrayItem("otherCashCollectionOperation", IsNullable = false)]
        public OtherCashCollectionOperation[] otherCashCollectionOperations { get; set; }

        public ReceiptPayments receiptPayments { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class DocumentFiscalAmounts
    {
        public SalesOperationData salesOperationData { get; set; }

        public DiscountsAdditions discountsAdditions { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class SalesOperationData
    {
        /// <summary>
        /// Decimals are written with a dot and no grouping regardless of culture; for example,
        /// 1234.5m becomes 1234.5.
        /// </summary>
        public decimal totalSalesAmount { get; set; }

        public decimal totalSalesTaxAmount { get; set; }

        [XmlArrayItem("salesOperationTaxDetail", IsNullable = false)]
        public SalesOperationTaxLine[] salesOperationTaxDetails { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class SalesOperationTaxLine
    {
        /// <summary>
        /// The rate is a string copied as-is, so its format is set by whoever fills it.
        /// </summary>
        public string taxRate { get; set; }

        public decimal salesAmountAfterTax { get; set; }

        /// <summary>
        /// A nullable value with no Specified flag, so null is written as an element marked xsi:nil
        /// rather than being dropped.
        /// </summary>
        public decimal? taxAmount { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class DiscountsAdditions
    {
        /// <summary>
        /// Always written. Each of the four totals below depends on its own Specified flag; for
        /// example, a discount amount of 2.00 set without totalSalesDiscountAmountSpecified = true
        /// does not appear.
        /// </summary>
        public decimal totalSalesAmountWithoutDiscountAddition { get; set; }

        public int totalSalesDiscountQuantity { get; set; }

        [XmlIgnore]
        public bool totalSalesDiscountQuantitySpecified { get; set; }

        public decimal totalSalesDiscountAmount { get; set; }

        [XmlIgnore]
        public bool totalSalesDiscountAmountSpecified { get; set; }

        public int totalSalesAdditionQuantity { get; set; }

        [XmlIgnore]
        public bool totalSalesAdditionQuantitySpecified { get; set; }

        public decimal totalSalesAdditionAmount { get; set; }

        [XmlIgnore]
        public bool totalSalesAdditionAmountSpecified { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class PaymentDetail
    {
        public string paymentType { get; set; }

        public decimal paidAmountNatCur { get; set; }

        public string paymentCurrency { get; set; }

        /// <summary>
        /// paidAmountPaymentCur and exchangeRate appear only when their flags are true, so a
        /// payment without them carries only the national-currency amount.
        /// </summary>
        public decimal paidAmountPaymentCur { get; set; }

        [XmlIgnore]
        public bool paidAmountPaymentCurSpecified { get; set; }

        public decimal exchangeRate { get; set; }

        [XmlIgnore]
        public bool exchangeRateSpecified { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class PayoutDetail
    {
        public string payoutType { get; set; }

        public decimal payoutAmountNatCur { get; set; }

        public string payoutCurrency { get; set; }

        /// <summary>
        /// Uses the same Specified pattern as PaymentDetail, controlled by
        /// payoutAmountPaymentCurSpecified and exchangeRateSpecified.
        /// </summary>
        public decimal payoutAmountPaymentCur { get; set; }

        [XmlIgnore]
        public bool payoutAmountPaymentCurSpecified { get; set; }

        public decimal exchangeRate { get; set; }

        [XmlIgnore]
        public bool exchangeRateSpecified { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class Corrections
    {
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class NonFiscalDocument
    {
        public string operationName { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class NonFiscalCollectionDocument
    {
        public DocumentAmounts documentAmounts { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class DocumentAmounts
    {
        /// <summary>
        /// Three cash arrays, each wrapped in an element named after its property. Each item
        /// element takes the name given in XmlArrayItem.
        /// </summary>
        [XmlArrayItem("PICashDetailsBeforeOperation", IsNullable = false)]
        public PICashDetailsBeforeOperation[] PICashDetailsBeforeOperations { get; set; }

        [XmlArrayItem("PICashOperationDetail", IsNullable = false)]
        public PICashOperationDetail[] PICashOperationDetails { get; set; }

        [XmlArrayItem("PICashDetailsAfterOperation", IsNullable = false)]
        public PICashDetailsAfterOperation[] PICashDetailsAfterOperations { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class PICashDetailsBeforeOperation
    {
        public string cashCurrency { get; set; }

        public decimal initialCashAmount { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class PICashOperationDetail
    {
        /// <summary>
        /// Written as IN or OUT through the Direction enum.
        /// </summary>
        public Direction operationDirection { get; set; }

        public string cashCurrency { get; set; }

        public decimal operationCashAmount { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class PICashDetailsAfterOperation
    {
        public string cashCurrency { get; set; }

        public decimal finalCashAmount { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class NonFiscalCancelationDocument
    {
        public decimal canceledAmount { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class PreOrderDocument
    {
        public decimal preSaleAmount { get; set; }
    }

    [XmlType(Namespace = "http://payments.uploader.ieka.vmi.lt/payload")]
    public partial class NonFiscalReturnDocument
    {
        /// <summary>
        /// Uses the same element names as the matching members of Receipt.
        /// </summary>
        [XmlArrayItem("otherCashCollectionOperation", IsNullable = false)]
        public OtherCashCollectionOperation[] otherCashCollectionOperations { get; set; }

        public ReceiptPayments receiptPayments { get; set; }
    }
}
