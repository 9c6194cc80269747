namespace ServiceReference2
{
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public class RegisterReceiptResponseCType : ResponceCType {
        
        private ResponseReceiptDataCType receiptDataField;
        
        [XmlElement(Order=0)]
        public ResponseReceiptDataCType ReceiptData {
            get {
                return this.receiptDataField;
            }
            set {
                this.receiptDataField = value;
            }
        }
    }
}
