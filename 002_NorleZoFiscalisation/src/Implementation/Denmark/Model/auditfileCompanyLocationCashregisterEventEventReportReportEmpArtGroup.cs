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
    public partial class auditfileCompanyLocationCashregisterEventEventReportReportEmpArtGroup {
        
        private string empIDField;
        
        private string artGroupIDField;
        
        private decimal artGroupNumField;
        
        private decimal artGroupAmntField;
        
        private string accIDField;
        
        private string accDescField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string empID {
            get {
                return this.empIDField;
            }
            set {
                this.empIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string artGroupID {
            get {
                return this.artGroupIDField;
            }
            set {
                this.artGroupIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public decimal artGroupNum {
            get {
                return this.artGroupNumField;
            }
            set {
                this.artGroupNumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public decimal artGroupAmnt {
            get {
                return this.artGroupAmntField;
            }
            set {
                this.artGroupAmntField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string accID {
            get {
                return this.accIDField;
            }
            set {
                this.accIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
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
