namespace NorleZo.Fiscalisation.Implementation.Croatia.Service.Test {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    public class FiskalizacijaPortTypeClient : System.ServiceModel.ClientBase<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType>, NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType {
        
        /// <summary>
        /// Initialisieren Sie eine neue Instanz der FiskalizacijaPortTypeClient-Klasse.
        /// </summary>
        public FiskalizacijaPortTypeClient() : 
                base(FiskalizacijaPortTypeClient.GetDefaultBinding(), FiskalizacijaPortTypeClient.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.FiskalizacijaPortType.ToString();
        }
        
        /// <summary>
        /// Initialisieren Sie eine neue Instanz der FiskalizacijaPortTypeClient-Klasse.
        /// </summary>
        public FiskalizacijaPortTypeClient(EndpointConfiguration endpointConfiguration) : 
                base(FiskalizacijaPortTypeClient.GetBindingForEndpoint(endpointConfiguration), FiskalizacijaPortTypeClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        /// <summary>
        /// Initialisieren Sie eine neue Instanz der FiskalizacijaPortTypeClient-Klasse.
        /// </summary>
        public FiskalizacijaPortTypeClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(FiskalizacijaPortTypeClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        /// <summary>
        /// Initialisieren Sie eine neue Instanz der FiskalizacijaPortTypeClient-Klasse.
        /// </summary>
        public FiskalizacijaPortTypeClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(FiskalizacijaPortTypeClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        /// <summary>
        /// Initialisieren Sie eine neue Instanz der FiskalizacijaPortTypeClient-Klasse.
        /// </summary>
        public FiskalizacijaPortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.racuniResponse NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.racuni(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.racuniRequest request) {
            return base.Channel.racuni(request);
        }
        
        public NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.RacunOdgovor racuni(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.RacunZahtjev RacunZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.racuniRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.racuniRequest();
            inValue.RacunZahtjev = RacunZahtjev;
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.racuniResponse retVal = ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).racuni(inValue);
            return retVal.RacunOdgovor;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.racuniResponse> NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.racuniAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.racuniRequest request) {
            return base.Channel.racuniAsync(request);
        }
        
        public System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.racuniResponse> racuniAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.RacunZahtjev RacunZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.racuniRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.racuniRequest();
            inValue.RacunZahtjev = RacunZahtjev;
            return ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).racuniAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.provjeraResponse NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.provjera(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.provjeraRequest request) {
            return base.Channel.provjera(request);
        }
        
        public NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.ProvjeraOdgovor provjera(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.ProvjeraZahtjev ProvjeraZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.provjeraRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.provjeraRequest();
            inValue.ProvjeraZahtjev = ProvjeraZahtjev;
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.provjeraResponse retVal = ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).provjera(inValue);
            return retVal.ProvjeraOdgovor;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.provjeraResponse> NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.provjeraAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.provjeraRequest request) {
            return base.Channel.provjeraAsync(request);
        }
        
        public System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.provjeraResponse> provjeraAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.ProvjeraZahtjev ProvjeraZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.provjeraRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.provjeraRequest();
            inValue.ProvjeraZahtjev = ProvjeraZahtjev;
            return ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).provjeraAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniNacPlacResponse NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.promijeniNacPlac(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniNacPlacRequest request) {
            return base.Channel.promijeniNacPlac(request);
        }
        
