namespace NorleZo.Fiscalisation.Implementation.Spain.TicketBai
{
    using System.Xml.Serialization;

    // Schema classes of the TicketBAI invoice (ticketBaiV1-2.xsd, root T:TicketBai with unqualified children) and of
    // the answer of the Araba/Gipuzkoa receiving services; only the members the Spanish module builds and reads.

    [XmlRoot("TicketBai", Namespace = "urn:ticketbai:emision", IsNullable = false)]
    public class TicketBai
    {
        public CabeceraType Cabecera { get; set; }

        public SujetosType Sujetos { get; set; }

        public FacturaType Factura { get; set; }

        public HuellaTBAIType HuellaTBAI { get; set; }
    }

    public class CabeceraType
    {
        public string IDVersionTBAI { get; set; }
    }

    public class SujetosType
    {
        public EmisorType Emisor { get; set; }

        [XmlArrayItem("IDDestinatario", IsNullable = false)]
        public IDDestinatarioType[] Destinatarios { get; set; }
    }

    public class EmisorType
    {
        public string NIF { get; set; }

        public string ApellidosNombreRazonSocial { get; set; }
    }

    public class IDDestinatarioType
    {
        [XmlElement("IDOtro", typeof(IDOtroType))]
        [XmlElement("NIF", typeof(string))]
        public object Item { get; set; }

        public string ApellidosNombreRazonSocial { get; set; }
    }

    public class IDOtroType
    {
        public CountryType2 CodigoPais { get; set; }

        [XmlIgnore]
        public bool CodigoPaisSpecified { get; set; }

        public string IDType { get; set; }

        public string ID { get; set; }
    }

    public class FacturaType
    {
        public CabeceraFacturaType CabeceraFactura { get; set; }

        public DatosFacturaType DatosFactura { get; set; }

        public TipoDesgloseType TipoDesglose { get; set; }
    }

    public class CabeceraFacturaType
    {
        public string SerieFactura { get; set; }

        public string NumFactura { get; set; }

        public string FechaExpedicionFactura { get; set; }

        public string HoraExpedicionFactura { get; set; }

        public string FacturaSimplificada { get; set; }
    }

    public class DatosFacturaType
    {
        public string DescripcionFactura { get; set; }

        public string ImporteTotalFactura { get; set; }

        [XmlArrayItem("IDClave", IsNullable = false)]
        public IDClaveType[] Claves { get; set; }
    }

    public class IDClaveType
    {
        public string ClaveRegimenIvaOpTrascendencia { get; set; }
    }

    public class TipoDesgloseType
    {
        public DesgloseFacturaType DesgloseFactura { get; set; }
    }

    public class DesgloseFacturaType
    {
        public SujetaType Sujeta { get; set; }
    }

    public class SujetaType
    {
        [XmlArrayItem("DetalleNoExenta", IsNullable = false)]
        public DetalleNoExentaType[] NoExenta { get; set; }
    }

    public class DetalleNoExentaType
    {
        public string TipoNoExenta { get; set; }

        [XmlArrayItem("DetalleIVA", IsNullable = false)]
        public DetalleIVAType[] DesgloseIVA { get; set; }
    }

    public class DetalleIVAType
    {
        public string BaseImponible { get; set; }

        public string TipoImpositivo { get; set; }

        public string CuotaImpuesto { get; set; }
    }

    public class HuellaTBAIType
    {
        public EncadenamientoFacturaAnteriorType EncadenamientoFacturaAnterior { get; set; }

        public SoftwareFacturacionType Software { get; set; }
    }

    public class EncadenamientoFacturaAnteriorType
    {
        public string SerieFacturaAnterior { get; set; }

        public string NumFacturaAnterior { get; set; }

        public string FechaExpedicionFacturaAnterior { get; set; }

        public string SignatureValueFirmaFacturaAnterior { get; set; }
    }

    public class SoftwareFacturacionType
    {
        public string LicenciaTBAI { get; set; }

        public EntidadDesarrolladoraType EntidadDesarrolladora { get; set; }

        public string Nombre { get; set; }

        public string Version { get; set; }
    }

    public class EntidadDesarrolladoraType
    {
        public string NIF { get; set; }
    }

    [XmlRoot("TicketBaiResponse", Namespace = "urn:ticketbai:emision", IsNullable = false)]
    public class TicketBaiResponse
    {
        public SalidaType Salida { get; set; }
    }

    public class SalidaType
    {
        public string IdentificadorTBAI { get; set; }

        public string FechaRecepcion { get; set; }

        public string Estado { get; set; }

        [XmlArrayItem("ResultadoValidacion", IsNullable = false)]
        public ResultadoValidacionType[] ResultadosValidacion { get; set; }
    }

    public class ResultadoValidacionType
    {
        public string Codigo { get; set; }

        public string Descripcion { get; set; }
    }

    public enum CausaExencionType { E1, E2, E3, E4, E5, E6 }

    public enum CausaNoSujetaType { OT, RL }

    // ISO 3166-1 alpha-2 codes of the schema's country list.
    public enum CountryType2
    {
        AF, AL, DE, AD, AO, AI, AQ, AG, SA, DZ, AR, AM, AW, AU, AT, AZ, BS, BH, BD, BB, BE, BZ, BJ, BM, BY, BO, BA, BW, BV, BR,
        BN, BG, BF, BI, BT, CV, KY, KH, CM, CA, CF, CC, CO, KM, CG, CD, CK, KP, KR, CI, CR, HR, CU, TD, CZ, CL, CN, CY, CW, DK,
        DM, DO, EC, EG, AE, ER, SK, SI, ES, US, EE, ET, FO, PH, FI, FJ, FR, GA, GM, GE, GS, GH, GI, GD, GR, GL, GU, GT, GG, GN,
        GQ, GW, GY, HT, HM, HN, HK, HU, IN, ID, IR, IQ, IE, IM, IS, IL, IT, JM, JP, JE, JO, KZ, KE, KG, KI, KW, LA, LS, LV, LB,
        LR, LY, LI, LT, LU, XG, MO, MK, MG, MY, MW, MV, ML, MT, FK, MP, MA, MH, MU, MR, YT, UM, MX, FM, MD, MC, MN, ME, MS, MZ,
        MM, NA, NR, CX, NP, NI, NE, NG, NU, NF, NO, NC, NZ, IO, OM, NL, BQ, PK, PW, PS, PA, PG, PY, PE, PN, PF, PL, PT, PR, QA,
        GB, RW, RO, RU, SB, SV, WS, AS, KN, SM, SX, PM, VC, SH, LC, ST, SN, RS, SC, SL, SG, SY, SO, LK, SZ, ZA, SD, SS, SE, CH,
        SR, TH, TW, TZ, TJ, TF, TL, TG, TK, TO, TT, TN, TC, TM, TR, TV, UA, UG, UY, UZ, VU, VA, VE, VN, VG, VI, WF, YE, DJ, ZM,
        ZW, QU, XB, XU, XN
    }
}
