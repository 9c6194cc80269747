/*
 * Maps the XML of the VERI*FACTU submission and query services onto classes that XmlSerializer
 * writes and reads. RegFactuSistemaFacturacion is the submission root: it holds a header and a
 * list of RegistroFactura, and each RegistroFactura wraps one RegistroFacturacionAltaType.
 * ConsultaFactuSistemaFacturacionType is the query body, and the two Respuesta types hold the
 * answers. Child elements take the namespace of the class that declares them unless an attribute
 * names another. Optional enum elements are written only when their paired Specified flag is true.
 * Properties named Item hold a schema choice, and the runtime type of the value picks the element
 * name.
 */
namespace Verifactu
{
    using System;
    using System.Xml.Serialization;

    // Schema classes of the AEAT VERI*FACTU service (SuministroLR/SuministroInformacion, RespuestaSuministro,
    // ConsultaLR/RespuestaConsultaLR) that the Spanish module builds, sends and reads; only the members it uses.

    internal static class Ns
    {
        /// <summary>
        /// These are concatenated at compile time, so they stay const and can be used as attribute
        /// arguments below. Each full string is an XML namespace, so changing Base renames the
        /// namespace of every element the service has to match.
        /// </summary>
        internal const string Base = "https://www2.agenciatributaria.gob.es/static_files/common/internet/dep/aplicaciones/es/aeat/tike/cont/ws/";
        internal const string SuministroLR = Base + "SuministroLR.xsd";
        internal const string SuministroInformacion = Base + "SuministroInformacion.xsd";
        internal const string RespuestaSuministro = Base + "RespuestaSuministro.xsd";
        internal const string ConsultaLR = Base + "ConsultaLR.xsd";
        internal const string RespuestaConsultaLR = Base + "RespuestaConsultaLR.xsd";
    }

    /// <summary>
    /// AnonymousType gives the class no named schema type. XmlRoot makes it the document element,
    /// named after the class, in the SuministroLR namespace.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = Ns.SuministroLR)]
    [XmlRoot(Namespace = Ns.SuministroLR, IsNullable = false)]
    public class RegFactuSistemaFacturacion
    {
        /// <summary>
        /// The Cabecera element takes this class's SuministroLR namespace, while its children take
        /// CabeceraType's SuministroInformacion namespace.
        /// </summary>
        public CabeceraType Cabecera { get; set; }

        /// <summary>
        /// XmlElement on an array writes one RegistroFactura element per entry directly under the
        /// root, with no wrapping element.
        /// </summary>
        [XmlElement("RegistroFactura")]
        public RegistroFacturaType[] RegistroFactura { get; set; }
    }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public class CabeceraType
    {
        public PersonaFisicaJuridicaESType ObligadoEmision { get; set; }

        /// <summary>
        /// This is a reference-typed element: it is written when not null and left out when null.
        /// </summary>
        public CabeceraTypeRemisionVoluntaria RemisionVoluntaria { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Ns.SuministroInformacion)]
    public class CabeceraTypeRemisionVoluntaria
    {
        public string FechaFinVeriFactu { get; set; }

        public IncidenciaType Incidencia { get; set; }

