namespace NorleZo.Fiscalisation.Implementation.Croatia.Service.Production
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class PoslovnicaType {
        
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
        
        [System.Xml.Serialization.XmlElementAttribute("Iznimka", typeof(IznimkeType), Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("Redovno", typeof(RedovnoType), Order=1)]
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
    public class IznimkeType {
        
        private string datumField;

        private object[] itemsField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Datum {
            get {
                return this.datumField;
            }
            set {
                this.datumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Dvokratno", typeof(DvokratnoIznimkeType), Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("Jednokratno", typeof(JednokratnoIznimkeType), Order=1)]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class DvokratnoIznimkeType {
        
        private DioDvokratnogType dioDvokratnogField;
        
        private string radnoVrijemeOdField;
        
        private string radnoVrijemeDoField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public DioDvokratnogType DioDvokratnog {
            get {
                return this.dioDvokratnogField;
            }
            set {
                this.dioDvokratnogField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string RadnoVrijemeOd {
            get {
                return this.radnoVrijemeOdField;
            }
            set {
                this.radnoVrijemeOdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string RadnoVrijemeDo {
            get {
                return this.radnoVrijemeDoField;
            }
            set {
                this.radnoVrijemeDoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class JednokratnoIznimkeType {
        
        private string radnoVrijemeOdField;
        
        private string radnoVrijemeDoField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string RadnoVrijemeOd {
            get {
                return this.radnoVrijemeOdField;
            }
            set {
                this.radnoVrijemeOdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string RadnoVrijemeDo {
            get {
                return this.radnoVrijemeDoField;
            }
            set {
                this.radnoVrijemeDoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class RedovnoType {
        
        private string datumOdField;

        private string datumDoField;

        private string napomenaField;

        private object[] itemsField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string DatumOd {
            get {
                return this.datumOdField;
            }
            set {
                this.datumOdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string DatumDo {
            get {
                return this.datumDoField;
            }
            set {
                this.datumDoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Napomena {
            get {
                return this.napomenaField;
            }
            set {
                this.napomenaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Dvokratno", typeof(DvokratnoType), Order=3)]
        [System.Xml.Serialization.XmlElementAttribute("Jednokratno", typeof(JednokratnoType), Order=3)]
        [System.Xml.Serialization.XmlElementAttribute("ParniNeparni", typeof(ParniNeparniType), Order=3)]
        [System.Xml.Serialization.XmlElementAttribute("PoDogovoru", typeof(PoDogovoruType), Order=3)]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class DvokratnoType {
        
        private DanUTjednuType danUTjednuField;
        
        private DioDvokratnogType dioDvokratnogField;
        
        private string radnoVrijemeOdField;
        
        private string radnoVrijemeDoField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public DanUTjednuType DanUTjednu {
            get {
                return this.danUTjednuField;
            }
            set {
                this.danUTjednuField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public DioDvokratnogType DioDvokratnog {
            get {
                return this.dioDvokratnogField;
            }
            set {
                this.dioDvokratnogField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string RadnoVrijemeOd {
            get {
                return this.radnoVrijemeOdField;
            }
            set {
                this.radnoVrijemeOdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string RadnoVrijemeDo {
            get {
                return this.radnoVrijemeDoField;
            }
            set {
                this.radnoVrijemeDoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class JednokratnoType {
        
        private DanUTjednuType danUTjednuField;
        
        private string radnoVrijemeOdField;
        
        private string radnoVrijemeDoField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public DanUTjednuType DanUTjednu {
            get {
                return this.danUTjednuField;
            }
            set {
                this.danUTjednuField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string RadnoVrijemeOd {
            get {
                return this.radnoVrijemeOdField;
            }
            set {
                this.radnoVrijemeOdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string RadnoVrijemeDo {
            get {
                return this.radnoVrijemeDoField;
            }
            set {
                this.radnoVrijemeDoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class ParniNeparniType {
        
        private DanUTjednuType danUTjednuField;
        
        private ParNeparType parNeparField;
        
        private string radnoVrijemeOdField;
        
        private string radnoVrijemeDoField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public DanUTjednuType DanUTjednu {
            get {
                return this.danUTjednuField;
            }
            set {
                this.danUTjednuField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public ParNeparType ParNepar {
            get {
                return this.parNeparField;
            }
            set {
                this.parNeparField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string RadnoVrijemeOd {
            get {
                return this.radnoVrijemeOdField;
            }
            set {
                this.radnoVrijemeOdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string RadnoVrijemeDo {
            get {
                return this.radnoVrijemeDoField;
            }
            set {
                this.radnoVrijemeDoField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class PoDogovoruType {
        
        private string redovnoPoDogovoruField;

        public PoDogovoruType() {
            this.redovnoPoDogovoruField = "DA";
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string RedovnoPoDogovoru {
            get {
                return this.redovnoPoDogovoruField;
            }
            set {
                this.redovnoPoDogovoruField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class RadnoVrijemeBrisanjeType {
        
        private RadnoVrijemeBrisanjeTypeRedovno[] redovnoField;
        
        private RadnoVrijemeBrisanjeTypeIznimke[] iznimkeField;
        
        [System.Xml.Serialization.XmlElementAttribute("Redovno", Order=0)]
        public RadnoVrijemeBrisanjeTypeRedovno[] Redovno {
            get {
                return this.redovnoField;
            }
            set {
                this.redovnoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Iznimke", Order=1)]
        public RadnoVrijemeBrisanjeTypeIznimke[] Iznimke {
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class RadnoVrijemeBrisanjeTypeRedovno {
        
        private string datumOdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string DatumOd {
            get {
                return this.datumOdField;
            }
            set {
                this.datumOdField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class RadnoVrijemeBrisanjeTypeIznimke {
        
        private string datumField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Datum {
            get {
                return this.datumField;
            }
            set {
                this.datumField = value;
            }
        }
    }
}
