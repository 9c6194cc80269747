/*
 * Defines the object graph that XmlSerializer turns into a TicketBAI invoice, and the shape of the
 * service's answer. CreateTicketBai in the helper fills a TicketBai tree (Cabecera, Sujetos,
 * Factura, HuellaTBAI). SignTicketBai serializes that tree and adds the signature, which is why no
 * member here holds one. Every amount, date and time is a string, so formatting is left to the
 * caller. Each child element is unqualified, so only the root element is written in the
 * urn:ticketbai:emision namespace.
 */
namespace NorleZo.Fiscalisation.Implementation.Spain.TicketBai
{
    using System.Xml.Schema;
    using System.Xml.Serialization;

    // Schema classes of the TicketBAI invoice (ticketBaiV1-2.xsd, root T:TicketBai with unqualified children) and of
    // the answer of the Araba/Gipuzkoa receiving services; only the members the Spanish module builds and reads.

    [XmlRoot("TicketBai", Namespace = "urn:ticketbai:emision", IsNullable = false)]
    public class TicketBai
    {
        /// <summary>
        /// Unqualified form writes the child without a namespace prefix; dropping it would place
        /// the element in urn:ticketbai:emision, and the XML would no longer match the unqualified
        /// children of the root.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public CabeceraType Cabecera { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public SujetosType Sujetos { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public FacturaType Factura { get; set; }

        /// <summary>
        /// Carries only the chaining block and the software data; the signature is added as an XML
        /// node after serialization, not through this object.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public HuellaTBAIType HuellaTBAI { get; set; }
    }

