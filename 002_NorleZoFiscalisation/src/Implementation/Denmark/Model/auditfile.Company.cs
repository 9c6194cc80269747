/*
 * An XML object model for a Danish SAF-T cash register audit file, read and written with
 * XmlSerializer. The root auditfile holds a header and a company. The company holds the master
 * data lists: addresses, customers and suppliers, ledger accounts, VAT codes, periods, employees,
 * articles, basics and locations. Every type is placed in the same DK namespace, so all serialized
 * elements share it. The three address classes expose identical members through ISaftAddress, so
 * one piece of code can fill any of them.
 */
using System;
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Denmark.Model
{
    /// <summary>
    /// XmlRoot makes auditfile the top-level element when this type is serialized. AnonymousType
    /// marks each class as an anonymous schema type rather than a named one.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    [XmlRoot(Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK", IsNullable = false)]
    public class auditfile
    {
        public auditfileHeader header { get; set; }
        public auditfileCompany company { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileHeaderAuditfileSenderPostalAddress : ISaftAddress
    {
        public string streetname { get; set; }
        public string number { get; set; }
        public string city { get; set; }
        public string postalCode { get; set; }
        public Countrycode country { get; set; }
        /// <summary>
        /// Under XmlSerializer's Specified convention, the country element is written only when
        /// countrySpecified is true. On reading, countrySpecified is set to true when the element
        /// was present. If it is left false, any country value is dropped from the output.
        /// </summary>
        [XmlIgnore] public bool countrySpecified { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompany
    {
        public string companyIdent { get; set; }
        public string companyName { get; set; }
        public Countrycode taxRegistrationCountry { get; set; }
        public string taxRegIdent { get; set; }
        /// <summary>
        /// XmlElement on an array writes each entry as its own streetAddress element directly
        /// inside company, with no wrapping element. A null array writes nothing.
        /// </summary>
        [XmlElement("streetAddress")] public auditfileCompanyStreetAddress[] streetAddress { get; set; }
        /// <summary>
        /// Postal addresses reuse the street address class, so they have the same members and
        /// follow the same Specified rule for country.
        /// </summary>
        [XmlElement("postalAddress")] public auditfileCompanyStreetAddress[] postalAddress { get; set; }
        /// <summary>
        /// An XmlArrayItem array is written inside a wrapper element named after the property (here
        /// customersSuppliers), with one customerSupplier child per entry. IsNullable false means a
        /// null entry is not written as a nil element.
        /// </summary>
        [XmlArrayItem("customerSupplier", IsNullable = false)] public auditfileCompanyCustomerSupplier[] customersSuppliers { get; set; }
        [XmlArrayItem("ledgerAccount", IsNullable = false)] public auditfileCompanyLedgerAccount[] generalLedger { get; set; }
        [XmlArrayItem("vatCodeDetail", IsNullable = false)] public auditfileCompanyVatCodeDetail[] vatCodeDetails { get; set; }
        [XmlArrayItem("period", IsNullable = false)] public auditfileCompanyPeriodsPeriod[] periods { get; set; }
        [XmlArrayItem("employee", IsNullable = false)] public auditfileCompanyEmployeesEmployee[] employees { get; set; }
        [XmlArrayItem("article", IsNullable = false)] public auditfileCompanyArticle[] articles { get; set; }
        [XmlArrayItem("basic", IsNullable = false)] public auditfileCompanyBasic[] basics { get; set; }
        /// <summary>
        /// Like the addresses, each location is repeated directly under company without a wrapper
        /// element.
        /// </summary>
        [XmlElement("location")] public auditfileCompanyLocation[] location { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyStreetAddress : ISaftAddress
    {
        public string streetname { get; set; }
        public string number { get; set; }
        public string city { get; set; }
        public string postalCode { get; set; }
        public Countrycode country { get; set; }
        [XmlIgnore] public bool countrySpecified { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyCustomerSupplier
    {
        public string custSupID { get; set; }
        public string custSupName { get; set; }
        public Custsuptype custSupType { get; set; }
        [XmlElement("streetAddress")] public auditfileCompanyCustomerSupplierStreetAddress[] streetAddress { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyCustomerSupplierStreetAddress : ISaftAddress
    {
        public string streetname { get; set; }
        public string number { get; set; }
        public string city { get; set; }
        public string postalCode { get; set; }
        public Countrycode country { get; set; }
        [XmlIgnore] public bool countrySpecified { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLedgerAccount
    {
        public string accID { get; set; }
        public string accDesc { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyVatCodeDetail
    {
        public string vatCode { get; set; }
        /// <summary>
        /// DataType date writes only the date part of the DateTime, so any time of day set here is
        /// not written.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime dateOfEntry { get; set; }
        public string vatDesc { get; set; }
        public string standardVatCode { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyPeriodsPeriod
    {
        /// <summary>
        /// The period number is held as a string but typed nonNegativeInteger in the XML, so the
        /// string itself must carry the digits.
        /// </summary>
        [XmlElement(DataType = "nonNegativeInteger")] public string periodNumber { get; set; }
        public string periodDesc { get; set; }
        [XmlElement(DataType = "date")] public DateTime startDatePeriod { get; set; }
        /// <summary>
        /// Each period boundary is split over two DateTime members. The date elements keep only the
        /// date part and the time elements keep only the time of day, so a start or end is rebuilt
        /// from its date and time pair.
        /// </summary>
        [XmlElement(DataType = "time")] public DateTime startTimePeriod { get; set; }
        [XmlElement(DataType = "date")] public DateTime endDatePeriod { get; set; }
        [XmlElement(DataType = "time")] public DateTime endTimePeriod { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyEmployeesEmployee
    {
        public string empID { get; set; }
        [XmlElement(DataType = "date")] public DateTime dateOfEntry { get; set; }
        public string firstName { get; set; }
        public string surName { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyArticle
    {
        public string artID { get; set; }
        [XmlElement(DataType = "date")] public DateTime dateOfEntry { get; set; }
        public string artGroupID { get; set; }
        public string artDesc { get; set; }
    }

    /// <summary>
    /// The address members the address classes of the file share, so one mapping fills any of them.
    /// </summary>
    public interface ISaftAddress
    {
        string streetname { get; set; }
        string number { get; set; }
        string city { get; set; }
        string postalCode { get; set; }
        Countrycode country { get; set; }
        bool countrySpecified { get; set; }
    }

    [XmlType(Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public enum Debitcredittype
    {
        C,
        D,
    }

    [XmlType(Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public enum Custsuptype
    {
        Customer,
        Supplier,
    }

    [XmlType(Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public enum Reporttypestring
    {
        /// <summary>
        /// XmlEnum sets the text written for each member. Zreport is written as "Z report", with a
        /// space, and that text is read back into Zreport.
        /// </summary>
        [XmlEnum("Z report")] Zreport,
        [XmlEnum("X report")] Xreport,
    }
}
