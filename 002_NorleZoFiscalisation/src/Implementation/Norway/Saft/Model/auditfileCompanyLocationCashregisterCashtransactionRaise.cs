namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public partial class auditfileCompanyLocationCashregisterCashtransactionRaise {
        
        private string raiseTypeField;
        
        private decimal raiseAmntField;
        
        private string empIDField;
        
        private string accIDField;
        
        public string raiseType {
            get {
                return this.raiseTypeField;
            }
            set {
                this.raiseTypeField = value;
            }
        }
        
        public decimal raiseAmnt {
            get {
                return this.raiseAmntField;
            }
            set {
                this.raiseAmntField = value;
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
