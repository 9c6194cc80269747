namespace ServiceReference2
{
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlInclude(typeof(RegisterReceiptResponseCType))]
    [XmlInclude(typeof(RegisterLocationResponseCType))]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public class ResponceCType {
        
        private HeaderResponseCType headerField;
        
        private WarningCType warningField;
        
        [XmlElement(Order=0)]
        public HeaderResponseCType Header {
            get {
                return this.headerField;
            }
            set {
                this.headerField = value;
            }
        }
        
        [XmlElement(Order=1)]
        public WarningCType Warning {
            get {
                return this.warningField;
            }
            set {
                this.warningField = value;
            }
        }
    }
}
