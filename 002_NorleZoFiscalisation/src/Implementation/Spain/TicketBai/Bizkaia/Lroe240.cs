/*
 * XmlSerializer classes for the Bizkaia LROE model 240 registration request and its answer. The
 * request root carries a header (model, chapter, optional subchapter, operation, version, fiscal
 * year, taxpayer) and the issued invoices. Each invoice is the raw TicketBAI file, written as
 * base64. The answer root lists one registration status per record. Child elements are
 * unqualified, so only the two roots carry the schema namespaces.
 */
namespace NorleZo.Fiscalisation.Implementation.Spain.Bizkaia.Lroe
{
    using System.Xml.Schema;
    using System.Xml.Serialization;

    // Schema classes of the Bizkaia LROE model 240 (chapter 1.1, invoices issued with guarantee software): the
    // registration request that wraps the signed TicketBAI files and its answer; only the members used.

    internal static class LroeNs
    {
        /// <summary>
        /// Used only by the XmlRoot of the request class; the answer class takes the second
        /// namespace.
        /// </summary>
        internal const string Peticion = "https://www.batuz.eus/fitxategiak/batuz/LROE/esquemas/LROE_PJ_240_1_1_FacturasEmitidas_ConSG_AltaPeticion_V1_0_2.xsd";
        internal const string Respuesta = "https://www.batuz.eus/fitxategiak/batuz/LROE/esquemas/LROE_PJ_240_1_1_FacturasEmitidas_ConSG_AltaRespuesta_V1_0_1.xsd";
    }

    [XmlRoot(Namespace = LroeNs.Peticion, IsNullable = false)]
    public class LROEPJ240FacturasEmitidasConSGAltaPeticion
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public Cabecera240Type Cabecera { get; set; }

        /// <summary>
        /// Written as a FacturasEmitidas element wrapping one FacturaEmitida element per entry.
        /// </summary>
        [XmlArray(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem("FacturaEmitida", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public DetalleEmitidaConSGCodificadoType[] FacturasEmitidas { get; set; }
    }

    public class Cabecera240Type
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public Modelo240Enum Modelo { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public CapituloModelo240Enum Capitulo { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public SubcapituloModelo240Enum Subcapitulo { get; set; }

        /// <summary>
        /// XmlSerializer writes Subcapitulo only when this is true, and sets it to true when the
        /// element is present on reading; leaving it false drops the subchapter from the header.
        /// </summary>
        [XmlIgnore]
        public bool SubcapituloSpecified { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public OperacionEnum Operacion { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public IDVersionEnum Version { get; set; }

        /// <summary>
        /// The fiscal year, written as a plain integer.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int Ejercicio { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public NIFPersonaType ObligadoTributario { get; set; }
    }

    public class NIFPersonaType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string NIF { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string ApellidosNombreRazonSocial { get; set; }
    }

    public class DetalleEmitidaConSGCodificadoType
    {
        /// <summary>
        /// The TicketBAI file bytes, base64-encoded in the XML text.
        /// </summary>
        [XmlElement(DataType = "base64Binary", Form = XmlSchemaForm.Unqualified)]
        public byte[] TicketBai { get; set; }
    }

    [XmlRoot(Namespace = LroeNs.Respuesta, IsNullable = false)]
    public class LROEPJ240FacturasEmitidasConSGAltaRespuesta
    {
        /// <summary>
        /// Read as a Registros element wrapping one Registro element per record.
        /// </summary>
        [XmlArray(Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem("Registro", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public RespuestaRegistroType[] Registros { get; set; }
    }

    public class RespuestaRegistroType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public SituacionRegistroType SituacionRegistro { get; set; }
    }

    public class SituacionRegistroType
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public EstadoRegistroEnum EstadoRegistro { get; set; }
    }

    /// <summary>
    /// Each of these one-member enums writes its XmlEnum text in place of the member name, e.g.
    /// Item11 is written as 1.1.
    /// </summary>
    public enum Modelo240Enum { [XmlEnum("240")] Item240 }

    public enum CapituloModelo240Enum { [XmlEnum("1")] Item1 }

    public enum SubcapituloModelo240Enum { [XmlEnum("1.1")] Item11 }

    /// <summary>
    /// A00 has no XmlEnum attribute, so its name is written unchanged.
    /// </summary>
    public enum OperacionEnum { A00 }

    public enum IDVersionEnum { [XmlEnum("1.0")] Item10 }

    /// <summary>
    /// Names are read as they stand; a status text other than these three makes XmlSerializer throw
    /// when reading the answer.
    /// </summary>
    public enum EstadoRegistroEnum { Correcto, AceptadoConErrores, Incorrecto }
}
