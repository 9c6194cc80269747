namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public class auditfileCompanyLocationCashregisterEventEventReportReportPriceInquiry
    {

        private string priceInquiryGroupField;

        private string priceInquiryNumField;

        private decimal priceInquiryAmntField;

        public string priceInquiryGroup
        {
            get
            {
                return this.priceInquiryGroupField;
            }
            set
            {
                this.priceInquiryGroupField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string priceInquiryNum
        {
            get
            {
                return this.priceInquiryNumField;
            }
            set
            {
                this.priceInquiryNumField = value;
            }
        }

        public decimal priceInquiryAmnt
        {
            get
            {
                return this.priceInquiryAmntField;
            }
            set
            {
                this.priceInquiryAmntField = value;
            }
        }
    }
}
