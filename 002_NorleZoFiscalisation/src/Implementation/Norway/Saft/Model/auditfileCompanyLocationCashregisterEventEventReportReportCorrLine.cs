namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyLocationCashregisterEventEventReportReportCorrLine
    {

        private string corrLineTypeField;

        private string corrLineNumField;

        private decimal corrLineAmntField;

        public string corrLineType
        {
            get
            {
                return this.corrLineTypeField;
            }
            set
            {
                this.corrLineTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string corrLineNum
        {
            get
            {
                return this.corrLineNumField;
            }
            set
            {
                this.corrLineNumField = value;
            }
        }

        public decimal corrLineAmnt
        {
            get
            {
                return this.corrLineAmntField;
            }
            set
            {
                this.corrLineAmntField = value;
            }
        }
    }
}
