namespace NorleZo.Fiscalisation.Implementation.Croatia.Service.Production
{
    using System.ServiceModel;
    using System.Xml.Serialization;

    // Client, message contracts and the schema types of the CIS service (FiskalizacijaService, types f73) that
    // FiSoapClient.cs names; only the invoice operation (racuni) carries data, the other messages are declared
    // for the contract alone.

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    public class FiskalizacijaPortTypeClient : ClientBase<FiskalizacijaPortType>, FiskalizacijaPortType
    {
        public FiskalizacijaPortTypeClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public RacunOdgovor racuni(RacunZahtjev RacunZahtjev)
        {
            racuniRequest inValue = new racuniRequest();
            inValue.RacunZahtjev = RacunZahtjev;
            racuniResponse retVal = ((FiskalizacijaPortType)(this)).racuni(inValue);
            return retVal.RacunOdgovor;
        }

        racuniResponse FiskalizacijaPortType.racuni(racuniRequest request) => Channel.racuni(request);
        System.Threading.Tasks.Task<racuniResponse> FiskalizacijaPortType.racuniAsync(racuniRequest request) => Channel.racuniAsync(request);
        promijeniNacPlacResponse FiskalizacijaPortType.promijeniNacPlac(promijeniNacPlacRequest request) => Channel.promijeniNacPlac(request);
        System.Threading.Tasks.Task<promijeniNacPlacResponse> FiskalizacijaPortType.promijeniNacPlacAsync(promijeniNacPlacRequest request) => Channel.promijeniNacPlacAsync(request);
        napojnicaResponse FiskalizacijaPortType.napojnica(napojnicaRequest request) => Channel.napojnica(request);
        System.Threading.Tasks.Task<napojnicaResponse> FiskalizacijaPortType.napojnicaAsync(napojnicaRequest request) => Channel.napojnicaAsync(request);
        promijeniPodatkeRacunaResponse FiskalizacijaPortType.promijeniPodatkeRacuna(promijeniPodatkeRacunaRequest request) => Channel.promijeniPodatkeRacuna(request);
        System.Threading.Tasks.Task<promijeniPodatkeRacunaResponse> FiskalizacijaPortType.promijeniPodatkeRacunaAsync(promijeniPodatkeRacunaRequest request) => Channel.promijeniPodatkeRacunaAsync(request);
        prijaviRadnoVrijemeResponse FiskalizacijaPortType.prijaviRadnoVrijeme(prijaviRadnoVrijemeRequest request) => Channel.prijaviRadnoVrijeme(request);
        System.Threading.Tasks.Task<prijaviRadnoVrijemeResponse> FiskalizacijaPortType.prijaviRadnoVrijemeAsync(prijaviRadnoVrijemeRequest request) => Channel.prijaviRadnoVrijemeAsync(request);
        obrisiRadnoVrijemeResponse FiskalizacijaPortType.obrisiRadnoVrijeme(obrisiRadnoVrijemeRequest request) => Channel.obrisiRadnoVrijeme(request);
        System.Threading.Tasks.Task<obrisiRadnoVrijemeResponse> FiskalizacijaPortType.obrisiRadnoVrijemeAsync(obrisiRadnoVrijemeRequest request) => Channel.obrisiRadnoVrijemeAsync(request);
        dohvatiRadnoVrijemeResponse FiskalizacijaPortType.dohvatiRadnoVrijeme(dohvatiRadnoVrijemeRequest request) => Channel.dohvatiRadnoVrijeme(request);
        System.Threading.Tasks.Task<dohvatiRadnoVrijemeResponse> FiskalizacijaPortType.dohvatiRadnoVrijemeAsync(dohvatiRadnoVrijemeRequest request) => Channel.dohvatiRadnoVrijemeAsync(request);
        prijaviRadnoVrijemeZaPoslovniceResponse FiskalizacijaPortType.prijaviRadnoVrijemeZaPoslovnice(prijaviRadnoVrijemeZaPoslovniceRequest request) => Channel.prijaviRadnoVrijemeZaPoslovnice(request);
        System.Threading.Tasks.Task<prijaviRadnoVrijemeZaPoslovniceResponse> FiskalizacijaPortType.prijaviRadnoVrijemeZaPoslovniceAsync(prijaviRadnoVrijemeZaPoslovniceRequest request) => Channel.prijaviRadnoVrijemeZaPoslovniceAsync(request);
        echoResponse FiskalizacijaPortType.echo(echoRequest request) => Channel.echo(request);
        System.Threading.Tasks.Task<echoResponse> FiskalizacijaPortType.echoAsync(echoRequest request) => Channel.echoAsync(request);
    }

