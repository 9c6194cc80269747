namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public partial class auditfileCompanyLocationCashregisterEventEventReportReportPayOut {
        
        private string payOutTypeField;
        
        private string payOutNumField;
        
        private decimal payOutAmntField;
        
        private string accIDField;
        
        private string accDescField;
        
        public string payOutType {
            get {
                return this.payOutTypeField;
            }
            set {
                this.payOutTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string payOutNum {
            get {
                return this.payOutNumField;
            }
            set {
                this.payOutNumField = value;
            }
        }
        
        public decimal payOutAmnt {
            get {
                return this.payOutAmntField;
            }
            set {
                this.payOutAmntField = value;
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
