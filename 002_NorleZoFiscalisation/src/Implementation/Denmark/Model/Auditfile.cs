using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Denmark.Model
{
    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class auditfileHeader
    {
        [XmlElement(Order = 0)]
        public string fiscalYear { get; set; }

        [XmlElement(DataType = "date", Order = 1)]
        public DateTime startDate { get; set; }

        [XmlElement(DataType = "date", Order = 2)]
        public DateTime endDate { get; set; }

        [XmlElement(Order = 3)]
        public Currencycode curCode { get; set; }

        [XmlElement(DataType = "date", Order = 4)]
        public DateTime dateCreated { get; set; }

        [XmlElement(DataType = "time", Order = 5)]
        public DateTime timeCreated { get; set; }

        [XmlElement(Order = 6)]
        public string softwareDesc { get; set; }

        [XmlElement(Order = 7)]
        public string softwareVersion { get; set; }

        [XmlElement(Order = 8)]
        public string softwareCompanyName { get; set; }

        [XmlElement(Order = 9)]
        public string auditfileVersion { get; set; }

        [XmlElement(Order = 10)]
        public string headerComment { get; set; }

        [XmlIgnore()]
        public bool headerCommentSpecified
        {
            get
            {
                return !string.IsNullOrEmpty(headerComment);
            }
        }

        [XmlElement(Order = 11)]
        public string userID { get; set; }

        [XmlElement(Order = 12)]
        public auditfileHeaderAuditfileSender auditfileSender { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class auditfileHeaderAuditfileSender
    {
        [XmlElement(Order = 0)]
        public string companyIdent { get; set; }

        [XmlElement(Order = 1)]
        public string companyName { get; set; }

        [XmlElement(Order = 2)]
        public Countrycode taxRegistrationCountry { get; set; }

        [XmlElement(Order = 3)]
        public string taxRegIdent { get; set; }

        [XmlElement("streetAddress", Order = 4)]
        public auditfileHeaderAuditfileSenderStreetAddress[] streetAddress { get; set; }

        [XmlElement("postalAddress", Order = 5)]
        public auditfileHeaderAuditfileSenderPostalAddress[] postalAddress { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class auditfileHeaderAuditfileSenderStreetAddress
    {
        [XmlElement(Order = 0)]
        public string streetname { get; set; }

        [XmlElement(Order = 1)]
        public string number { get; set; }

        [XmlElement(Order = 2)]
        public string building { get; set; }

        [XmlElement(Order = 3)]
        public string additionalAddressDetails { get; set; }

        [XmlElement(Order = 4)]
        public string city { get; set; }

        [XmlElement(Order = 5)]
        public string postalCode { get; set; }

        [XmlElement(Order = 6)]
        public string region { get; set; }

        [XmlElement(Order = 7)]
        public Countrycode country { get; set; }
    }
}
