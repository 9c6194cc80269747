namespace NorleZo.Fiscalisation.Implementation.Denmark.Model
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLocationCashregisterCashtransactionRounding {
        
        private decimal roundingAmntField;
        
        private bool roundingAmntFieldSpecified;
        
        private string accIDField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public decimal roundingAmnt {
            get {
                return this.roundingAmntField;
            }
            set {
                this.roundingAmntField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool roundingAmntSpecified {
            get {
                return this.roundingAmntFieldSpecified;
            }
            set {
                this.roundingAmntFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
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
