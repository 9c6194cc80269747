namespace NorleZo.Fiscalisation.Implementation.Croatia.Service.Production
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.apis-it.hr/fin/2012/types/f73")]
    public enum DanUTjednuType
    {
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1,

        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Item2,

        [System.Xml.Serialization.XmlEnumAttribute("3")]
        Item3,

        [System.Xml.Serialization.XmlEnumAttribute("4")]
        Item4,

        [System.Xml.Serialization.XmlEnumAttribute("5")]
        Item5,

        [System.Xml.Serialization.XmlEnumAttribute("6")]
        Item6,

        [System.Xml.Serialization.XmlEnumAttribute("7")]
        Item7,

        [System.Xml.Serialization.XmlEnumAttribute("8")]
        Item8,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.apis-it.hr/fin/2012/types/f73")]
    public enum DioDvokratnogType
    {
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1,

        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Item2,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.ServiceContractAttribute(
        Namespace = "http://www.apis-it.hr/fin/2012/services/FiskalizacijaService",
        ConfigurationName = "NorleZo.Fiscalisation.Implementation.Croatia.Service.Production.FiskalizacijaPortType")]
    public interface FiskalizacijaPortType
    {
        [System.ServiceModel.OperationContractAttribute(
            Action =
                "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/racuni",
            ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        racuniResponse racuni(racuniRequest request);

        [System.ServiceModel.OperationContractAttribute(
            Action =
                "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/racuni",
            ReplyAction = "*")]
        System.Threading.Tasks.Task<racuniResponse> racuniAsync(racuniRequest request);

        [System.ServiceModel.OperationContractAttribute(
            Action =
                "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/promijeniNacPlac",
            ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        promijeniNacPlacResponse promijeniNacPlac(promijeniNacPlacRequest request);

        [System.ServiceModel.OperationContractAttribute(
            Action =
                "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/promijeniNacPlac",
            ReplyAction = "*")]
        System.Threading.Tasks.Task<promijeniNacPlacResponse> promijeniNacPlacAsync(promijeniNacPlacRequest request);

        [System.ServiceModel.OperationContractAttribute(
            Action =
                "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/napojnica",
            ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        napojnicaResponse napojnica(napojnicaRequest request);

        [System.ServiceModel.OperationContractAttribute(
            Action =
                "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/napojnica",
            ReplyAction = "*")]
        System.Threading.Tasks.Task<napojnicaResponse> napojnicaAsync(napojnicaRequest request);

        [System.ServiceModel.OperationContractAttribute(
            Action =
                "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/promijeniPodatkeRacuna",
            ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        promijeniPodatkeRacunaResponse promijeniPodatkeRacuna(promijeniPodatkeRacunaRequest request);

        [System.ServiceModel.OperationContractAttribute(
            Action =
                "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/promijeniPodatkeRacuna",
            ReplyAction = "*")]
        System.Threading.Tasks.Task<promijeniPodatkeRacunaResponse> promijeniPodatkeRacunaAsync(
            promijeniPodatkeRacunaRequest request);

        [System.ServiceModel.OperationContractAttribute(
            Action =
                "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/prijaviRadnoVrijeme",
            ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        prijaviRadnoVrijemeResponse prijaviRadnoVrijeme(prijaviRadnoVrijemeRequest request);

        [System.ServiceModel.OperationContractAttribute(
            Action =
                "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/prijaviRadnoVrijeme",
            ReplyAction = "*")]
        System.Threading.Tasks.Task<prijaviRadnoVrijemeResponse> prijaviRadnoVrijemeAsync(
            prijaviRadnoVrijemeRequest request);

        [System.ServiceModel.OperationContractAttribute(
            Action =
                "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/obrisiRadnoVrijeme",
            ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        obrisiRadnoVrijemeResponse obrisiRadnoVrijeme(obrisiRadnoVrijemeRequest request);

        [System.ServiceModel.OperationContractAttribute(
            Action =
                "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/obrisiRadnoVrijeme",
            ReplyAction = "*")]
        System.Threading.Tasks.Task<obrisiRadnoVrijemeResponse> obrisiRadnoVrijemeAsync(
            obrisiRadnoVrijemeRequest request);

        [System.ServiceModel.OperationContractAttribute(
            Action =
                "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/dohvatiRadnoVrijeme",
            ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        dohvatiRadnoVrijemeResponse dohvatiRadnoVrijeme(dohvatiRadnoVrijemeRequest request);

        [System.ServiceModel.OperationContractAttribute(
            Action =
                "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/dohvatiRadnoVrijeme",
            ReplyAction = "*")]
        System.Threading.Tasks.Task<dohvatiRadnoVrijemeResponse> dohvatiRadnoVrijemeAsync(
            dohvatiRadnoVrijemeRequest request);

        [System.ServiceModel.OperationContractAttribute(
            Action =
                "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/prijaviRadnoVrijemeZaPoslovnice",
            ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        prijaviRadnoVrijemeZaPoslovniceResponse prijaviRadnoVrijemeZaPoslovnice(
            prijaviRadnoVrijemeZaPoslovniceRequest request);

        [System.ServiceModel.OperationContractAttribute(
            Action =
                "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/prijaviRadnoVrijemeZaPoslovnice",
            ReplyAction = "*")]
        System.Threading.Tasks.Task<prijaviRadnoVrijemeZaPoslovniceResponse> prijaviRadnoVrijemeZaPoslovniceAsync(
            prijaviRadnoVrijemeZaPoslovniceRequest request);

        [System.ServiceModel.OperationContractAttribute(
            Action =
               "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/echo",
            ReplyAction = "*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults = true)]
        echoResponse echo(echoRequest request);

        [System.ServiceModel.OperationContractAttribute(
            Action =
               "http://e-porezna.porezna-uprava.hr/fiskalizacija/2012/services/FiskalizacijaService/echo",
            ReplyAction = "*")]
        System.Threading.Tasks.Task<echoResponse> echoAsync(echoRequest request);

    }
}
