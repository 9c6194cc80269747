namespace NorleZo.Fiscalisation.Implementation.Denmark.Model {
    using System;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.ComponentModel;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public partial class auditfileCompanyLocationCashregisterEventEventReportReportPayment {
        
        private string paymentTypeField;
        
        private string paymentNumField;
        
        private decimal paymentAmntField;
        
        private string accIDField;
        
        private string accDescField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string paymentType {
            get {
                return this.paymentTypeField;
            }
            set {
                this.paymentTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger", Order=1)]
        public string paymentNum {
            get {
                return this.paymentNumField;
            }
            set {
                this.paymentNumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public decimal paymentAmnt {
            get {
                return this.paymentAmntField;
            }
            set {
                this.paymentAmntField = value;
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
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string accDesc {
            get {
                return this.accDescField;
            }
            set {
                this.accDescField = value;
            }
        }
    }
}
