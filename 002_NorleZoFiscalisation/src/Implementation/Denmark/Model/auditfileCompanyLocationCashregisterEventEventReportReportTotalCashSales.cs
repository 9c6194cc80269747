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
    public partial class auditfileCompanyLocationCashregisterEventEventReportReportTotalCashSales {
        
        private decimal totalCashSaleAmntField;
        
        private string accIDField;
        
        private string accDescField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public decimal totalCashSaleAmnt {
            get {
                return this.totalCashSaleAmntField;
            }
            set {
                this.totalCashSaleAmntField = value;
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
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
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
