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
    public partial class auditfileCompanyBasic {
        
        private string basicTypeField;
        
        private string basicIDField;
        
        private string predefinedBasicIDField;
        
        private string basicDescField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string basicType {
            get {
                return this.basicTypeField;
            }
            set {
                this.basicTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string basicID {
            get {
                return this.basicIDField;
            }
            set {
                this.basicIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string predefinedBasicID {
            get {
                return this.predefinedBasicIDField;
            }
            set {
                this.predefinedBasicIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string basicDesc {
            get {
                return this.basicDescField;
            }
            set {
                this.basicDescField = value;
            }
        }
    }
}
