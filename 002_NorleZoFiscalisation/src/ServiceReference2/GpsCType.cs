namespace ServiceReference2
{
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public class GpsCType {
        
        private decimal axisXField;
        
        private decimal axisYField;
        
        [XmlAttribute()]
        public decimal AxisX {
            get {
                return this.axisXField;
            }
            set {
                this.axisXField = value;
            }
        }
        
        [XmlAttribute()]
        public decimal AxisY {
            get {
                return this.axisYField;
            }
            set {
                this.axisYField = value;
            }
        }
    }
}
