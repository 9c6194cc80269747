/*
 * Declares the SOAP contract of a NIF check. VNifV2Async sends an Entrada whose body is an array
 * of Contribuyente elements carrying Nif and Nombre, and it returns a Salida whose array repeats
 * Nif and Nombre with a Resultado for each entry. The messages are serialized with XmlSerializer.
 */
namespace ServiceReference1
{
    using System.ServiceModel;
    using System.Threading.Tasks;
    using System.Xml.Serialization;

    // Contract and schema classes of the AEAT NIF check service (VNifV2SOAP) that VNifV2Client calls.

    [ServiceContract(Namespace = "http://www2.agenciatributaria.gob.es/static_files/common/internet/dep/aplicaciones/es/aeat/burt/jdit/ws/VNifV2.wsdl", ConfigurationName = "ServiceReference1.VNifV2")]
    public interface VNifV2
    {
        /// <summary>
        /// The empty Action sends the request with an empty SOAPAction, and ReplyAction "*" accepts
        /// a reply with any action.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<Salida> VNifV2Async(Entrada request);
    }

    /// <summary>
    /// Because the message is unwrapped, the array element itself forms the body, with no wrapper
    /// element around it.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class Entrada
    {
        [MessageBodyMember(Namespace = "http://www2.agenciatributaria.gob.es/static_files/common/internet/dep/aplicaciones/es/aeat/burt/jdit/ws/VNifV2Ent.xsd", Order = 0)]
        [XmlArrayItem("Contribuyente", IsNullable = false)]
        public VNifV2EntContribuyente[] VNifV2Ent;
    }

    /// <summary>
    /// The reply is unwrapped as well, so the VNifV2Sal array is read directly from the body.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class Salida
    {
        [MessageBodyMember(Namespace = "http://www2.agenciatributaria.gob.es/static_files/common/internet/dep/aplicaciones/es/aeat/burt/jdit/ws/VNifV2Sal.xsd", Order = 0)]
        [XmlArrayItem("Contribuyente", IsNullable = false)]
        public VNifV2SalContribuyente[] VNifV2Sal;
    }

    [XmlType(AnonymousType = true, Namespace = "http://www2.agenciatributaria.gob.es/static_files/common/internet/dep/aplicaciones/es/aeat/burt/jdit/ws/VNifV2Ent.xsd")]
    public class VNifV2EntContribuyente
    {
        public string Nif { get; set; }

        public string Nombre { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www2.agenciatributaria.gob.es/static_files/common/internet/dep/aplicaciones/es/aeat/burt/jdit/ws/VNifV2Sal.xsd")]
    public class VNifV2SalContribuyente
    {
        public string Nif { get; set; }

        public string Nombre { get; set; }

        /// <summary>
        /// Resultado is read from the reply as plain text and is not parsed here.
        /// </summary>
        public string Resultado { get; set; }
    }
}
