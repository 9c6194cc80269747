namespace NorleZo.Fiscalisation.Implementation.Denmark.Model
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLocationCashregisterCashtransactionPayment {
        
        private string paymentTypeField;
        
        private decimal paidAmntField;
        
        private string empIDField;
        
        private Currencycode curCodeField;
        
        private bool curCodeFieldSpecified;
        
        private decimal exchRtField;
        
        private bool exchRtFieldSpecified;
        
        private string paymentRefIDField;
        
        private string accIDField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string paymentType {
            get {
                return this.paymentTypeField;
            }
            set {
                this.paymentTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public decimal paidAmnt {
            get {
                return this.paidAmntField;
            }
            set {
                this.paidAmntField = value;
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
        public Currencycode curCode {
            get {
                return this.curCodeField;
            }
            set {
                this.curCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool curCodeSpecified {
            get {
                return this.curCodeFieldSpecified;
            }
            set {
                this.curCodeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public decimal exchRt {
            get {
                return this.exchRtField;
            }
            set {
                this.exchRtField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool exchRtSpecified {
            get {
                return this.exchRtFieldSpecified;
            }
            set {
                this.exchRtFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string paymentRefID {
            get {
                return this.paymentRefIDField;
            }
            set {
                this.paymentRefIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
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
