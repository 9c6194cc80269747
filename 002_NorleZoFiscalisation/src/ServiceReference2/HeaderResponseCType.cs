namespace ServiceReference2
{
    using System;
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public class HeaderResponseCType {
        
        private string uuidField;
        
        private string requestUuidField;
        
        private System.DateTime processDateField;
        
        [XmlAttribute()]
        public string Uuid {
            get {
                return this.uuidField;
            }
            set {
                this.uuidField = value;
            }
        }
        
        [XmlAttribute()]
        public string RequestUuid {
            get {
                return this.requestUuidField;
            }
            set {
                this.requestUuidField = value;
            }
        }
        
        [XmlAttribute()]
        public System.DateTime ProcessDate {
            get {
                return this.processDateField;
            }
            set {
                this.processDateField = value;
            }
        }
    }
}
