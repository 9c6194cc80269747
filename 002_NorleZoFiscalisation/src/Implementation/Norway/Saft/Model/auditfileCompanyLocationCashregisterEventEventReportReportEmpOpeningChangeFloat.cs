namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyLocationCashregisterEventEventReportReportEmpOpeningChangeFloat
    {

        private string empIDField;

        private decimal openingChangeFloatAmntField;

        private string accIDField;

        private string accDescField;

        public string empID
        {
            get
            {
                return this.empIDField;
            }
            set
            {
                this.empIDField = value;
            }
        }

        public decimal openingChangeFloatAmnt
        {
            get
            {
                return this.openingChangeFloatAmntField;
            }
            set
            {
                this.openingChangeFloatAmntField = value;
            }
        }

        public string accID
        {
            get
            {
                return this.accIDField;
            }
            set
            {
                this.accIDField = value;
            }
        }

        public string accDesc
        {
            get
            {
                return this.accDescField;
            }
            set
            {
                this.accDescField = value;
            }
        }
    }
}
