namespace NorleZo.Fiscalisation.Implementation.Croatia.Service.Production
{
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class RadnoVrijemeType {
        
        private RedovnoType[] redovnoField;
        
        private IznimkeType[] iznimkeField;
        
        [System.Xml.Serialization.XmlElementAttribute("Redovno", Order=0)]
        public RedovnoType[] Redovno {
            get {
                return this.redovnoField;
            }
            set {
                this.redovnoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Iznimke", Order=1)]
        public IznimkeType[] Iznimke {
            get {
                return this.iznimkeField;
            }
            set {
                this.iznimkeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class PoslovniProstorType {
        
        private string oibField;

        private string oznPosPrField;

        private object itemField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Oib {
            get {
                return this.oibField;
            }
            set {
                this.oibField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string OznPosPr {
            get {
                return this.oznPosPrField;
            }
            set {
                this.oznPosPrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("BrisanjeRadnogVremena", typeof(RadnoVrijemeBrisanjeType), Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("RadnoVrijeme", typeof(RadnoVrijemeType), Order=2)]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }
}
