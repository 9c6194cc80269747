namespace ServiceReference2
{
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public class PKPCType {
        
        private PKPDigestType digestField;
        
        private PKPCipherType cipherField;
        
        private PKPEncodingType encodingField;
        
        private string[] textField;
        
        [XmlAttribute()]
        public PKPDigestType digest {
            get {
                return this.digestField;
            }
            set {
                this.digestField = value;
            }
        }
        
        [XmlAttribute()]
        public PKPCipherType cipher {
            get {
                return this.cipherField;
            }
            set {
                this.cipherField = value;
            }
        }
        
        [XmlAttribute()]
        public PKPEncodingType encoding {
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
