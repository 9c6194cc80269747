namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public partial class auditfileCompanyLocationCashregisterCashtransactionRounding {
        
        private decimal roundingAmntField;
        
        private bool roundingAmntFieldSpecified;
        
        private string accIDField;

        /// <remarks/>
        public decimal roundingAmnt {
            get {
                return this.roundingAmntField;
            }
            set {
                this.roundingAmntField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool roundingAmntSpecified {
            get {
                return this.roundingAmntFieldSpecified;
            }
            set {
                this.roundingAmntFieldSpecified = value;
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
