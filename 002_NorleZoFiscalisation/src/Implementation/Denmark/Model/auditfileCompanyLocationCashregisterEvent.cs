namespace NorleZo.Fiscalisation.Implementation.Denmark.Model {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public partial class auditfileCompanyLocationCashregisterEvent {
        
        private string eventIDField;
        
        private string eventTypeField;
        
        private string transIDField;
        
        private string empIDField;
        
        private System.DateTime eventDateField;
        
        private System.DateTime eventTimeField;
        
        private string eventTextField;
        
        private auditfileCompanyLocationCashregisterEventEventReport eventReportField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string eventID {
            get {
                return this.eventIDField;
            }
            set {
                this.eventIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string eventType {
            get {
                return this.eventTypeField;
            }
            set {
                this.eventTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string transID {
            get {
                return this.transIDField;
            }
            set {
                this.transIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string empID {
            get {
                return this.empIDField;
            }
            set {
                this.empIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=4)]
        public System.DateTime eventDate {
            get {
                return this.eventDateField;
            }
            set {
                this.eventDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="time", Order=5)]
        public System.DateTime eventTime {
            get {
                return this.eventTimeField;
            }
            set {
                this.eventTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string eventText {
            get {
                return this.eventTextField;
            }
            set {
                this.eventTextField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public auditfileCompanyLocationCashregisterEventEventReport eventReport {
            get {
                return this.eventReportField;
            }
            set {
                this.eventReportField = value;
            }
        }
    }
}