        /// <summary>
        /// Incidencia is an enum and can't be null, so the serializer writes it only when this flag
        /// is true. When reading, the serializer sets the flag if the element was present.
        /// </summary>
        [XmlIgnore]
        public bool IncidenciaSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public class PersonaFisicaJuridicaESType
    {
        public string NombreRazon { get; set; }

        public string NIF { get; set; }
    }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public class PersonaFisicaJuridicaType
    {
        public string NombreRazon { get; set; }

        /// <summary>
        /// This is a schema choice. A string is written as NIF and an IDOtroType as IDOtro; a value
        /// of any other type can't be serialized, and null writes neither element.
        /// </summary>
        [XmlElement("IDOtro", typeof(IDOtroType))]
        [XmlElement("NIF", typeof(string))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = Ns.SuministroLR)]
    public class RegistroFacturaType
    {
        /// <summary>
        /// The namespace is given explicitly because this element lives in SuministroInformacion,
        /// not in this class's SuministroLR. Item must hold a RegistroFacturacionAltaType to come
        /// out as RegistroAlta.
        /// </summary>
        [XmlElement("RegistroAlta", typeof(RegistroFacturacionAltaType), Namespace = Ns.SuministroInformacion)]
        public object Item { get; set; }
    }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public class RegistroFacturacionAltaType
    {
        /// <summary>
        /// This enum has no Specified flag, so it is always written; its only member, Item10,
        /// appears as 1.0.
        /// </summary>
        public VersionType IDVersion { get; set; }

        public IDFacturaExpedidaType IDFactura { get; set; }

        public string RefExterna { get; set; }

        public string NombreRazonEmisor { get; set; }

        public SubsanacionType Subsanacion { get; set; }

        [XmlIgnore]
        public bool SubsanacionSpecified { get; set; }

        /// <summary>
        /// This is always written. When left unset it holds the enum's first member, so a new
        /// record goes out as F1.
        /// </summary>
        public ClaveTipoFacturaType TipoFactura { get; set; }

        public ClaveTipoRectificativaType TipoRectificativa { get; set; }

        /// <summary>
        /// While this is false, TipoRectificativa is omitted whatever value it holds.
        /// </summary>
        [XmlIgnore]
        public bool TipoRectificativaSpecified { get; set; }

        /// <summary>
        /// XmlArrayItem wraps the entries in a FacturasRectificadas element, with one
        /// IDFacturaRectificada child per entry. Null entries are skipped.
        /// </summary>
        [XmlArrayItem("IDFacturaRectificada", IsNullable = false)]
        public IDFacturaARType[] FacturasRectificadas { get; set; }

        public string FechaOperacion { get; set; }

        public string DescripcionOperacion { get; set; }

        public SimplificadaCualificadaType FacturaSimplificadaArt7273 { get; set; }

        [XmlIgnore]
        public bool FacturaSimplificadaArt7273Specified { get; set; }

        public CompletaSinDestinatarioType FacturaSinIdentifDestinatarioArt61d { get; set; }

        [XmlIgnore]
        public bool FacturaSinIdentifDestinatarioArt61dSpecified { get; set; }

        public MacrodatoType Macrodato { get; set; }

        [XmlIgnore]
        public bool MacrodatoSpecified { get; set; }

        public TercerosODestinatarioType EmitidaPorTerceroODestinatario { get; set; }

        [XmlIgnore]
        public bool EmitidaPorTerceroODestinatarioSpecified { get; set; }

        /// <summary>
        /// The entries go inside a Destinatarios element. Each IDDestinatario carries NombreRazon
        /// plus the NIF or IDOtro choice of PersonaFisicaJuridicaType.
        /// </summary>
        [XmlArrayItem("IDDestinatario", IsNullable = false)]
        public PersonaFisicaJuridicaType[] Destinatarios { get; set; }

        public CuponType Cupon { get; set; }

        [XmlIgnore]
        public bool CuponSpecified { get; set; }

        /// <summary>
        /// The lines go inside a Desglose element, one DetalleDesglose per entry.
        /// </summary>
        [XmlArrayItem("DetalleDesglose", IsNullable = false)]
        public DetalleType[] Desglose { get; set; }

        /// <summary>
        /// The amounts are strings, so they go into the XML exactly as set; the serializer does no
        /// number formatting, and the caller decides the text.
        /// </summary>
        public string CuotaTotal { get; set; }

        public string ImporteTotal { get; set; }

        public RegistroFacturacionAltaTypeEncadenamiento Encadenamiento { get; set; }

        public SistemaInformaticoType SistemaInformatico { get; set; }

        /// <summary>
        /// This is written as xs:dateTime, and the DateTime Kind decides the zone. Utc adds Z,
        /// Local adds the machine offset, and Unspecified adds no zone. Fractional seconds appear
        /// when the value has them.
        /// </summary>
        public DateTime FechaHoraHusoGenRegistro { get; set; }

        public TipoHuellaType TipoHuella { get; set; }

        public string Huella { get; set; }
    }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public class IDFacturaExpedidaType
    {
        public string IDEmisorFactura { get; set; }

        public string NumSerieFactura { get; set; }

        public string FechaExpedicionFactura { get; set; }
    }

