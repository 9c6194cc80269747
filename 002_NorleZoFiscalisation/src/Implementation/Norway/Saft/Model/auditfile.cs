namespace NorleZo.Fiscalisation.Implementation.Norway.Saft.Model
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:StandardAuditFile-Taxation-CashRegister:NO")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:StandardAuditFile-Taxation-CashRegister:NO", IsNullable=false)]
    public class auditfile {
        
        private auditfileHeader headerField;
        
        private auditfileCompany companyField;
        
        private string idField;
        
        public auditfileHeader header {
            get {
                return this.headerField;
            }
            set {
                this.headerField = value;
            }
        }
        
        public auditfileCompany company {
            get {
                return this.companyField;
            }
            set {
                this.companyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="ID")]
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }
}
