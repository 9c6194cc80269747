namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public partial class auditfileCompanyLocationCashregisterCashtransactionPayment {
        
        private string paymentTypeField;
        
        private decimal paidAmntField;
        
        private string empIDField;
        
        private Currencycode curCodeField;
        
        private bool curCodeFieldSpecified;
        
        private decimal exchRtField;
        
        private bool exchRtFieldSpecified;

        private string paymentRefIDField;
        
        private string accIDField;
        
        /// <remarks/>
        public string paymentType {
            get {
                return this.paymentTypeField;
            }
            set {
                this.paymentTypeField = value;
            }
        }
        
        /// <remarks/>
        public decimal paidAmnt {
            get {
                return this.paidAmntField;
            }
            set {
                this.paidAmntField = value;
            }
        }
        
        /// <remarks/>
        public string empID {
            get {
                return this.empIDField;
            }
            set {
                this.empIDField = value;
            }
        }
        
        /// <remarks/>
        public Currencycode curCode {
            get {
                return this.curCodeField;
            }
            set {
                this.curCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool curCodeSpecified {
            get {
                return this.curCodeFieldSpecified;
            }
            set {
                this.curCodeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public decimal exchRt {
            get {
                return this.exchRtField;
            }
            set {
                this.exchRtField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool exchRtSpecified {
            get {
                return this.exchRtFieldSpecified;
            }
            set {
                this.exchRtFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public string paymentRefID {
            get {
                return this.paymentRefIDField;
            }
            set {
                this.paymentRefIDField = value;
            }
        }
        
        /// <remarks/>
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
