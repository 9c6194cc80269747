namespace NorleZo.Fiscalisation.Implementation.Croatia.Service.Production
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class RacunPPType {
        
        private string oibField;
        
        private bool uSustPdvField;
        
        private string datVrijemeField;
        
        private OznakaSlijednostiType oznSlijedField;
        
        private BrojRacunaType brRacField;
        
        private PorezType[] pdvField;
        
        private PorezType[] pnpField;
        
        private PorezOstaloType[] ostaliPorField;
        
        private string iznosOslobPdvField;
        
        private string iznosMarzaField;
        
        private string iznosNePodlOporField;
        
        private NaknadaType[] naknadeField;
        
        private string iznosUkupnoField;
        
        private NacinPlacanjaType nacinPlacField;
        
        private string oibOperField;
        
        private string zastKodField;
        
        private bool nakDostField;
        
        private string paragonBrRacField;
        
        private string specNamjField;
        
        private string oibPrimateljaRacunaField;
        
        private NacinPlacanjaType promijenjeniNacinPlacField;
        
        private string promijenjeniOibPrimateljaRacunaField;
        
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
        public bool USustPdv {
            get {
                return this.uSustPdvField;
            }
            set {
                this.uSustPdvField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string DatVrijeme {
            get {
                return this.datVrijemeField;
            }
            set {
                this.datVrijemeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public OznakaSlijednostiType OznSlijed {
            get {
                return this.oznSlijedField;
            }
            set {
                this.oznSlijedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public BrojRacunaType BrRac {
            get {
                return this.brRacField;
            }
            set {
                this.brRacField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=5)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Porez", IsNullable=false)]
        public PorezType[] Pdv {
            get {
                return this.pdvField;
            }
            set {
                this.pdvField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=6)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Porez", IsNullable=false)]
        public PorezType[] Pnp {
            get {
                return this.pnpField;
            }
            set {
                this.pnpField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=7)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Porez", IsNullable=false)]
        public PorezOstaloType[] OstaliPor {
            get {
                return this.ostaliPorField;
            }
            set {
                this.ostaliPorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string IznosOslobPdv {
            get {
                return this.iznosOslobPdvField;
            }
            set {
                this.iznosOslobPdvField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string IznosMarza {
            get {
                return this.iznosMarzaField;
            }
            set {
                this.iznosMarzaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public string IznosNePodlOpor {
            get {
                return this.iznosNePodlOporField;
            }
            set {
                this.iznosNePodlOporField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=11)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Naknada", IsNullable=false)]
        public NaknadaType[] Naknade {
            get {
                return this.naknadeField;
            }
            set {
                this.naknadeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public string IznosUkupno {
            get {
                return this.iznosUkupnoField;
            }
            set {
                this.iznosUkupnoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public NacinPlacanjaType NacinPlac {
            get {
                return this.nacinPlacField;
            }
            set {
                this.nacinPlacField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public string OibOper {
            get {
                return this.oibOperField;
            }
            set {
                this.oibOperField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public string ZastKod {
            get {
                return this.zastKodField;
            }
            set {
                this.zastKodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public bool NakDost {
            get {
                return this.nakDostField;
            }
            set {
                this.nakDostField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public string ParagonBrRac {
            get {
                return this.paragonBrRacField;
            }
            set {
                this.paragonBrRacField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public string SpecNamj {
            get {
                return this.specNamjField;
            }
            set {
                this.specNamjField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public string OibPrimateljaRacuna {
            get {
                return this.oibPrimateljaRacunaField;
            }
            set {
                this.oibPrimateljaRacunaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public NacinPlacanjaType PromijenjeniNacinPlac {
            get {
                return this.promijenjeniNacinPlacField;
            }
            set {
                this.promijenjeniNacinPlacField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public string PromijenjeniOibPrimateljaRacuna {
            get {
                return this.promijenjeniOibPrimateljaRacunaField;
            }
            set {
                this.promijenjeniOibPrimateljaRacunaField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class BrojRacunaType {
        
        private string brOznRacField;
        
        private string oznPosPrField;
        
        private string oznNapUrField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string BrOznRac {
            get {
                return this.brOznRacField;
            }
            set {
                this.brOznRacField = value;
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
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string OznNapUr {
            get {
                return this.oznNapUrField;
            }
            set {
                this.oznNapUrField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class PorezType {
        
        private string stopaField;
        
        private string osnovicaField;
        
        private string iznosField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Stopa {
            get {
                return this.stopaField;
            }
            set {
                this.stopaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Osnovica {
            get {
                return this.osnovicaField;
            }
            set {
                this.osnovicaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Iznos {
            get {
                return this.iznosField;
            }
            set {
                this.iznosField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class PorezOstaloType {
        
        private string nazivField;

        private string stopaField;
        
        private string osnovicaField;
        
        private string iznosField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Naziv {
            get {
                return this.nazivField;
            }
            set {
                this.nazivField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Stopa {
            get {
                return this.stopaField;
            }
            set {
                this.stopaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Osnovica {
            get {
                return this.osnovicaField;
            }
            set {
                this.osnovicaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Iznos {
            get {
                return this.iznosField;
            }
            set {
                this.iznosField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class NaknadaType {
        
        private string nazivNField;
        
        private string iznosNField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string NazivN {
            get {
                return this.nazivNField;
            }
            set {
                this.nazivNField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string IznosN {
            get {
                return this.iznosNField;
            }
            set {
                this.iznosNField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.apis-it.hr/fin/2012/types/f73")]
    public class NapojnicaType {
        
        private string iznosNapojniceField;
        
        private NacinPlacanjaType nacinPlacanjaNapojniceField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string iznosNapojnice {
            get {
                return this.iznosNapojniceField;
            }
            set {
                this.iznosNapojniceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public NacinPlacanjaType nacinPlacanjaNapojnice {
            get {
                return this.nacinPlacanjaNapojniceField;
            }
            set {
                this.nacinPlacanjaNapojniceField = value;
            }
        }
    }
}
