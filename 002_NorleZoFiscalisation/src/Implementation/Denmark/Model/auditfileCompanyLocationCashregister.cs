namespace NorleZo.Fiscalisation.Implementation.Denmark.Model {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public partial class auditfileCompanyLocationCashregister {
        
        private string registerIDField;
        
        private string regDescField;
        
        private auditfileCompanyLocationCashregisterEvent[] eventField;
        
        private auditfileCompanyLocationCashregisterCashtransaction[] cashtransactionField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string registerID {
            get {
                return this.registerIDField;
            }
            set {
                this.registerIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string regDesc {
            get {
                return this.regDescField;
            }
            set {
                this.regDescField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("event", Order=2)]
        public auditfileCompanyLocationCashregisterEvent[] @event {
            get {
                return this.eventField;
            }
            set {
                this.eventField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("cashtransaction", Order=3)]
        public auditfileCompanyLocationCashregisterCashtransaction[] cashtransaction {
            get {
                return this.cashtransactionField;
            }
            set {
                this.cashtransactionField = value;
            }
        }
    }
}
