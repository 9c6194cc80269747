namespace ServiceReference2
{
    using System.Diagnostics;
    using System.Xml.Serialization;

    // eKasa schema v2 (http://financnasprava.sk/ekasa/schema/v2) types the eKasa callers use, in the
    // style of the svcutil-generated files beside this one; only the members the code sets or reads.

    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public class ReceiptDataCType {

        [XmlArray(Order=0)]
        [XmlArrayItem("Item", IsNullable=false)]
        public ItemCType[] Items { get; set; }

        [XmlAttribute()]
        public string Dic { get; set; }

        [XmlAttribute()]
        public string IcDph { get; set; }

        [XmlAttribute()]
        public string Ico { get; set; }

        [XmlAttribute()]
        public string CashRegisterCode { get; set; }

        [XmlAttribute()]
        public ReceiptTypeType ReceiptType { get; set; }

        [XmlAttribute()]
        public string InvoiceNumber { get; set; }

        [XmlAttribute()]
        public uint ReceiptNumber { get; set; }

        [XmlAttribute()]
        public System.DateTimeOffset IssueDate { get; set; }

        [XmlAttribute()]
        public System.DateTimeOffset CreateDate { get; set; }

        [XmlAttribute()]
        public string CustomerId { get; set; }

        [XmlAttribute()]
        public CustomerIdTypeType CustomerIdType { get; set; }

        [XmlIgnore()]
        public bool CustomerIdTypeSpecified { get; set; }

        [XmlAttribute()]
        public decimal Amount { get; set; }

        [XmlAttribute()]
        public bool Paragon { get; set; }

        [XmlAttribute()]
        public uint ParagonNumber { get; set; }

        [XmlIgnore()]
        public bool ParagonNumberSpecified { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public enum ReceiptTypeType {
        PD,
        PP,
        UF,
        ND,
        VK,
        VY,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public enum CustomerIdTypeType {
        ICO,
        DIC,
        IC_DPH,
        INE,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public enum SellerIdTypeType {
        ICO,
        DIC,
        IC_DPH,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public enum ItemTypeType {
        K,
        V,
        VO,
        VP,
        Z,
        OZ,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public enum SpecialRegulationType {
        PDP,
        OOD,
        CK,
        PT,
        UD,
        ZPS,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public enum PKPDigestType {
        SHA256,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public enum PKPCipherType {
        RSA2048,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public enum PKPEncodingType {
        base64,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public enum OKPDigestType {
        SHA1,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public enum OKPEncodingType {
        base16,
    }

    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(AnonymousType=true, Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    [XmlRoot(Namespace="http://financnasprava.sk/ekasa/schema/v2", IsNullable=false)]
    public class RegisterReceiptResponse : RegisterReceiptResponseCType {
    }

    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(AnonymousType=true, Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    [XmlRoot(Namespace="http://financnasprava.sk/ekasa/schema/v2", IsNullable=false)]
    public class RegisterLocationRequest : RegisterLocationRequestCType {
    }

    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(AnonymousType=true, Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    [XmlRoot(Namespace="http://financnasprava.sk/ekasa/schema/v2", IsNullable=false)]
    public class RegisterLocationResponse : RegisterLocationResponseCType {
    }
}
