namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyLocationCashregister
    {

        private string registerIDField;

        private string regDescField;

        private auditfileCompanyLocationCashregisterEvent[] eventField;

        private auditfileCompanyLocationCashregisterCashtransaction[] cashtransactionField;

        public string registerID
        {
            get
            {
                return this.registerIDField;
            }
            set
            {
                this.registerIDField = value;
            }
        }

        public string regDesc
        {
            get
            {
                return this.regDescField;
            }
            set
            {
                this.regDescField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("event")]
        public auditfileCompanyLocationCashregisterEvent[] @event
        {
            get
            {
                return this.eventField;
            }
            set
            {
                this.eventField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("cashtransaction")]
        public auditfileCompanyLocationCashregisterCashtransaction[] cashtransaction
        {
            get
            {
                return this.cashtransactionField;
            }
            set
            {
                this.cashtransactionField = value;
            }
        }
    }
}
