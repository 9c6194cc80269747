namespace ServiceReference2
{
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public class RegisterReceiptRequestCType {
        
        private RegisterReceiptRequestHeaderCType headerField;
        
        private ReceiptDataCType receiptDataField;
        
        private ValidationCodeCType validationCodeField;
        
        [XmlElement(Order=0)]
        public RegisterReceiptRequestHeaderCType Header {
            get {
                return this.headerField;
            }
            set {
                this.headerField = value;
            }
        }
        
        [XmlElement(Order=1)]
        public ReceiptDataCType ReceiptData {
            get {
                return this.receiptDataField;
            }
            set {
                this.receiptDataField = value;
            }
        }
        
        [XmlElement(Order=2)]
        public ValidationCodeCType ValidationCode {
            get {
                return this.validationCodeField;
            }
            set {
                this.validationCodeField = value;
            }
        }
    }
}
