namespace ServiceReference2
{
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public class OKPCType {
        
        private OKPDigestType digestField;
        
        private OKPEncodingType encodingField;
        
        private string[] textField;
        
        [XmlAttribute()]
        public OKPDigestType digest {
            get {
                return this.digestField;
            }
            set {
                this.digestField = value;
            }
        }
        
        [XmlAttribute()]
        public OKPEncodingType encoding {
            get {
                return this.encodingField;
            }
            set {
                this.encodingField = value;
            }
        }
        
        [XmlText()]
        public string[] Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
    }
}
