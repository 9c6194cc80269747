namespace ServiceReference2
{
    using System;
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [XmlType(Namespace="http://financnasprava.sk/ekasa/schema/v2")]
    public class CashRegisterLocationDataCType {
        
        private LocationDataCType locationField;
        
        private string dicField;
        
        private string icoField;
        
        private string cashRegisterCodeField;
        
        private System.DateTime createDateField;
        
        [XmlElement(Order=0)]
        public LocationDataCType Location {
            get {
                return this.locationField;
            }
            set {
                this.locationField = value;
            }
        }
        
        [XmlAttribute()]
        public string Dic {
            get {
                return this.dicField;
            }
            set {
                this.dicField = value;
            }
        }
        
        [XmlAttribute()]
        public string Ico {
            get {
                return this.icoField;
            }
            set {
                this.icoField = value;
            }
        }
        
        [XmlAttribute()]
        public string CashRegisterCode {
            get {
                return this.cashRegisterCodeField;
            }
            set {
                this.cashRegisterCodeField = value;
            }
        }
        
        [XmlAttribute()]
        public System.DateTime CreateDate {
            get {
                return this.createDateField;
            }
            set {
                this.createDateField = value;
            }
        }
    }
}
