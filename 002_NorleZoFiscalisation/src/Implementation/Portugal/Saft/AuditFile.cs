/*
 * Models a Portuguese SAF-T audit file for XmlSerializer. AuditFile is the root element, and
 * Header, MasterFiles, GeneralLedgerEntries and SourceDocuments sit below it, each property
 * becoming a child element in the PT_1.04_01 namespace. Source documents come in four families:
 * sales invoices, movements of goods, working documents and payments. Each family has a container
 * with counts and totals, and its documents carry a status, lines and document totals. Enums fix
 * the codes written for types and statuses, while the ItemChoiceType enums, through
 * XmlChoiceIdentifier, decide which element name a single Item value is written under.
 */
using System;
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Portugal.Saft
{
    /// <summary>
    /// SAF-T (PT) 1.04_01 audit file; the schema classes below keep the schema's member order.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    [XmlRoot(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01", IsNullable = false)]
    public class AuditFile
    {
        public Header Header { get; set; }
        public AuditFileMasterFiles MasterFiles { get; set; }
        public GeneralLedgerEntries GeneralLedgerEntries { get; set; }
        public SourceDocuments SourceDocuments { get; set; }
    }

    /// <summary>
    /// XmlSerializer writes these members in declaration order. String properties left null are
    /// omitted, but the DateTime and enum properties are value types and are always written: an
    /// unset enum as its first member and an unset date as 0001-01-01.
    /// </summary>
    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class Header
    {
        public string AuditFileVersion { get; set; }
        public string CompanyID { get; set; }
        /// <summary>
        /// The number is held as a string while the element is typed xs:integer. This also allows
        /// values too large for a built-in integer type.
        /// </summary>
        [XmlElement(DataType = "integer")] public string TaxRegistrationNumber { get; set; }
        /// <summary>
        /// Always written, since an enum cannot be null. Left unset, it appears as C.
        /// </summary>
        public TaxAccountingBasis TaxAccountingBasis { get; set; }
        public string CompanyName { get; set; }
        public string BusinessName { get; set; }
        public AddressStructure CompanyAddress { get; set; }
        [XmlElement(DataType = "integer")] public string FiscalYear { get; set; }
        /// <summary>
        /// StartDate and EndDate are written as dates only. A value that carries a time of day
        /// loses that time in the output.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime StartDate { get; set; }
        [XmlElement(DataType = "date")] public DateTime EndDate { get; set; }
        public string CurrencyCode { get; set; }
        /// <summary>
        /// Written as a date only, unlike the SystemEntryDate fields further down, which keep their
        /// time.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime DateCreated { get; set; }
        public string TaxEntity { get; set; }
        public string ProductCompanyTaxID { get; set; }
        /// <summary>
        /// Typed nonNegativeInteger in the schema but held as a string, like the other numeric-text
        /// fields here.
        /// </summary>
        [XmlElement(DataType = "nonNegativeInteger")] public string SoftwareCertificateNumber { get; set; }
        public string ProductID { get; set; }
        public string ProductVersion { get; set; }
        public string HeaderComment { get; set; }
        public string Telephone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Website { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class AuditFileMasterFiles
    {
        /// <summary>
        /// GeneralLedgerAccounts is a single optional wrapper. Customer, Supplier and Product
        /// repeat directly inside MasterFiles, one element per array item.
        /// </summary>
        public GeneralLedgerAccounts GeneralLedgerAccounts { get; set; }
        [XmlElement("Customer")] public Customer[] Customer { get; set; }
        [XmlElement("Supplier")] public Supplier[] Supplier { get; set; }
        [XmlElement("Product")] public Product[] Product { get; set; }
        /// <summary>
        /// TaxTable wraps its entries: one TaxTable element holding a TaxTableEntry child per item,
        /// with null items not written as nil.
        /// </summary>
        [XmlArrayItem("TaxTableEntry", IsNullable = false)] public TaxTableEntry[] TaxTable { get; set; }
    }

    /// <summary>
    /// Has no members, so a non-null instance is written as an empty element and a null one is left
    /// out. The same holds for the other member-less classes below.
    /// </summary>
    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class GeneralLedgerAccounts
    {
    }

    /// <summary>
    /// Hangs directly off the root. Setting it adds an empty GeneralLedgerEntries element between
    /// MasterFiles and SourceDocuments.
    /// </summary>
    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class GeneralLedgerEntries
    {
    }

    /// <summary>
    /// Has the same members as CustomerAddressStructure but is a distinct type. Header, Supplier
    /// billing and ship-from use this one, while Customer and ShippingPointStructure use the other,
    /// so values cannot be assigned across the two.
    /// </summary>
    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class AddressStructure
    {
        public string BuildingNumber { get; set; }
        public string StreetName { get; set; }
        public string AddressDetail { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string Region { get; set; }
        public string Country { get; set; }
    }

    /// <summary>
    /// A separate type from AddressStructure with identical members. It is used for customer
    /// billing and ship-to addresses and for ShippingPointStructure.Address.
    /// </summary>
    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class CustomerAddressStructure
    {
        public string BuildingNumber { get; set; }
        public string StreetName { get; set; }
        public string AddressDetail { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string Region { get; set; }
        public string Country { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class Customer
    {
        public string CustomerID { get; set; }
        public string AccountID { get; set; }
        public string CustomerTaxID { get; set; }
        public string CompanyName { get; set; }
        public string Contact { get; set; }
        public CustomerAddressStructure BillingAddress { get; set; }
        /// <summary>
        /// Each array item becomes its own ShipToAddress element after BillingAddress, so a
        /// customer can list several or none.
        /// </summary>
        [XmlElement("ShipToAddress")] public CustomerAddressStructure[] ShipToAddress { get; set; }
        public string Telephone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Website { get; set; }
        /// <summary>
        /// An integer-typed string like the Header numbers. When null it is omitted, since nothing
        /// here sets a default.
        /// </summary>
        [XmlElement(DataType = "integer")] public string SelfBillingIndicator { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class Supplier
    {
        public string SupplierID { get; set; }
        public string AccountID { get; set; }
        public string SupplierTaxID { get; set; }
        public string CompanyName { get; set; }
        public string Contact { get; set; }
        public AddressStructure BillingAddress { get; set; }
        /// <summary>
        /// Repeated ShipFromAddress elements, one per item, using the non-customer address type.
        /// </summary>
        [XmlElement("ShipFromAddress")] public AddressStructure[] ShipFromAddress { get; set; }
        public string Telephone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Website { get; set; }
        [XmlElement(DataType = "integer")] public string SelfBillingIndicator { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class Product
    {
        /// <summary>
        /// Always written. An unset ProductType is written as P, the first member.
        /// </summary>
        public ProductType ProductType { get; set; }
        public string ProductCode { get; set; }
        public string ProductGroup { get; set; }
        public string ProductDescription { get; set; }
        public string ProductNumberCode { get; set; }
        /// <summary>
        /// A null reference omits CustomsDetails. A non-null one writes an empty element, because
        /// the class has no members.
        /// </summary>
        public CustomsDetails CustomsDetails { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class CustomsDetails
    {
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class TaxTableEntry
    {
        public TaxType TaxType { get; set; }
        public string TaxCountryRegion { get; set; }
        public string TaxCode { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// TaxExpirationDate is written only when TaxExpirationDateSpecified is true. Otherwise the
        /// serializer skips it even if the date is set.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime TaxExpirationDate { get; set; }
        [XmlIgnore] public bool TaxExpirationDateSpecified { get; set; }
        /// <summary>
        /// One decimal holds either a TaxAmount or a TaxPercentage, and ItemElementName picks the
        /// element name. For example, Item 23 with ItemElementName TaxPercentage writes a
        /// TaxPercentage element containing 23. Because the selector defaults to TaxAmount,
        /// forgetting to set it writes the value as an amount.
        /// </summary>
        [XmlElement("TaxAmount", typeof(decimal))] [XmlElement("TaxPercentage", typeof(decimal))] [XmlChoiceIdentifier("ItemElementName")] public decimal Item { get; set; }
        /// <summary>
        /// XmlIgnore keeps the selector itself out of the XML. On reading, the serializer sets it
        /// from the element name it found.
        /// </summary>
        [XmlIgnore] public ItemChoiceType ItemElementName { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocuments
    {
        /// <summary>
        /// Each of the four families is optional, and a null one is omitted. They are written in
        /// this order when present.
        /// </summary>
        public SourceDocumentsSalesInvoices SalesInvoices { get; set; }
        public SourceDocumentsMovementOfGoods MovementOfGoods { get; set; }
        public SourceDocumentsWorkingDocuments WorkingDocuments { get; set; }
        public SourceDocumentsPayments Payments { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsSalesInvoices
    {
        /// <summary>
        /// These classes hold no logic, so NumberOfEntries, TotalDebit and TotalCredit are written
        /// exactly as set. Nothing derives them from the Invoice array, and they must be filled to
        /// agree with it.
        /// </summary>
        [XmlElement(DataType = "nonNegativeInteger")] public string NumberOfEntries { get; set; }
        /// <summary>
        /// A decimal is always written, as 0 when unset, and in culture-invariant form with a point
        /// as decimal separator.
        /// </summary>
        public decimal TotalDebit { get; set; }
        public decimal TotalCredit { get; set; }
        [XmlElement("Invoice")] public SourceDocumentsSalesInvoicesInvoice[] Invoice { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsSalesInvoicesInvoice
    {
        public string InvoiceNo { get; set; }
        public string ATCUD { get; set; }
        /// <summary>
        /// DocumentStatus is a nested element written right after ATCUD. A null value omits it.
        /// </summary>
        public SourceDocumentsSalesInvoicesInvoiceDocumentStatus DocumentStatus { get; set; }
        public string Hash { get; set; }
        public string HashControl { get; set; }
        [XmlElement(DataType = "integer")] public string Period { get; set; }
        [XmlElement(DataType = "date")] public DateTime InvoiceDate { get; set; }
        public InvoiceType InvoiceType { get; set; }
        /// <summary>
        /// A nested element. Its three indicators are strings, so any left null are omitted.
        /// </summary>
        public SpecialRegimes SpecialRegimes { get; set; }
        public string SourceID { get; set; }
        public string EACCode { get; set; }
        /// <summary>
        /// With no DataType, this DateTime is written as a full date and time. The value's Kind
        /// decides whether a zone suffix is added: none for Unspecified, Z for Utc, an offset for
        /// Local.
        /// </summary>
        public DateTime SystemEntryDate { get; set; }
        /// <summary>
        /// Each array item becomes its own TransactionID element. A null or empty array writes
        /// none.
        /// </summary>
        [XmlElement("TransactionID")] public string[] TransactionID { get; set; }
        public string CustomerID { get; set; }
        public ShippingPointStructure ShipTo { get; set; }
        public ShippingPointStructure ShipFrom { get; set; }
        /// <summary>
        /// MovementEndTime and MovementStartTime are written only when their Specified flags are
        /// true. They are also written end time first, following the declaration order.
        /// </summary>
        public DateTime MovementEndTime { get; set; }
        [XmlIgnore] public bool MovementEndTimeSpecified { get; set; }
        public DateTime MovementStartTime { get; set; }
        [XmlIgnore] public bool MovementStartTimeSpecified { get; set; }
        /// <summary>
        /// One Line element per array item, in array order, between the shipping data and
        /// DocumentTotals.
        /// </summary>
        [XmlElement("Line")] public SourceDocumentsSalesInvoicesInvoiceLine[] Line { get; set; }
        public SourceDocumentsSalesInvoicesInvoiceDocumentTotals DocumentTotals { get; set; }
        [XmlElement("WithholdingTax")] public WithholdingTax[] WithholdingTax { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsSalesInvoicesInvoiceDocumentStatus
    {
        /// <summary>
        /// Always written. An unset status appears as N, the first member.
        /// </summary>
        public InvoiceStatus InvoiceStatus { get; set; }
        /// <summary>
        /// A full date and time, not date only, so the Kind rule from SystemEntryDate applies here
        /// too.
        /// </summary>
        public DateTime InvoiceStatusDate { get; set; }
        public string Reason { get; set; }
        public string SourceID { get; set; }
        /// <summary>
        /// Always written. An unset value appears as P.
        /// </summary>
        public SAFTPTSourceBilling SourceBilling { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsSalesInvoicesInvoiceLine
    {
        /// <summary>
        /// LineNumber is text typed as nonNegativeInteger. The class does not check that numbers
        /// are unique or in sequence.
        /// </summary>
        [XmlElement(DataType = "nonNegativeInteger")] public string LineNumber { get; set; }
        [XmlElement("OrderReferences")] public OrderReferences[] OrderReferences { get; set; }
        public string ProductCode { get; set; }
        public string ProductDescription { get; set; }
        public decimal Quantity { get; set; }
        public string UnitOfMeasure { get; set; }
        public decimal UnitPrice { get; set; }
        /// <summary>
        /// TaxBase is written only when TaxBaseSpecified is true, so setting the amount alone
        /// leaves it out.
        /// </summary>
        public decimal TaxBase { get; set; }
        [XmlIgnore] public bool TaxBaseSpecified { get; set; }
        /// <summary>
        /// Has no Specified flag, so it is always written, as 0001-01-01 when unset.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime TaxPointDate { get; set; }
        [XmlElement("References")] public References[] References { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// XmlArrayItem wraps the strings: one ProductSerialNumber element with a SerialNumber
        /// child per entry.
        /// </summary>
        [XmlArrayItem("SerialNumber", IsNullable = false)] public string[] ProductSerialNumber { get; set; }
        /// <summary>
        /// Holds the line amount under either CreditAmount or DebitAmount, chosen by
        /// ItemElementName. For example, Item 12.5 with DebitAmount writes a DebitAmount element
        /// containing 12.5. The selector defaults to CreditAmount when unset.
        /// </summary>
        [XmlElement("CreditAmount", typeof(decimal))] [XmlElement("DebitAmount", typeof(decimal))] [XmlChoiceIdentifier("ItemElementName")] public decimal Item { get; set; }
        [XmlIgnore] public ItemChoiceType2 ItemElementName { get; set; }
        public Tax Tax { get; set; }
        public string TaxExemptionReason { get; set; }
        public string TaxExemptionCode { get; set; }
        public decimal SettlementAmount { get; set; }
        /// <summary>
        /// When false, SettlementAmount is skipped on writing. On reading, it becomes true only if
        /// the element was present.
        /// </summary>
        [XmlIgnore] public bool SettlementAmountSpecified { get; set; }
        public CustomsInformation CustomsInformation { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsSalesInvoicesInvoiceDocumentTotals
    {
        /// <summary>
        /// The three totals are always written. Since nothing computes them, GrossTotal agrees with
        /// NetTotal plus TaxPayable only if the caller sets it so.
        /// </summary>
        public decimal TaxPayable { get; set; }
        public decimal NetTotal { get; set; }
        public decimal GrossTotal { get; set; }
        public Currency Currency { get; set; }
        /// <summary>
        /// Settlement and Payment repeat one element per item, after Currency. A null Currency
        /// omits that element.
        /// </summary>
        [XmlElement("Settlement")] public Settlement[] Settlement { get; set; }
        [XmlElement("Payment")] public PaymentMethod[] Payment { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsMovementOfGoods
    {
        /// <summary>
        /// The counter and total are written as set and are not derived from the StockMovement
        /// array.
        /// </summary>
        [XmlElement(DataType = "nonNegativeInteger")] public string NumberOfMovementLines { get; set; }
        public decimal TotalQuantityIssued { get; set; }
        [XmlElement("StockMovement")] public SourceDocumentsMovementOfGoodsStockMovement[] StockMovement { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsMovementOfGoodsStockMovement
    {
        public string DocumentNumber { get; set; }
        public string ATCUD { get; set; }
        public SourceDocumentsMovementOfGoodsStockMovementDocumentStatus DocumentStatus { get; set; }
        public string Hash { get; set; }
        public string HashControl { get; set; }
        [XmlElement(DataType = "integer")] public string Period { get; set; }
        [XmlElement(DataType = "date")] public DateTime MovementDate { get; set; }
        /// <summary>
        /// Always written. An unset value appears as GR.
        /// </summary>
        public MovementType MovementType { get; set; }
        public DateTime SystemEntryDate { get; set; }
        public string TransactionID { get; set; }
        /// <summary>
        /// Unlike the amount choices, Item here is a string: a null Item writes neither CustomerID
        /// nor SupplierID. Otherwise ItemElementName, which defaults to CustomerID, picks which
        /// one.
        /// </summary>
        [XmlElement("CustomerID", typeof(string))] [XmlElement("SupplierID", typeof(string))] [XmlChoiceIdentifier("ItemElementName")] public string Item { get; set; }
        [XmlIgnore] public ItemChoiceType4 ItemElementName { get; set; }
        public string SourceID { get; set; }
        public string EACCode { get; set; }
        public string MovementComments { get; set; }
        public ShippingPointStructure ShipTo { get; set; }
        public ShippingPointStructure ShipFrom { get; set; }
        /// <summary>
        /// Written only when MovementEndTimeSpecified is true. This family has no start-time
        /// counterpart.
        /// </summary>
        public DateTime MovementEndTime { get; set; }
        [XmlIgnore] public bool MovementEndTimeSpecified { get; set; }
        public string ATDocCodeID { get; set; }
        /// <summary>
        /// One Line element per movement line, placed after ATDocCodeID.
        /// </summary>
        [XmlElement("Line")] public SourceDocumentsMovementOfGoodsStockMovementLine[] Line { get; set; }
        public SourceDocumentsMovementOfGoodsStockMovementDocumentTotals DocumentTotals { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsMovementOfGoodsStockMovementDocumentStatus
    {
        public MovementStatus MovementStatus { get; set; }
        public DateTime MovementStatusDate { get; set; }
        public string Reason { get; set; }
        public string SourceID { get; set; }
        public SAFTPTSourceBilling SourceBilling { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsMovementOfGoodsStockMovementLine
    {
        [XmlElement(DataType = "nonNegativeInteger")] public string LineNumber { get; set; }
        [XmlElement("OrderReferences")] public OrderReferences[] OrderReferences { get; set; }
        public string ProductCode { get; set; }
        public string ProductDescription { get; set; }
        public decimal Quantity { get; set; }
        public string UnitOfMeasure { get; set; }
        public decimal UnitPrice { get; set; }
        public string Description { get; set; }
        [XmlArrayItem("SerialNumber", IsNullable = false)] public string[] ProductSerialNumber { get; set; }
        /// <summary>
        /// Same CreditAmount or DebitAmount choice as invoice lines, with its own selector enum
        /// ItemChoiceType5 defaulting to CreditAmount.
        /// </summary>
        [XmlElement("CreditAmount", typeof(decimal))] [XmlElement("DebitAmount", typeof(decimal))] [XmlChoiceIdentifier("ItemElementName")] public decimal Item { get; set; }
        [XmlIgnore] public ItemChoiceType5 ItemElementName { get; set; }
        /// <summary>
        /// Uses MovementTax, which writes a plain TaxPercentage with no amount choice, instead of
        /// Tax.
        /// </summary>
        public MovementTax Tax { get; set; }
        public string TaxExemptionReason { get; set; }
        public string TaxExemptionCode { get; set; }
        public decimal SettlementAmount { get; set; }
        [XmlIgnore] public bool SettlementAmountSpecified { get; set; }
        public CustomsInformation CustomsInformation { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsMovementOfGoodsStockMovementDocumentTotals
    {
        public decimal TaxPayable { get; set; }
        public decimal NetTotal { get; set; }
        public decimal GrossTotal { get; set; }
        public Currency Currency { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsWorkingDocuments
    {
        /// <summary>
        /// Counts and totals are written as set and must be kept in step with WorkDocument by the
        /// code filling them.
        /// </summary>
        [XmlElement(DataType = "nonNegativeInteger")] public string NumberOfEntries { get; set; }
        public decimal TotalDebit { get; set; }
        public decimal TotalCredit { get; set; }
        [XmlElement("WorkDocument")] public SourceDocumentsWorkingDocumentsWorkDocument[] WorkDocument { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsWorkingDocumentsWorkDocument
    {
        public string DocumentNumber { get; set; }
        public string ATCUD { get; set; }
        public SourceDocumentsWorkingDocumentsWorkDocumentDocumentStatus DocumentStatus { get; set; }
        public string Hash { get; set; }
        public string HashControl { get; set; }
        [XmlElement(DataType = "integer")] public string Period { get; set; }
        [XmlElement(DataType = "date")] public DateTime WorkDate { get; set; }
        /// <summary>
        /// Always written. An unset value appears as CM, the first member.
        /// </summary>
        public WorkType WorkType { get; set; }
        public string SourceID { get; set; }
        public string EACCode { get; set; }
        public DateTime SystemEntryDate { get; set; }
        public string TransactionID { get; set; }
        public string CustomerID { get; set; }
        /// <summary>
        /// One Line element per working-document line, followed by DocumentTotals.
        /// </summary>
        [XmlElement("Line")] public SourceDocumentsWorkingDocumentsWorkDocumentLine[] Line { get; set; }
        public SourceDocumentsWorkingDocumentsWorkDocumentDocumentTotals DocumentTotals { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsWorkingDocumentsWorkDocumentDocumentStatus
    {
        /// <summary>
        /// Always written. An unset value appears as N.
        /// </summary>
        public WorkStatus WorkStatus { get; set; }
        public DateTime WorkStatusDate { get; set; }
        public string Reason { get; set; }
        public string SourceID { get; set; }
        public SAFTPTSourceBilling SourceBilling { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsWorkingDocumentsWorkDocumentLine
    {
        [XmlElement(DataType = "nonNegativeInteger")] public string LineNumber { get; set; }
        [XmlElement("OrderReferences")] public OrderReferences[] OrderReferences { get; set; }
        public string ProductCode { get; set; }
        public string ProductDescription { get; set; }
        public decimal Quantity { get; set; }
        public string UnitOfMeasure { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal TaxBase { get; set; }
        [XmlIgnore] public bool TaxBaseSpecified { get; set; }
        [XmlElement(DataType = "date")] public DateTime TaxPointDate { get; set; }
        [XmlElement("References")] public References[] References { get; set; }
        public string Description { get; set; }
        [XmlArrayItem("SerialNumber", IsNullable = false)] public string[] ProductSerialNumber { get; set; }
        /// <summary>
        /// CreditAmount or DebitAmount chosen through ItemChoiceType6. The selector defaults to
        /// CreditAmount.
        /// </summary>
        [XmlElement("CreditAmount", typeof(decimal))] [XmlElement("DebitAmount", typeof(decimal))] [XmlChoiceIdentifier("ItemElementName")] public decimal Item { get; set; }
        [XmlIgnore] public ItemChoiceType6 ItemElementName { get; set; }
        public Tax Tax { get; set; }
        public string TaxExemptionReason { get; set; }
        public string TaxExemptionCode { get; set; }
        public decimal SettlementAmount { get; set; }
        [XmlIgnore] public bool SettlementAmountSpecified { get; set; }
        public CustomsInformation CustomsInformation { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsWorkingDocumentsWorkDocumentDocumentTotals
    {
        public decimal TaxPayable { get; set; }
        public decimal NetTotal { get; set; }
        public decimal GrossTotal { get; set; }
        public Currency Currency { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsPayments
    {
        [XmlElement(DataType = "nonNegativeInteger")] public string NumberOfEntries { get; set; }
        public decimal TotalDebit { get; set; }
        public decimal TotalCredit { get; set; }
        /// <summary>
        /// Each Payment element repeats directly inside the Payments container, after the three
        /// totals.
        /// </summary>
        [XmlElement("Payment")] public SourceDocumentsPaymentsPayment[] Payment { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsPaymentsPayment
    {
        public string PaymentRefNo { get; set; }
        public string ATCUD { get; set; }
        [XmlElement(DataType = "integer")] public string Period { get; set; }
        public string TransactionID { get; set; }
        [XmlElement(DataType = "date")] public DateTime TransactionDate { get; set; }
        /// <summary>
        /// Always written. An unset value appears as RC.
        /// </summary>
        public SAFTPTPaymentType PaymentType { get; set; }
        public string Description { get; set; }
        public string SystemID { get; set; }
        /// <summary>
        /// In payments, DocumentStatus follows SystemID, unlike the other families, where it comes
        /// right after ATCUD.
        /// </summary>
        public SourceDocumentsPaymentsPaymentDocumentStatus DocumentStatus { get; set; }
        /// <summary>
        /// One PaymentMethod element per item, written before SourceID. The same PaymentMethod type
        /// is also used in invoice document totals.
        /// </summary>
        [XmlElement("PaymentMethod")] public PaymentMethod[] PaymentMethod { get; set; }
        public string SourceID { get; set; }
        public DateTime SystemEntryDate { get; set; }
        public string CustomerID { get; set; }
        [XmlElement("Line")] public SourceDocumentsPaymentsPaymentLine[] Line { get; set; }
        public SourceDocumentsPaymentsPaymentDocumentTotals DocumentTotals { get; set; }
        [XmlElement("WithholdingTax")] public WithholdingTax[] WithholdingTax { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsPaymentsPaymentDocumentStatus
    {
        /// <summary>
        /// Always written. An unset value appears as N.
        /// </summary>
        public PaymentStatus PaymentStatus { get; set; }
        public DateTime PaymentStatusDate { get; set; }
        public string Reason { get; set; }
        public string SourceID { get; set; }
        /// <summary>
        /// Uses SAFTPTSourcePayment instead of SAFTPTSourceBilling. It is always written, as P when
        /// unset.
        /// </summary>
        public SAFTPTSourcePayment SourcePayment { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsPaymentsPaymentLine
    {
        [XmlElement(DataType = "nonNegativeInteger")] public string LineNumber { get; set; }
        /// <summary>
        /// One SourceDocumentID element per referenced document. Each is written before the line's
        /// SettlementAmount.
        /// </summary>
        [XmlElement("SourceDocumentID")] public SourceDocumentsPaymentsPaymentLineSourceDocumentID[] SourceDocumentID { get; set; }
        /// <summary>
        /// Here SettlementAmount precedes the amount choice, the reverse of the other line types.
        /// It is written only when SettlementAmountSpecified is true.
        /// </summary>
        public decimal SettlementAmount { get; set; }
        [XmlIgnore] public bool SettlementAmountSpecified { get; set; }
        /// <summary>
        /// CreditAmount or DebitAmount chosen through ItemChoiceType7. The selector defaults to
        /// CreditAmount.
        /// </summary>
        [XmlElement("CreditAmount", typeof(decimal))] [XmlElement("DebitAmount", typeof(decimal))] [XmlChoiceIdentifier("ItemElementName")] public decimal Item { get; set; }
        [XmlIgnore] public ItemChoiceType7 ItemElementName { get; set; }
        /// <summary>
        /// Uses PaymentTax, which offers the same TaxAmount or TaxPercentage choice as Tax with its
        /// own selector.
        /// </summary>
        public PaymentTax Tax { get; set; }
        public string TaxExemptionReason { get; set; }
        public string TaxExemptionCode { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsPaymentsPaymentLineSourceDocumentID
    {
        public string OriginatingON { get; set; }
        [XmlElement(DataType = "date")] public DateTime InvoiceDate { get; set; }
        public string Description { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsPaymentsPaymentDocumentTotals
    {
        public decimal TaxPayable { get; set; }
        public decimal NetTotal { get; set; }
        public decimal GrossTotal { get; set; }
        /// <summary>
        /// A single nested Settlement element, unlike the repeated Settlement array in invoice
        /// totals. A null value omits it.
        /// </summary>
        public SourceDocumentsPaymentsPaymentDocumentTotalsSettlement Settlement { get; set; }
        public Currency Currency { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SourceDocumentsPaymentsPaymentDocumentTotalsSettlement
    {
        public decimal SettlementAmount { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class Tax
    {
        /// <summary>
        /// Always written. An unset value appears as IVA.
        /// </summary>
        public TaxType TaxType { get; set; }
        public string TaxCountryRegion { get; set; }
        public string TaxCode { get; set; }
        /// <summary>
        /// Either TaxAmount or TaxPercentage, chosen by ItemChoiceType3. The selector defaults to
        /// TaxAmount.
        /// </summary>
        [XmlElement("TaxAmount", typeof(decimal))] [XmlElement("TaxPercentage", typeof(decimal))] [XmlChoiceIdentifier("ItemElementName")] public decimal Item { get; set; }
        [XmlIgnore] public ItemChoiceType3 ItemElementName { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class PaymentTax
    {
        public TaxType TaxType { get; set; }
        public string TaxCountryRegion { get; set; }
        public string TaxCode { get; set; }
        [XmlElement("TaxAmount", typeof(decimal))] [XmlElement("TaxPercentage", typeof(decimal))] [XmlChoiceIdentifier("ItemElementName")] public decimal Item { get; set; }
        /// <summary>
        /// Selector for the payment tax choice. It defaults to TaxAmount.
        /// </summary>
        [XmlIgnore] public ItemChoiceType8 ItemElementName { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class MovementTax
    {
        /// <summary>
        /// A narrower enum than TaxType, allowing only IVA and NS, so IS cannot be written for a
        /// movement.
        /// </summary>
        public SAFTPTMovementTaxType TaxType { get; set; }
        public string TaxCountryRegion { get; set; }
        public string TaxCode { get; set; }
        /// <summary>
        /// A plain decimal, always written, as 0 when unset.
        /// </summary>
        public decimal TaxPercentage { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class Currency
    {
        public string CurrencyCode { get; set; }
        /// <summary>
        /// Once a Currency object is set, all three members are written. CurrencyAmount and
        /// ExchangeRate show 0 unless they were filled.
        /// </summary>
        public decimal CurrencyAmount { get; set; }
        public decimal ExchangeRate { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class PaymentMethod
    {
        public PaymentMechanism PaymentMechanism { get; set; }
        /// <summary>
        /// When false, PaymentMechanism is omitted. Without it, an unset mechanism would be written
        /// as CC.
        /// </summary>
        [XmlIgnore] public bool PaymentMechanismSpecified { get; set; }
        public decimal PaymentAmount { get; set; }
        /// <summary>
        /// PaymentDate has no Specified flag, so it is always written, as date only.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime PaymentDate { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class Settlement
    {
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class SpecialRegimes
    {
        /// <summary>
        /// The three indicators are integer-typed strings, written in this order. Any left null are
        /// omitted.
        /// </summary>
        [XmlElement(DataType = "integer")] public string SelfBillingIndicator { get; set; }
        [XmlElement(DataType = "integer")] public string CashVATSchemeIndicator { get; set; }
        [XmlElement(DataType = "integer")] public string ThirdPartiesBillingIndicator { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class ShippingPointStructure
    {
        /// <summary>
        /// DeliveryID, WarehouseID and LocationID each repeat one element per item. DeliveryDate is
        /// written only when DeliveryDateSpecified is true.
        /// </summary>
        [XmlElement("DeliveryID")] public string[] DeliveryID { get; set; }
        [XmlElement(DataType = "date")] public DateTime DeliveryDate { get; set; }
        [XmlIgnore] public bool DeliveryDateSpecified { get; set; }
        [XmlElement("WarehouseID")] public string[] WarehouseID { get; set; }
        [XmlElement("LocationID")] public string[] LocationID { get; set; }
        /// <summary>
        /// Uses the customer address type for both ShipTo and ShipFrom.
        /// </summary>
        public CustomerAddressStructure Address { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class References
    {
        /// <summary>
        /// Both strings are optional, and a null one is omitted.
        /// </summary>
        public string Reference { get; set; }
        public string Reason { get; set; }
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class OrderReferences
    {
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class WithholdingTax
    {
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public class CustomsInformation
    {
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum TaxAccountingBasis
    {
        /// <summary>
        /// Each member name is written verbatim as the element text. Reading any other code makes
        /// the serializer throw.
        /// </summary>
        C, E, F, I, P, R, S, T,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum ProductType
    {
        P, S, O, E, I,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum TaxType
    {
        IVA, IS, NS,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum InvoiceType
    {
        FT, FS, FR, ND, NC,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum InvoiceStatus
    {
        N, S, A, R, F,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum MovementType
    {
        GR, GT, GA, GC, GD,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum MovementStatus
    {
        N, T, A, F, R,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum WorkType
    {
        CM, CC, FC, FO, NE, OU, OR, PF, DC, RP, RE, CS, LD, RA,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum WorkStatus
    {
        N, A, F,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum SAFTPTPaymentType
    {
        RC, RG,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum PaymentStatus
    {
        N, A,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum SAFTPTSourceBilling
    {
        /// <summary>
        /// Same members as SAFTPTSourcePayment but a separate type, so values must be converted
        /// between the two.
        /// </summary>
        P, I, M,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum SAFTPTSourcePayment
    {
        P, I, M,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum SAFTPTMovementTaxType
    {
        IVA, NS,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01")]
    public enum PaymentMechanism
    {
        CC, CD, CH, CI, CO, CS, DE, LC, MB, NU, OU, PR, TB, TR,
    }

    /// <summary>
    /// IncludeInSchema false keeps this enum out of generated schemas; it only picks element names.
    /// Its member names must match the XmlElement names on the Item it selects, or the choice
    /// cannot be resolved.
    /// </summary>
    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        TaxAmount, TaxPercentage,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01", IncludeInSchema = false)]
    public enum ItemChoiceType2
    {
        /// <summary>
        /// Selector for invoice line amounts. Each line type uses its own enum with the same two
        /// names.
        /// </summary>
        CreditAmount, DebitAmount,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01", IncludeInSchema = false)]
    public enum ItemChoiceType4
    {
        /// <summary>
        /// Member names match the two XmlElement names on the stock movement's Item.
        /// </summary>
        CustomerID, SupplierID,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01", IncludeInSchema = false)]
    public enum ItemChoiceType5
    {
        CreditAmount, DebitAmount,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01", IncludeInSchema = false)]
    public enum ItemChoiceType6
    {
        CreditAmount, DebitAmount,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01", IncludeInSchema = false)]
    public enum ItemChoiceType7
    {
        CreditAmount, DebitAmount,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01", IncludeInSchema = false)]
    public enum ItemChoiceType3
    {
        TaxAmount, TaxPercentage,
    }

    [XmlType(Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01", IncludeInSchema = false)]
    public enum ItemChoiceType8
    {
        TaxAmount, TaxPercentage,
    }

    /// <summary>
    /// Currency codes the Portuguese header is written with.
    /// </summary>
    public static class CurrencyPT
    {
        /// <summary>
        /// Being const, this value can be used where a compile-time constant is required, such as
        /// attribute arguments or switch case labels.
        /// </summary>
        public const string EUR = "EUR";
    }
}
