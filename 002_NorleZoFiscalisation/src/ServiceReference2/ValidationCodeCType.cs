namespace ServiceReference2
{
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public class ValidationCodeCType {
        
        private PKPCType pKPField;
        
        private OKPCType oKPField;
        
        [XmlElement(Order=0)]
        public PKPCType PKP {
            get {
                return this.pKPField;
            }
            set {
                this.pKPField = value;
            }
        }
        
        [XmlElement(Order=1)]
        public OKPCType OKP {
            get {
                return this.oKPField;
            }
            set {
                this.oKPField = value;
            }
        }
    }
}
