namespace NorleZo.Fiscalisation.Implementation.Spain.Bizkaia.Lroe
{
    using System.Xml.Serialization;

    // Schema classes of the Bizkaia LROE model 240 (chapter 1.1, invoices issued with guarantee software): the
    // registration request that wraps the signed TicketBAI files and its answer; only the members used.

    internal static class LroeNs
    {
        internal const string Peticion = "https://www.batuz.eus/fitxategiak/batuz/LROE/esquemas/LROE_PJ_240_1_1_FacturasEmitidas_ConSG_AltaPeticion_V1_0_2.xsd";
        internal const string Respuesta = "https://www.batuz.eus/fitxategiak/batuz/LROE/esquemas/LROE_PJ_240_1_1_FacturasEmitidas_ConSG_AltaRespuesta_V1_0_1.xsd";
    }

    [XmlRoot(Namespace = LroeNs.Peticion, IsNullable = false)]
    public class LROEPJ240FacturasEmitidasConSGAltaPeticion
    {
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Cabecera240Type Cabecera { get; set; }

        [XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItem("FacturaEmitida", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public DetalleEmitidaConSGCodificadoType[] FacturasEmitidas { get; set; }
    }

    public class Cabecera240Type
    {
        public Modelo240Enum Modelo { get; set; }

        public CapituloModelo240Enum Capitulo { get; set; }

        public SubcapituloModelo240Enum Subcapitulo { get; set; }

        [XmlIgnore]
        public bool SubcapituloSpecified { get; set; }

        public OperacionEnum Operacion { get; set; }

        public IDVersionEnum Version { get; set; }

        public int Ejercicio { get; set; }

        public NIFPersonaType ObligadoTributario { get; set; }
    }

    public class NIFPersonaType
    {
        public string NIF { get; set; }

        public string ApellidosNombreRazonSocial { get; set; }
    }

    public class DetalleEmitidaConSGCodificadoType
    {
        [XmlElement(DataType = "base64Binary")]
        public byte[] TicketBai { get; set; }
    }

    [XmlRoot(Namespace = LroeNs.Respuesta, IsNullable = false)]
    public class LROEPJ240FacturasEmitidasConSGAltaRespuesta
    {
        [XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItem("Registro", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public RespuestaRegistroType[] Registros { get; set; }
    }

    public class RespuestaRegistroType
    {
        public SituacionRegistroType SituacionRegistro { get; set; }
    }

    public class SituacionRegistroType
    {
        public EstadoRegistroEnum EstadoRegistro { get; set; }
    }

    public enum Modelo240Enum { [XmlEnum("240")] Item240 }

    public enum CapituloModelo240Enum { [XmlEnum("1")] Item1 }

    public enum SubcapituloModelo240Enum { [XmlEnum("1.1")] Item11 }

    public enum OperacionEnum { A00 }

    public enum IDVersionEnum { [XmlEnum("1.0")] Item10 }

    public enum EstadoRegistroEnum { Correcto, AceptadoConErrores, Incorrecto }
}
