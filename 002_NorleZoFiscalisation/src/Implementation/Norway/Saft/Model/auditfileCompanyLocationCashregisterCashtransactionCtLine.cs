namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public partial class auditfileCompanyLocationCashregisterCashtransactionCtLine {
        
        private string nrField;
        
        private string lineIDField;
        
        private string lineTypeField;
        
        private string artGroupIDField;
        
        private string artIDField;
        
        private decimal qntField;
        
        private bool qntFieldSpecified;
        
        private decimal lineAmntInField;
        
        private decimal lineAmntExField;
        
        private Debitcredittype amntTpField;
        
        private decimal ppuField;
        
        private bool ppuFieldSpecified;
        
        private decimal costPriceField;
        
        private bool costPriceFieldSpecified;
        
        private string costIDField;
        
        private string costObjIDField;
        
        private string projIDField;
        
        private string empIDField;
        
        private string lineAmntInAccIDField;
        
        private string cashTransLineDescrField;
        
        private System.DateTime lineDateField;
        
        private bool lineDateFieldSpecified;
        
        private System.DateTime lineTimeField;
        
        private bool lineTimeFieldSpecified;
        
        private auditfileCompanyLocationCashregisterCashtransactionCtLineVat vatField;
        
        private auditfileCompanyLocationCashregisterCashtransactionCtLineSavings[] savingsField;
        
        private auditfileCompanyLocationCashregisterCashtransactionCtLineDiscount[] discountField;
        
        private auditfileCompanyLocationCashregisterCashtransactionCtLineRaise[] raiseField;
        
        public string nr {
            get {
                return this.nrField;
            }
            set {
                this.nrField = value;
            }
        }
        
        public string lineID {
            get {
                return this.lineIDField;
            }
            set {
                this.lineIDField = value;
            }
        }
        
        public string lineType {
            get {
                return this.lineTypeField;
            }
            set {
                this.lineTypeField = value;
            }
        }
        
        public string artGroupID {
            get {
                return this.artGroupIDField;
            }
            set {
                this.artGroupIDField = value;
            }
        }
        
        public string artID {
            get {
                return this.artIDField;
            }
            set {
                this.artIDField = value;
            }
        }
        
        public decimal qnt {
            get {
                return this.qntField;
            }
            set {
                this.qntField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool qntSpecified {
            get {
                return this.qntFieldSpecified;
            }
            set {
                this.qntFieldSpecified = value;
            }
        }
        
        public decimal lineAmntIn {
            get {
                return this.lineAmntInField;
            }
            set {
                this.lineAmntInField = value;
            }
        }
        
        public decimal lineAmntEx {
            get {
                return this.lineAmntExField;
            }
            set {
                this.lineAmntExField = value;
            }
        }
        
        public Debitcredittype amntTp {
            get {
                return this.amntTpField;
            }
            set {
                this.amntTpField = value;
            }
        }
        
        public decimal ppu {
            get {
                return this.ppuField;
            }
            set {
                this.ppuField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ppuSpecified {
            get {
                return this.ppuFieldSpecified;
            }
            set {
                this.ppuFieldSpecified = value;
            }
        }
        
        public decimal costPrice {
            get {
                return this.costPriceField;
            }
            set {
                this.costPriceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool costPriceSpecified {
            get {
                return this.costPriceFieldSpecified;
            }
            set {
                this.costPriceFieldSpecified = value;
            }
        }
        
        public string costID {
            get {
                return this.costIDField;
            }
            set {
                this.costIDField = value;
            }
        }
        
        public string costObjID {
            get {
                return this.costObjIDField;
            }
            set {
                this.costObjIDField = value;
            }
        }
        
        public string projID {
            get {
                return this.projIDField;
            }
            set {
                this.projIDField = value;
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
        
        public string lineAmntInAccID {
            get {
                return this.lineAmntInAccIDField;
            }
            set {
                this.lineAmntInAccIDField = value;
            }
        }
        
        public string cashTransLineDescr {
            get {
                return this.cashTransLineDescrField;
            }
            set {
                this.cashTransLineDescrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime lineDate {
            get {
                return this.lineDateField;
            }
            set {
                this.lineDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool lineDateSpecified {
            get {
                return this.lineDateFieldSpecified;
            }
            set {
                this.lineDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="time")]
        public System.DateTime lineTime {
            get {
                return this.lineTimeField;
            }
            set {
                this.lineTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool lineTimeSpecified {
            get {
                return this.lineTimeFieldSpecified;
            }
            set {
                this.lineTimeFieldSpecified = value;
            }
        }
        
        public auditfileCompanyLocationCashregisterCashtransactionCtLineVat vat {
            get {
                return this.vatField;
            }
            set {
                this.vatField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("savings")]
        public auditfileCompanyLocationCashregisterCashtransactionCtLineSavings[] savings {
            get {
                return this.savingsField;
            }
            set {
                this.savingsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("discount")]
        public auditfileCompanyLocationCashregisterCashtransactionCtLineDiscount[] discount {
            get {
                return this.discountField;
            }
            set {
                this.discountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("raise")]
        public auditfileCompanyLocationCashregisterCashtransactionCtLineRaise[] raise {
            get {
                return this.raiseField;
            }
            set {
                this.raiseField = value;
            }
        }
    }
}
