namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyLocationCashregisterEventEventReportReportTotalCashSales
    {

        private decimal totalCashSaleAmntField;

        private string accIDField;

        private string accDescField;

        public decimal totalCashSaleAmnt
        {
            get
            {
                return this.totalCashSaleAmntField;
            }
            set
            {
                this.totalCashSaleAmntField = value;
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
