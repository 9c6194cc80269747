namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:NO")]
    public partial class auditfileCompanyLocationCashregisterEventEventReportReportOtherCorr {
        
        private string otherCorrTypeField;
        
        private string otherCorrNumField;
        
        private decimal otherCorrAmntField;
        
        public string otherCorrType {
            get {
                return this.otherCorrTypeField;
            }
            set {
                this.otherCorrTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string otherCorrNum {
            get {
                return this.otherCorrNumField;
            }
            set {
                this.otherCorrNumField = value;
            }
        }
        
        public decimal otherCorrAmnt {
            get {
                return this.otherCorrAmntField;
            }
            set {
                this.otherCorrAmntField = value;
            }
        }
    }
}
