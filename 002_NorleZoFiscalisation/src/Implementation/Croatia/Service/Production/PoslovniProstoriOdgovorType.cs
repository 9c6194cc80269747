namespace NorleZo.Fiscalisation.Implementation.Croatia.Service.Production
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class PoslovniProstoriOdgovorType {
        
        private PoslovnicaOdgovorType[] poslovnicaOdgovorField;
        
        [System.Xml.Serialization.XmlElementAttribute("PoslovnicaOdgovor", Order=0)]
        public PoslovnicaOdgovorType[] PoslovnicaOdgovor {
            get {
                return this.poslovnicaOdgovorField;
            }
            set {
                this.poslovnicaOdgovorField = value;
            }
        }
    }
}
