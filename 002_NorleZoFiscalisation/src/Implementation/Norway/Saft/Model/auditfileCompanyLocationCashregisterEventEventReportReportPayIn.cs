namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public partial class auditfileCompanyLocationCashregisterEventEventReportReportPayIn {
        
        private string payInTypeField;
        
        private string payInNumField;
        
        private decimal payInAmntField;
        
        private string accIDField;
        
        private string accDescField;
        
        public string payInType {
            get {
                return this.payInTypeField;
            }
            set {
                this.payInTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string payInNum {
            get {
                return this.payInNumField;
            }
            set {
                this.payInNumField = value;
            }
        }
        
        public decimal payInAmnt {
            get {
                return this.payInAmntField;
            }
            set {
                this.payInAmntField = value;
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