    [MessageContract(IsWrapped = false)]
    public class racuniRequest
    {
        [MessageBodyMember(Namespace = "http://www.apis-it.hr/fin/2012/types/f73", Order = 0)]
        public RacunZahtjev RacunZahtjev;
    }

    [MessageContract(IsWrapped = false)]
    public class racuniResponse
    {
        [MessageBodyMember(Namespace = "http://www.apis-it.hr/fin/2012/types/f73", Order = 0)]
        public RacunOdgovor RacunOdgovor;
    }

    [MessageContract(IsWrapped = false)] public class promijeniNacPlacRequest { }
    [MessageContract(IsWrapped = false)] public class promijeniNacPlacResponse { }
    [MessageContract(IsWrapped = false)] public class napojnicaRequest { }
    [MessageContract(IsWrapped = false)] public class napojnicaResponse { }
    [MessageContract(IsWrapped = false)] public class promijeniPodatkeRacunaRequest { }
    [MessageContract(IsWrapped = false)] public class promijeniPodatkeRacunaResponse { }
    [MessageContract(IsWrapped = false)] public class prijaviRadnoVrijemeRequest { }
    [MessageContract(IsWrapped = false)] public class prijaviRadnoVrijemeResponse { }
    [MessageContract(IsWrapped = false)] public class obrisiRadnoVrijemeRequest { }
    [MessageContract(IsWrapped = false)] public class obrisiRadnoVrijemeResponse { }
    [MessageContract(IsWrapped = false)] public class dohvatiRadnoVrijemeRequest { }
    [MessageContract(IsWrapped = false)] public class dohvatiRadnoVrijemeResponse { }
    [MessageContract(IsWrapped = false)] public class prijaviRadnoVrijemeZaPoslovniceRequest { }
    [MessageContract(IsWrapped = false)] public class prijaviRadnoVrijemeZaPoslovniceResponse { }
    [MessageContract(IsWrapped = false)] public class echoRequest { }
    [MessageContract(IsWrapped = false)] public class echoResponse { }

    [XmlType(AnonymousType = true, Namespace = "http://www.apis-it.hr/fin/2012/types/f73")]
    public class RacunZahtjev
    {
        [XmlElement(Order = 0)]
        public ZaglavljeType Zaglavlje { get; set; }

        [XmlElement(Order = 1)]
        public RacunType Racun { get; set; }

        [XmlAttribute()]
        public string Id { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.apis-it.hr/fin/2012/types/f73")]
    public class RacunOdgovor
    {
        [XmlElement(Order = 0)]
        public ZaglavljeType Zaglavlje { get; set; }

        [XmlElement(Order = 1)]
        public string Jir { get; set; }

        [XmlArray(Order = 2)]
        [XmlArrayItem("Greska", IsNullable = false)]
        public GreskaType[] Greske { get; set; }

        [XmlAttribute()]
        public string Id { get; set; }
    }

    [XmlType(Namespace = "http://www.apis-it.hr/fin/2012/types/f73")]
    public class RacunType
    {
        [XmlElement(Order = 0)]
        public string Oib { get; set; }

        [XmlElement(Order = 1)]
        public bool USustPdv { get; set; }

        [XmlElement(Order = 2)]
        public string DatVrijeme { get; set; }

        [XmlElement(Order = 3)]
        public OznakaSlijednostiType OznSlijed { get; set; }

        [XmlElement(Order = 4)]
        public BrojRacunaType BrRac { get; set; }

        [XmlArray(Order = 5)]
        [XmlArrayItem("Porez", IsNullable = false)]
        public PorezType[] Pdv { get; set; }

        [XmlArray(Order = 6)]
        [XmlArrayItem("Porez", IsNullable = false)]
        public PorezType[] Pnp { get; set; }

        [XmlArray(Order = 7)]
        [XmlArrayItem("Porez", IsNullable = false)]
        public PorezOstaloType[] OstaliPor { get; set; }

        [XmlElement(Order = 8)]
        public string IznosUkupno { get; set; }

        [XmlElement(Order = 9)]
        public NacinPlacanjaType NacinPlac { get; set; }

        [XmlElement(Order = 10)]
        public string OibOper { get; set; }

        [XmlElement(Order = 11)]
        public string ZastKod { get; set; }

        [XmlElement(Order = 12)]
        public bool NakDost { get; set; }
    }

    [XmlType(Namespace = "http://www.apis-it.hr/fin/2012/types/f73")]
    public enum NacinPlacanjaType
    {
        G,
        K,
        C,
        T,
        O,
    }

    [XmlType(Namespace = "http://www.apis-it.hr/fin/2012/types/f73")]
    public enum OznakaSlijednostiType
    {
        N,
        P,
    }

    [XmlType(Namespace = "http://www.apis-it.hr/fin/2012/types/f73")]
    public enum ParNeparType
    {
        P,
        N,
    }
}
