namespace NorleZo.Fiscalisation.Implementation.Croatia.Service.Production
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class PoslovnicaOdgovorType {
        
        private string oznPosPrField;

        private object itemField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string OznPosPr {
            get {
                return this.oznPosPrField;
            }
            set {
                this.oznPosPrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Greske", typeof(GreskeType), Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("PorukaOdgovora", typeof(PorukaOdgovoraType), Order=1)]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class GreskeType {
        
        private GreskaType[] greskaField;
        
        [System.Xml.Serialization.XmlElementAttribute("Greska", Order=0)]
        public GreskaType[] Greska {
            get {
                return this.greskaField;
            }
            set {
                this.greskaField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class GreskaType {
        
        private string sifraGreskeField;
        
        private string porukaGreskeField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string SifraGreske {
            get {
                return this.sifraGreskeField;
            }
            set {
                this.sifraGreskeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string PorukaGreske {
            get {
                return this.porukaGreskeField;
            }
            set {
                this.porukaGreskeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class PorukaOdgovoraType {
        
        private string sifraPorukeField;
        
        private string porukaField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string SifraPoruke {
            get {
                return this.sifraPorukeField;
            }
            set {
                this.sifraPorukeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Poruka {
            get {
                return this.porukaField;
            }
            set {
                this.porukaField = value;
            }
        }
    }
}
