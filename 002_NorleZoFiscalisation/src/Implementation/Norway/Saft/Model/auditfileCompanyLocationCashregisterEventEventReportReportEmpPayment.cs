namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyLocationCashregisterEventEventReportReportEmpPayment
    {

        private string empIDField;

        private string paymentTypeField;

        private string paymentNumField;

        private decimal paymentAmntField;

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

        public string paymentType
        {
            get
            {
                return this.paymentTypeField;
            }
            set
            {
                this.paymentTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string paymentNum
        {
            get
            {
                return this.paymentNumField;
            }
            set
            {
                this.paymentNumField = value;
            }
        }

        public decimal paymentAmnt
        {
            get
            {
                return this.paymentAmntField;
            }
            set
            {
                this.paymentAmntField = value;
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
