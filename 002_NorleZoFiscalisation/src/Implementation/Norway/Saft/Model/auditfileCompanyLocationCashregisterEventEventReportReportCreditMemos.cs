namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public partial class auditfileCompanyLocationCashregisterEventEventReportReportCreditMemos {
        
        private string creditMemosNumField;
        
        private decimal creditMemosAmntField;
        
        private string accIDField;
        
        private string accDescField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string creditMemosNum {
            get {
                return this.creditMemosNumField;
            }
            set {
                this.creditMemosNumField = value;
            }
        }
        
        public decimal creditMemosAmnt {
            get {
                return this.creditMemosAmntField;
            }
            set {
                this.creditMemosAmntField = value;
            }
        }
        
        public string accID {
            get {
                return this.accIDField;
            }
            set {
                this.accIDField = value;
            }
        }
        
        public string accDesc {
            get {
                return this.accDescField;
            }
            set {
                this.accDescField = value;
            }
        }
    }
}
