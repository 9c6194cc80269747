namespace NorleZo.Fiscalisation.Implementation.Denmark.Model
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public class auditfileCompanyLocationCashregisterCashtransactionCtLineVat {
        
        private string vatCodeField;
        
        private decimal vatPercField;
        
        private bool vatPercFieldSpecified;
        
        private decimal vatAmntField;
        
        private Debitcredittype vatAmntTpField;
        
        private bool vatAmntTpFieldSpecified;
        
        private decimal vatBasAmntField;
        
        private bool vatBasAmntFieldSpecified;
        
        private string accIDField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string vatCode {
            get {
                return this.vatCodeField;
            }
            set {
                this.vatCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public decimal vatPerc {
            get {
                return this.vatPercField;
            }
            set {
                this.vatPercField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vatPercSpecified {
            get {
                return this.vatPercFieldSpecified;
            }
            set {
                this.vatPercFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public decimal vatAmnt {
            get {
                return this.vatAmntField;
            }
            set {
                this.vatAmntField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public Debitcredittype vatAmntTp {
            get {
                return this.vatAmntTpField;
            }
            set {
                this.vatAmntTpField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vatAmntTpSpecified {
            get {
                return this.vatAmntTpFieldSpecified;
            }
            set {
                this.vatAmntTpFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public decimal vatBasAmnt {
            get {
                return this.vatBasAmntField;
            }
            set {
                this.vatBasAmntField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vatBasAmntSpecified {
            get {
                return this.vatBasAmntFieldSpecified;
            }
            set {
                this.vatBasAmntFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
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
