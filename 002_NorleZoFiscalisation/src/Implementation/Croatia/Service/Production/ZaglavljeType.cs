namespace NorleZo.Fiscalisation.Implementation.Croatia.Service.Production {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ZaglavljeType : object {
        
        private string idPorukeField;
        
        private string datumVrijemeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string IdPoruke {
            get {
                return this.idPorukeField;
            }
            set {
                this.idPorukeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string DatumVrijeme {
            get {
                return this.datumVrijemeField;
            }
            set {
                this.datumVrijemeField = value;
            }
        }
    }
}
