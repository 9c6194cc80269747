namespace NorleZo.Fiscalisation.Implementation.Denmark.Model
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLocationCashregisterCashtransactionCtLineSavings {
        
        private string savingsTypeField;
        
        private string savingsUnitsField;
        
        private string empIDField;
        
        private string accIDField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string savingsType {
            get {
                return this.savingsTypeField;
            }
            set {
                this.savingsTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=1)]
        public string savingsUnits {
            get {
                return this.savingsUnitsField;
            }
            set {
                this.savingsUnitsField = value;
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