        public NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.PromijeniNacPlacOdgovor promijeniNacPlac(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.PromijeniNacPlacZahtjev PromijeniNacPlacZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniNacPlacRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniNacPlacRequest();
            inValue.PromijeniNacPlacZahtjev = PromijeniNacPlacZahtjev;
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniNacPlacResponse retVal = ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).promijeniNacPlac(inValue);
            return retVal.PromijeniNacPlacOdgovor;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniNacPlacResponse> NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.promijeniNacPlacAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniNacPlacRequest request) {
            return base.Channel.promijeniNacPlacAsync(request);
        }
        
        public System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniNacPlacResponse> promijeniNacPlacAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.PromijeniNacPlacZahtjev PromijeniNacPlacZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniNacPlacRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniNacPlacRequest();
            inValue.PromijeniNacPlacZahtjev = PromijeniNacPlacZahtjev;
            return ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).promijeniNacPlacAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.napojnicaResponse NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.napojnica(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.napojnicaRequest request) {
            return base.Channel.napojnica(request);
        }
        
        public NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.NapojnicaOdgovor napojnica(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.NapojnicaZahtjev NapojnicaZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.napojnicaRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.napojnicaRequest();
            inValue.NapojnicaZahtjev = NapojnicaZahtjev;
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.napojnicaResponse retVal = ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).napojnica(inValue);
            return retVal.NapojnicaOdgovor;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.napojnicaResponse> NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.napojnicaAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.napojnicaRequest request) {
            return base.Channel.napojnicaAsync(request);
        }
        
        public System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.napojnicaResponse> napojnicaAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.NapojnicaZahtjev NapojnicaZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.napojnicaRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.napojnicaRequest();
            inValue.NapojnicaZahtjev = NapojnicaZahtjev;
            return ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).napojnicaAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniPodatkeRacunaResponse NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.promijeniPodatkeRacuna(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniPodatkeRacunaRequest request) {
            return base.Channel.promijeniPodatkeRacuna(request);
        }
        
        public NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.PromijeniPodatkeRacunaOdgovor promijeniPodatkeRacuna(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.PromijeniPodatkeRacunaZahtjev PromijeniPodatkeRacunaZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniPodatkeRacunaRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniPodatkeRacunaRequest();
            inValue.PromijeniPodatkeRacunaZahtjev = PromijeniPodatkeRacunaZahtjev;
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniPodatkeRacunaResponse retVal = ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).promijeniPodatkeRacuna(inValue);
            return retVal.PromijeniPodatkeRacunaOdgovor;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniPodatkeRacunaResponse> NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.promijeniPodatkeRacunaAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniPodatkeRacunaRequest request) {
            return base.Channel.promijeniPodatkeRacunaAsync(request);
        }
        
        public System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniPodatkeRacunaResponse> promijeniPodatkeRacunaAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.PromijeniPodatkeRacunaZahtjev PromijeniPodatkeRacunaZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniPodatkeRacunaRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.promijeniPodatkeRacunaRequest();
            inValue.PromijeniPodatkeRacunaZahtjev = PromijeniPodatkeRacunaZahtjev;
            return ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).promijeniPodatkeRacunaAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeResponse NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.prijaviRadnoVrijeme(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeRequest request) {
            return base.Channel.prijaviRadnoVrijeme(request);
        }
        
        public NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.PrijaviRadnoVrijemeOdgovor prijaviRadnoVrijeme(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.PrijaviRadnoVrijemeZahtjev PrijaviRadnoVrijemeZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeRequest();
            inValue.PrijaviRadnoVrijemeZahtjev = PrijaviRadnoVrijemeZahtjev;
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeResponse retVal = ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).prijaviRadnoVrijeme(inValue);
            return retVal.PrijaviRadnoVrijemeOdgovor;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeResponse> NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.prijaviRadnoVrijemeAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeRequest request) {
            return base.Channel.prijaviRadnoVrijemeAsync(request);
        }
        
        public System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeResponse> prijaviRadnoVrijemeAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.PrijaviRadnoVrijemeZahtjev PrijaviRadnoVrijemeZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeRequest();
            inValue.PrijaviRadnoVrijemeZahtjev = PrijaviRadnoVrijemeZahtjev;
            return ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).prijaviRadnoVrijemeAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.obrisiRadnoVrijemeResponse NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.obrisiRadnoVrijeme(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.obrisiRadnoVrijemeRequest request) {
            return base.Channel.obrisiRadnoVrijeme(request);
        }
        
        public NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.ObrisiRadnoVrijemeOdgovor obrisiRadnoVrijeme(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.ObrisiRadnoVrijemeZahtjev ObrisiRadnoVrijemeZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.obrisiRadnoVrijemeRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.obrisiRadnoVrijemeRequest();
            inValue.ObrisiRadnoVrijemeZahtjev = ObrisiRadnoVrijemeZahtjev;
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.obrisiRadnoVrijemeResponse retVal = ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).obrisiRadnoVrijeme(inValue);
            return retVal.ObrisiRadnoVrijemeOdgovor;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.obrisiRadnoVrijemeResponse> NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.obrisiRadnoVrijemeAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.obrisiRadnoVrijemeRequest request) {
            return base.Channel.obrisiRadnoVrijemeAsync(request);
        }
        
        public System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.obrisiRadnoVrijemeResponse> obrisiRadnoVrijemeAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.ObrisiRadnoVrijemeZahtjev ObrisiRadnoVrijemeZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.obrisiRadnoVrijemeRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.obrisiRadnoVrijemeRequest();
            inValue.ObrisiRadnoVrijemeZahtjev = ObrisiRadnoVrijemeZahtjev;
            return ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).obrisiRadnoVrijemeAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.dohvatiRadnoVrijemeResponse NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.dohvatiRadnoVrijeme(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.dohvatiRadnoVrijemeRequest request) {
            return base.Channel.dohvatiRadnoVrijeme(request);
        }
        
        public NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.DohvatiRadnoVrijemeOdgovor dohvatiRadnoVrijeme(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.DohvatiRadnoVrijemeZahtjev DohvatiRadnoVrijemeZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.dohvatiRadnoVrijemeRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.dohvatiRadnoVrijemeRequest();
            inValue.DohvatiRadnoVrijemeZahtjev = DohvatiRadnoVrijemeZahtjev;
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.dohvatiRadnoVrijemeResponse retVal = ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).dohvatiRadnoVrijeme(inValue);
            return retVal.DohvatiRadnoVrijemeOdgovor;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.dohvatiRadnoVrijemeResponse> NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.dohvatiRadnoVrijemeAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.dohvatiRadnoVrijemeRequest request) {
            return base.Channel.dohvatiRadnoVrijemeAsync(request);
        }
        
        public System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.dohvatiRadnoVrijemeResponse> dohvatiRadnoVrijemeAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.DohvatiRadnoVrijemeZahtjev DohvatiRadnoVrijemeZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.dohvatiRadnoVrijemeRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.dohvatiRadnoVrijemeRequest();
            inValue.DohvatiRadnoVrijemeZahtjev = DohvatiRadnoVrijemeZahtjev;
            return ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).dohvatiRadnoVrijemeAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeZaPoslovniceResponse NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.prijaviRadnoVrijemeZaPoslovnice(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeZaPoslovniceRequest request) {
            return base.Channel.prijaviRadnoVrijemeZaPoslovnice(request);
        }
        
        public NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.PrijaviRadnoVrijemeZaPoslovniceOdgovor prijaviRadnoVrijemeZaPoslovnice(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.PrijaviRadnoVrijemeZaPoslovniceZahtjev PrijaviRadnoVrijemeZaPoslovniceZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeZaPoslovniceRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeZaPoslovniceRequest();
            inValue.PrijaviRadnoVrijemeZaPoslovniceZahtjev = PrijaviRadnoVrijemeZaPoslovniceZahtjev;
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeZaPoslovniceResponse retVal = ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).prijaviRadnoVrijemeZaPoslovnice(inValue);
            return retVal.PrijaviRadnoVrijemeZaPoslovniceOdgovor;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeZaPoslovniceResponse> NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.prijaviRadnoVrijemeZaPoslovniceAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeZaPoslovniceRequest request) {
            return base.Channel.prijaviRadnoVrijemeZaPoslovniceAsync(request);
        }
        
        public System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeZaPoslovniceResponse> prijaviRadnoVrijemeZaPoslovniceAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.PrijaviRadnoVrijemeZaPoslovniceZahtjev PrijaviRadnoVrijemeZaPoslovniceZahtjev) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeZaPoslovniceRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.prijaviRadnoVrijemeZaPoslovniceRequest();
            inValue.PrijaviRadnoVrijemeZaPoslovniceZahtjev = PrijaviRadnoVrijemeZaPoslovniceZahtjev;
            return ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).prijaviRadnoVrijemeZaPoslovniceAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.echoResponse NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.echo(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.echoRequest request) {
            return base.Channel.echo(request);
        }
        
        public string echo(string EchoRequest) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.echoRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.echoRequest();
            inValue.EchoRequest = EchoRequest;
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.echoResponse retVal = ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).echo(inValue);
            return retVal.EchoResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.echoResponse> NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType.echoAsync(NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.echoRequest request) {
            return base.Channel.echoAsync(request);
        }
        
        public System.Threading.Tasks.Task<NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.echoResponse> echoAsync(string EchoRequest) {
            NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.echoRequest inValue = new NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.echoRequest();
            inValue.EchoRequest = EchoRequest;
            return ((NorleZo.Fiscalisation.Implementation.Croatia.Service.Test.FiskalizacijaPortType)(this)).echoAsync(inValue);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.FiskalizacijaPortType)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Es wurde kein Endpunkt mit dem Namen \"{0}\" gefunden.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.FiskalizacijaPortType)) {
                return new System.ServiceModel.EndpointAddress("https://cistest.apis-it.hr:8449/FiskalizacijaServiceTest");
            }
            throw new System.InvalidOperationException(string.Format("Es wurde kein Endpunkt mit dem Namen \"{0}\" gefunden.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return FiskalizacijaPortTypeClient.GetBindingForEndpoint(EndpointConfiguration.FiskalizacijaPortType);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return FiskalizacijaPortTypeClient.GetEndpointAddress(EndpointConfiguration.FiskalizacijaPortType);
        }
        
        public enum EndpointConfiguration {
            
            FiskalizacijaPortType,
        }
    }
}
