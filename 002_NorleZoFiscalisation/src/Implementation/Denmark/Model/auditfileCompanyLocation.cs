namespace NorleZo.Fiscalisation.Implementation.Denmark.Model {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public partial class auditfileCompanyLocation {
        
        private string nameField;
        
        private auditfileCompanyLocationStreetAddress[] streetAddressField;
        
        private auditfileCompanyLocationCashregister[] cashregisterField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("streetAddress", Order=1)]
        public auditfileCompanyLocationStreetAddress[] streetAddress {
            get {
                return this.streetAddressField;
            }
            set {
                this.streetAddressField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("cashregister", Order=2)]
        public auditfileCompanyLocationCashregister[] cashregister {
            get {
                return this.cashregisterField;
            }
            set {
                this.cashregisterField = value;
            }
        }
    }
}