    public class CabeceraType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string IDVersionTBAI { get; set; }
    }

    public class SujetosType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EmisorType Emisor { get; set; }

        /// <summary>
        /// Serialized as a Destinatarios wrapper holding one IDDestinatario per entry; when the
        /// array is null, as it is for an invoice without a partner, the wrapper element is left
        /// out entirely.
        /// </summary>
        [XmlArray(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem("IDDestinatario", IsNullable = false, Form = XmlSchemaForm.Unqualified)]
        public IDDestinatarioType[] Destinatarios { get; set; }
    }

    public class EmisorType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string NIF { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string ApellidosNombreRazonSocial { get; set; }
    }

    public class IDDestinatarioType
    {
        /// <summary>
        /// A choice between two elements: the runtime type of Item picks the element name, so a
        /// string is written as NIF and an IDOtroType as IDOtro.
        /// </summary>
        [XmlElement("IDOtro", typeof(IDOtroType), Form = XmlSchemaForm.Unqualified)]
        [XmlElement("NIF", typeof(string), Form = XmlSchemaForm.Unqualified)]
        public object Item { get; set; }

        /// <summary>
        /// Set from the partner caption, which validation requires whenever a partner is present.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string ApellidosNombreRazonSocial { get; set; }
    }

    public class IDOtroType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public CountryType2 CodigoPais { get; set; }

        /// <summary>
        /// By XmlSerializer convention, CodigoPais is written only while this flag is true; the
        /// helper sets it from whether the country lookup found a value.
        /// </summary>
        [XmlIgnore]
        public bool CodigoPaisSpecified { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string IDType { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string ID { get; set; }
    }

    public class FacturaType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public CabeceraFacturaType CabeceraFactura { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public DatosFacturaType DatosFactura { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public TipoDesgloseType TipoDesglose { get; set; }
    }

    public class CabeceraFacturaType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string SerieFactura { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string NumFactura { get; set; }

        /// <summary>
        /// Text in dd-MM-yyyy form; ExtractFechaExpedicionFactura parses it back with exactly that
        /// pattern, so any other layout makes the identifier date fail to parse.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string FechaExpedicionFactura { get; set; }

        /// <summary>
        /// Time of issue as HH:mm:ss, taken from the same book date as the issue date.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string HoraExpedicionFactura { get; set; }

        /// <summary>
        /// "S" or "N"; the helper writes "S" when the document has no partner.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string FacturaSimplificada { get; set; }
    }

    public class DatosFacturaType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string DescripcionFactura { get; set; }

        /// <summary>
        /// Total gross amount with two decimals and a point separator; the QR URL reuses this
        /// string for its i parameter.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string ImporteTotalFactura { get; set; }

        /// <summary>
        /// Serialized as a Claves wrapper of IDClave items; the helper always sends the single key
        /// "01".
        /// </summary>
        [XmlArray(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem("IDClave", IsNullable = false, Form = XmlSchemaForm.Unqualified)]
        public IDClaveType[] Claves { get; set; }
    }

    public class IDClaveType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string ClaveRegimenIvaOpTrascendencia { get; set; }
    }

    public class TipoDesgloseType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public DesgloseFacturaType DesgloseFactura { get; set; }
    }

    public class DesgloseFacturaType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public SujetaType Sujeta { get; set; }
    }

    public class SujetaType
    {
        /// <summary>
        /// Wrapper NoExenta with DetalleNoExenta items; the helper puts all positions into one item
        /// of type S1.
        /// </summary>
        [XmlArray(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem("DetalleNoExenta", IsNullable = false, Form = XmlSchemaForm.Unqualified)]
        public DetalleNoExentaType[] NoExenta { get; set; }
    }

    public class DetalleNoExentaType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string TipoNoExenta { get; set; }

        /// <summary>
        /// One DetalleIVA per VAT rate, ordered by rate, built by grouping the document positions.
        /// </summary>
        [XmlArray(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem("DetalleIVA", IsNullable = false, Form = XmlSchemaForm.Unqualified)]
        public DetalleIVAType[] DesgloseIVA { get; set; }
    }

    public class DetalleIVAType
    {
        /// <summary>
        /// Base, rate and quota are all text in the "0.00" invariant format, for example "15.00",
        /// "21.00" and "3.15".
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string BaseImponible { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string TipoImpositivo { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string CuotaImpuesto { get; set; }
    }

    public class HuellaTBAIType
    {
        /// <summary>
        /// Left null for the first invoice of a trail, so the element is then omitted; otherwise it
        /// points to the last invoice pushed to the receipt trail.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EncadenamientoFacturaAnteriorType EncadenamientoFacturaAnterior { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public SoftwareFacturacionType Software { get; set; }
    }

    public class EncadenamientoFacturaAnteriorType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string SerieFacturaAnterior { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string NumFacturaAnterior { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string FechaExpedicionFacturaAnterior { get; set; }

        /// <summary>
        /// The helper stores at most the first 100 characters of the previous invoice's signature
        /// value here.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string SignatureValueFirmaFacturaAnterior { get; set; }
    }

    public class SoftwareFacturacionType
    {
        /// <summary>
        /// Filled from the Spain client configuration; when that configuration is missing the value
        /// is null and the element is not written.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string LicenciaTBAI { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EntidadDesarrolladoraType EntidadDesarrolladora { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string Nombre { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string Version { get; set; }
    }

    public class EntidadDesarrolladoraType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string NIF { get; set; }
    }

    /// <summary>
    /// An XmlSerializer for this type accepts only a root element named TicketBaiResponse in
    /// urn:ticketbai:emision.
    /// </summary>
    [XmlRoot("TicketBaiResponse", Namespace = "urn:ticketbai:emision", IsNullable = false)]
    public class TicketBaiResponse
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public SalidaType Salida { get; set; }
    }

    public class SalidaType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string IdentificadorTBAI { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string Estado { get; set; }

        /// <summary>
        /// Wrapper ResultadosValidacion with one ResultadoValidacion item per entry.
        /// </summary>
        [XmlArray(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem("ResultadoValidacion", IsNullable = false, Form = XmlSchemaForm.Unqualified)]
        public ResultadoValidacionType[] ResultadosValidacion { get; set; }
    }

    public class ResultadoValidacionType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string Codigo { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string Descripcion { get; set; }
    }

    public enum CausaExencionType { E1, E2, E3, E4, E5, E6 }

    public enum CausaNoSujetaType { OT, RL }

    // ISO 3166-1 alpha-2 codes of the schema's country list.
    public enum CountryType2
    {
        /// <summary>
        /// Written and read by member name, not by number; the order is not alphabetical, so
        /// numeric values carry no meaning. The default value 0 is AF, which the helper assigns
        /// when no country is found, while CodigoPaisSpecified stays false so nothing is written.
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
