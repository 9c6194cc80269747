namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyLocationCashregisterEventEventReportReportCashSaleVat
    {

        private string vatCodeField;

        private decimal vatPercField;

        private decimal cashSaleAmntField;

        private decimal vatAmntField;

        private Debitcredittype vatAmntTpField;

        private bool vatAmntTpFieldSpecified;

        private string accIDField;

        private string accDescField;

        public string vatCode
        {
            get
            {
                return this.vatCodeField;
            }
            set
            {
                this.vatCodeField = value;
            }
        }

        public decimal vatPerc
        {
            get
            {
                return this.vatPercField;
            }
            set
            {
                this.vatPercField = value;
            }
        }

        public decimal cashSaleAmnt
        {
            get
            {
                return this.cashSaleAmntField;
            }
            set
            {
                this.cashSaleAmntField = value;
            }
        }

        public decimal vatAmnt
        {
            get
            {
                return this.vatAmntField;
            }
            set
            {
                this.vatAmntField = value;
            }
        }

        public Debitcredittype vatAmntTp
        {
            get
            {
                return this.vatAmntTpField;
            }
            set
            {
                this.vatAmntTpField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vatAmntTpSpecified
        {
            get
            {
                return this.vatAmntTpFieldSpecified;
            }
            set
            {
                this.vatAmntTpFieldSpecified = value;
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