    /// <summary>
    /// This adds no members; it only gives the FacturasRectificadas entries their own XML type
    /// name.
    /// </summary>
    [XmlType(Namespace = Ns.SuministroInformacion)]
    public class IDFacturaARType : IDFacturaExpedidaType
    {
    }

    /// <summary>
    /// This adds no members and is used only as the type of ClavePaginacion in the query filter.
    /// </summary>
    [XmlType(Namespace = Ns.SuministroInformacion)]
    public class IDFacturaExpedidaBCType : IDFacturaExpedidaType
    {
    }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public class DetalleType
    {
        public ImpuestoType Impuesto { get; set; }

        [XmlIgnore]
        public bool ImpuestoSpecified { get; set; }

        public IdOperacionesTrascendenciaTributariaType ClaveRegimen { get; set; }

        [XmlIgnore]
        public bool ClaveRegimenSpecified { get; set; }

        /// <summary>
        /// Item must hold a boxed CalificacionOperacionType, for example S1, to be written as
        /// CalificacionOperacion. Null leaves the element out.
        /// </summary>
        [XmlElement("CalificacionOperacion", typeof(CalificacionOperacionType))]
        public object Item { get; set; }

        public string TipoImpositivo { get; set; }

        public string BaseImponibleOimporteNoSujeto { get; set; }

        public string CuotaRepercutida { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Ns.SuministroInformacion)]
    public class RegistroFacturacionAltaTypeEncadenamiento
    {
        /// <summary>
        /// This is a choice. PrimerRegistroCadenaType.S writes a PrimerRegistro element containing
        /// S. An EncadenamientoFacturaAnteriorType writes RegistroAnterior with its four fields.
        /// Exactly one of the two can be present.
        /// </summary>
        [XmlElement("PrimerRegistro", typeof(PrimerRegistroCadenaType))]
        [XmlElement("RegistroAnterior", typeof(EncadenamientoFacturaAnteriorType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public class EncadenamientoFacturaAnteriorType
    {
        public string IDEmisorFactura { get; set; }

        public string NumSerieFactura { get; set; }

        public string FechaExpedicionFactura { get; set; }

        public string Huella { get; set; }
    }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public class SistemaInformaticoType
    {
        public string NombreRazon { get; set; }

        /// <summary>
        /// This is the same NIF or IDOtro choice as in PersonaFisicaJuridicaType, chosen by the
        /// runtime type of Item.
        /// </summary>
        [XmlElement("IDOtro", typeof(IDOtroType))]
        [XmlElement("NIF", typeof(string))]
        public object Item { get; set; }

        public string NombreSistemaInformatico { get; set; }

        public string IdSistemaInformatico { get; set; }

        public string Version { get; set; }

        public string NumeroInstalacion { get; set; }

        /// <summary>
        /// These three enums have no Specified flag, so they are always written; any of them left
        /// unset goes out as S, the first member.
        /// </summary>
        public SiNoType TipoUsoPosibleSoloVerifactu { get; set; }

        public SiNoType TipoUsoPosibleMultiOT { get; set; }

        public SiNoType IndicadorMultiplesOT { get; set; }
    }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public class IDOtroType
    {
        /// <summary>
        /// This is always written, and left unset it becomes AF, the member with value 0.
        /// </summary>
        public CountryType2 CodigoPais { get; set; }

        public PersonaFisicaJuridicaIDTypeType IDType { get; set; }

        public string ID { get; set; }
    }

    // Answer to RegFactuSistemaFacturacion.
    [XmlType(Namespace = Ns.RespuestaSuministro)]
    public class RespuestaRegFactuSistemaFacturacionType
    {
        public string CSV { get; set; }

        /// <summary>
        /// EstadoEnvio is an enum, so an answer whose text is not one of its three members makes
        /// deserialization fail. EstadoRegistro below is a string and keeps whatever text arrives.
        /// </summary>
        public EstadoEnvioType EstadoEnvio { get; set; }

        /// <summary>
        /// There is one RespuestaLinea element per entry, with no wrapping element.
        /// </summary>
        [XmlElement("RespuestaLinea")]
        public RespuestaExpedidaType[] RespuestaLinea { get; set; }
    }

    [XmlType(Namespace = Ns.RespuestaSuministro)]
    public class RespuestaExpedidaType
    {
        public IDFacturaExpedidaType IDFactura { get; set; }

        public string EstadoRegistro { get; set; }

        public string CodigoErrorRegistro { get; set; }

        public string DescripcionErrorRegistro { get; set; }
    }

    // Query of the records sent (ConsultaFactuSistemaFacturacion).
    [XmlType(Namespace = Ns.ConsultaLR)]
    public class ConsultaFactuSistemaFacturacionType
    {
        public CabeceraConsultaSf Cabecera { get; set; }

        public LRFiltroRegFacturacionType FiltroConsulta { get; set; }
    }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public class CabeceraConsultaSf
    {
        public VersionType IDVersion { get; set; }

        /// <summary>
        /// ObligadoEmisionConsultaType is the only allowed type, so Item must hold one to be
        /// written as ObligadoEmision.
        /// </summary>
        [XmlElement("ObligadoEmision", typeof(ObligadoEmisionConsultaType))]
        public object Item { get; set; }

        public IndicadorRepresentanteType IndicadorRepresentante { get; set; }

        /// <summary>
        /// IndicadorRepresentante has only the member S, and it is written only while this flag is
        /// true.
        /// </summary>
        [XmlIgnore]
        public bool IndicadorRepresentanteSpecified { get; set; }
    }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public class ObligadoEmisionConsultaType
    {
        public string NombreRazon { get; set; }

        public string NIF { get; set; }
    }

    [XmlType(Namespace = Ns.ConsultaLR)]
    public class LRFiltroRegFacturacionType
    {
        /// <summary>
        /// Every filter property is a reference type, so each null filter is left out. These
        /// elements take the ConsultaLR namespace, while SistemaInformatico's children keep
        /// SuministroInformacion.
        /// </summary>
        public PeriodoImputacionType PeriodoImputacion { get; set; }

        public string NumSerieFactura { get; set; }

        public ContraparteConsultaType Contraparte { get; set; }

        public FechaExpedicionConsultaType FechaExpedicionFactura { get; set; }

        public SistemaInformaticoType SistemaInformatico { get; set; }

        public string RefExterna { get; set; }

        public IDFacturaExpedidaBCType ClavePaginacion { get; set; }
    }

    [XmlType(Namespace = Ns.ConsultaLR)]
    public class PeriodoImputacionType
    {
        public string Ejercicio { get; set; }

        public TipoPeriodoType Periodo { get; set; }
    }

    [XmlType(Namespace = Ns.ConsultaLR)]
    public class ContraparteConsultaType
    {
        public string NombreRazon { get; set; }

        /// <summary>
        /// The choice allows only NIF, so Item must hold a string.
        /// </summary>
        [XmlElement("NIF", typeof(string))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = Ns.ConsultaLR)]
    public class FechaExpedicionConsultaType
    {
        /// <summary>
        /// A string writes a single FechaExpedicionFactura element, while a
        /// RangoFechaExpedicionType writes RangoFechaExpedicion with Desde and Hasta.
        /// </summary>
        [XmlElement("FechaExpedicionFactura", typeof(string))]
        [XmlElement("RangoFechaExpedicion", typeof(RangoFechaExpedicionType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = Ns.ConsultaLR)]
    public class RangoFechaExpedicionType
    {
        public string Desde { get; set; }

        public string Hasta { get; set; }
    }

    // Answer to ConsultaFactuSistemaFacturacion: the records the authority holds for the filter.
    [XmlType(Namespace = Ns.RespuestaConsultaLR)]
    public class RespuestaConsultaFactuSistemaFacturacionType
    {
        /// <summary>
        /// These are strings, so the service's text is kept as is, without enum checking.
        /// </summary>
        public string IndicadorPaginacion { get; set; }

        public string ResultadoConsulta { get; set; }

        [XmlElement("RegistroRespuestaConsultaFactuSistemaFacturacion")]
        public RegistroRespuestaConsultaFactuSistemaFacturacionType[] RegistroRespuestaConsultaFactuSistemaFacturacion { get; set; }
    }

    [XmlType(Namespace = Ns.RespuestaConsultaLR)]
    public class RegistroRespuestaConsultaFactuSistemaFacturacionType
    {
        public IDFacturaExpedidaType IDFactura { get; set; }

        public string ImporteTotal { get; set; }

        public string Huella { get; set; }

        public string EstadoRegistro { get; set; }
    }

    /// <summary>
    /// XmlEnum sets the text written and read for a member: Item10 appears as 1.0, and reading 1.0
    /// gives Item10.
    /// </summary>
    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum VersionType { [XmlEnum("1.0")] Item10 }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum IncidenciaType { S, N }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum SubsanacionType { S, N }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum ClaveTipoFacturaType { F1, F2, F3, R1, R2, R3, R4, R5 }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum ClaveTipoRectificativaType { S, I }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum SimplificadaCualificadaType { S, N }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum CompletaSinDestinatarioType { S, N }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum MacrodatoType { S, N }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum TercerosODestinatarioType { D, T }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum CuponType { S, N }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum SiNoType { S, N }

    /// <summary>
    /// The members map to the texts 01, 02, 03 and 05. There is no 04 member, so an element holding
    /// 04 can't be read into this enum.
    /// </summary>
    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum ImpuestoType { [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("03")] Item03, [XmlEnum("05")] Item05 }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum IdOperacionesTrascendenciaTributariaType { [XmlEnum("01")] Item01 }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum CalificacionOperacionType { S1, S2, N1, N2 }

    /// <summary>
    /// S is the only member, so boxing PrimerRegistroCadenaType.S is how Encadenamiento selects
    /// PrimerRegistro.
    /// </summary>
    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum PrimerRegistroCadenaType { S }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum TipoHuellaType { [XmlEnum("01")] Item01 }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum IndicadorRepresentanteType { S }

    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum PersonaFisicaJuridicaIDTypeType { [XmlEnum("02")] Item02, [XmlEnum("03")] Item03, [XmlEnum("04")] Item04, [XmlEnum("05")] Item05, [XmlEnum("06")] Item06, [XmlEnum("07")] Item07 }

    [XmlType(Namespace = Ns.ConsultaLR)]
    public enum TipoPeriodoType
    {
        /// <summary>
        /// Item01 has the value 0, so casting an int n gives the member written as n + 1 in two
        /// digits. For example, 2 gives Item03, which is written as 03.
        /// </summary>
        [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("03")] Item03, [XmlEnum("04")] Item04,
        [XmlEnum("05")] Item05, [XmlEnum("06")] Item06, [XmlEnum("07")] Item07, [XmlEnum("08")] Item08,
        [XmlEnum("09")] Item09, [XmlEnum("10")] Item10, [XmlEnum("11")] Item11, [XmlEnum("12")] Item12
    }

    /// <summary>
    /// A member name is the text written and read; Correcto has the value 0.
    /// </summary>
    [XmlType(Namespace = Ns.RespuestaSuministro)]
    public enum EstadoEnvioType { Correcto, ParcialmenteCorrecto, Incorrecto }

    // Country codes in the schema's order (Spanish country names), so that the numeric value SpainFiscalProperties
    // keeps (14 = AT) casts to the right code.
    [XmlType(Namespace = Ns.SuministroInformacion)]
    public enum CountryType2
    {
        /// <summary>
        /// Values count from 0 in declaration order, 30 per line here, so (CountryType2)68 is ES.
        /// Inserting, removing or reordering a member shifts every later value, so a stored number
        /// would then cast to a different code.
        /// </summary>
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
