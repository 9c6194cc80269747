namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyLocationCashregisterEventEventReportReportEmpArtGroup
    {

        private string empIDField;

        private string artGroupIDField;

        private decimal artGroupNumField;

        private decimal artGroupAmntField;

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

        public string artGroupID
        {
            get
            {
                return this.artGroupIDField;
            }
            set
            {
                this.artGroupIDField = value;
            }
        }

        public decimal artGroupNum
        {
            get
            {
                return this.artGroupNumField;
            }
            set
            {
                this.artGroupNumField = value;
            }
        }

        public decimal artGroupAmnt
        {
            get
            {
                return this.artGroupAmntField;
            }
            set
            {
                this.artGroupAmntField = value;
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
