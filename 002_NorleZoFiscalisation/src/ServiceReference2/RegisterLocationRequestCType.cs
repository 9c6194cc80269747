namespace ServiceReference2
{
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public class RegisterLocationRequestCType {
        
        private RegisterLocationRequestHeaderCType headerField;
        
        private CashRegisterLocationDataCType locationDataField;
        
        [XmlElement(Order=0)]
        public RegisterLocationRequestHeaderCType Header {
            get {
                return this.headerField;
            }
            set {
                this.headerField = value;
            }
        }
        
        [XmlElement(Order=1)]
        public CashRegisterLocationDataCType LocationData {
            get {
                return this.locationDataField;
            }
            set {
                this.locationDataField = value;
            }
        }
    }
}
