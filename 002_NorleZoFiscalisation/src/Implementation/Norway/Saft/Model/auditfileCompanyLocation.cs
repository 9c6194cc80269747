namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyLocation
    {

        private string nameField;

        private auditfileCompanyLocationStreetAddress streetAddressField;

        private auditfileCompanyLocationCashregister[] cashregisterField;

        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        public auditfileCompanyLocationStreetAddress streetAddress {
            get {
                return this.streetAddressField;
            }
            set {
                this.streetAddressField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("cashregister")]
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
