namespace ServiceReference2
{
    using System;
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlInclude(typeof(RegisterReceiptRequestHeaderCType))]
    [XmlInclude(typeof(RegisterLocationRequestHeaderCType))]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public class HeaderRequestCType {
        
        private string uuidField;
        
        private System.DateTime requestDateField;
        
        private uint sendingCountField;
        
        private string swIdField;
        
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
        public System.DateTime RequestDate {
            get {
                return this.requestDateField;
            }
            set {
                this.requestDateField = value;
            }
        }
        
        [XmlAttribute()]
        public uint SendingCount {
            get {
                return this.sendingCountField;
            }
            set {
                this.sendingCountField = value;
            }
        }
        
        [XmlAttribute()]
        public string SwId {
            get {
                return this.swIdField;
            }
            set {
                this.swIdField = value;
            }
        }
    }
}
