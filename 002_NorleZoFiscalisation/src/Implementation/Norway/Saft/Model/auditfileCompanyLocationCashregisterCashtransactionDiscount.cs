namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public partial class auditfileCompanyLocationCashregisterCashtransactionDiscount {
        
        private string dscTpField;
        
        private decimal dscAmntField;
        
        private string empIDField;
        
        private string accIDField;
        
        public string dscTp {
            get {
                return this.dscTpField;
            }
            set {
                this.dscTpField = value;
            }
        }
        
        public decimal dscAmnt {
            get {
                return this.dscAmntField;
            }
            set {
                this.dscAmntField = value;
            }
        }
        
        public string empID {
            get {
                return this.empIDField;
            }
            set {
                this.empIDField = value;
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
    }
}
