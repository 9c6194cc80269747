namespace NorleZo.Fiscalisation.Implementation.Denmark.Model
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLocationCashregisterCashtransactionCtLineRaise {
        
        private string raiseTypeField;
        
        private decimal raiseAmntField;
        
        private string empIDField;
        
        private string accIDField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string raiseType {
            get {
                return this.raiseTypeField;
            }
            set {
                this.raiseTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public decimal raiseAmnt {
            get {
                return this.raiseAmntField;
            }
            set {
                this.raiseAmntField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string empID {
            get {
                return this.empIDField;
            }
            set {
                this.empIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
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
