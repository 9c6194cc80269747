/*
 * Describes the header and company parts of a Norwegian cash-register SAF-T audit file as plain
 * classes for XmlSerializer. The serializer turns each public property into a child element of the
 * same name in the urn:StandardAuditFile-Taxation-CashRegister:NO namespace. The company class
 * nests the address, ledger, VAT code, employee, article, basic and location data, either as
 * repeated elements or as wrapped lists. The two enums fix the text written for report types and
 * for debit and credit markers.
 */
using System;
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model
{
    /// <summary>
    /// AnonymousType makes this an unnamed type in the schema. Its elements are written in property
    /// declaration order, so moving a property moves its element in the output.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileHeader
    {
        public string fiscalYear { get; set; }
        /// <summary>
        /// DataType date writes only the calendar date and drops the time part. The time of
        /// creation travels separately, as text, in timeCreated.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime startDate { get; set; }
        [XmlElement(DataType = "date")] public DateTime endDate { get; set; }
        public Currencycode curCode { get; set; }
        [XmlElement(DataType = "date")] public DateTime dateCreated { get; set; }
        public string timeCreated { get; set; }
        public string softwareDesc { get; set; }
        public string softwareVersion { get; set; }
        public string softwareCompanyName { get; set; }
        public string auditfileVersion { get; set; }
        public string headerComment { get; set; }
        public string userID { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompany
    {
        public string companyIdent { get; set; }
        public string companyName { get; set; }
        public Countrycode taxRegistrationCountry { get; set; }
        /// <summary>
        /// XmlSerializer links this flag to taxRegistrationCountry by its name. While it is false,
        /// that element is left out even if it holds a value; on reading, it is set to true only
        /// when the element is present.
        /// </summary>
        [XmlIgnore] public bool taxRegistrationCountrySpecified { get; set; }
        public string taxRegIdent { get; set; }
        /// <summary>
        /// XmlElement on an array writes one streetAddress element per item directly inside the
        /// company element, with no wrapper. A null array writes none.
        /// </summary>
        [XmlElement("streetAddress")] public auditfileCompanyStreetAddress[] streetAddress { get; set; }
        [XmlElement("postalAddress")] public auditfileCompanyPostalAddress[] postalAddress { get; set; }
        /// <summary>
        /// XmlArrayItem wraps the items instead: one generalLedger element holding a ledgerAccount
        /// child per entry. IsNullable false means null entries are not written as nil elements.
        /// </summary>
        [XmlArrayItem("ledgerAccount", IsNullable = false)] public auditfileCompanyLedgerAccount[] generalLedger { get; set; }
        [XmlArrayItem("vatCodeDetail", IsNullable = false)] public auditfileCompanyVatCodeDetail[] vatCodeDetails { get; set; }
        [XmlArrayItem("employee", IsNullable = false)] public auditfileCompanyEmployee[] employees { get; set; }
        [XmlArrayItem("article", IsNullable = false)] public auditfileCompanyArticle[] articles { get; set; }
        [XmlArrayItem("basic", IsNullable = false)] public auditfileCompanyBasic[] basics { get; set; }
        [XmlElement("location")] public auditfileCompanyLocation[] location { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyStreetAddress
    {
        public string streetname { get; set; }
        public string number { get; set; }
        public string city { get; set; }
        public string postalCode { get; set; }
        public string region { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyPostalAddress
    {
        public string streetname { get; set; }
        public string number { get; set; }
        public string city { get; set; }
        public string postalCode { get; set; }
        public string region { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyLedgerAccount
    {
        public string accID { get; set; }
        public string accDesc { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyVatCodeDetail
    {
        public string vatCode { get; set; }
        [XmlElement(DataType = "date")] public DateTime dateOfEntry { get; set; }
        public string vatDesc { get; set; }
        public string standardVatCode { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyEmployee
    {
        public string empID { get; set; }
        [XmlElement(DataType = "date")] public DateTime dateOfEntry { get; set; }
        public string timeOfEntry { get; set; }
        public string firstName { get; set; }
        public string surName { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyArticle
    {
        public string artID { get; set; }
        [XmlElement(DataType = "date")] public DateTime dateOfEntry { get; set; }
        public string artGroupID { get; set; }
        public string artDesc { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyBasic
    {
        public string basicType { get; set; }
        public string basicID { get; set; }
        public string predefinedBasicID { get; set; }
        public string basicDesc { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public enum auditfileCompanyLocationCashregisterEventEventReportReportType
    {
        /// <summary>
        /// XmlEnum sets the text used for each member, so Z is written as "Z report". Reading maps
        /// only those exact strings back to Z and X.
        /// </summary>
        [XmlEnum("Z report")] Z,
        [XmlEnum("X report")] X,
    }

    [XmlType(Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public enum Debitcredittype
    {
        /// <summary>
        /// Members are written under their own names, C or D. An unset Debitcredittype field holds
        /// C, the first member, and is written that way.
        /// </summary>
        C,
        D,
    }
}
