/*
 * Defines the SOAP side of the VERI*FACTU calls. It has two service contracts, one per port; the
 * message contracts put the serializable bodies straight into the SOAP body; and a client
 * implements the first contract over a WCF channel. A caller builds a RegFactuSistemaFacturacion
 * or ConsultaFactuSistemaFacturacionType, passes it to the client's public method, and reads the
 * answer body from the field of the returned response.
 */
namespace Verifactu
{
    using System.ServiceModel;
    using System.Threading.Tasks;

    // Service contract, message contracts and client of the AEAT SistemaFacturacion service (VerifactuSOAP and
    // RequerimientoSOAP ports) that the Spanish module calls.

    [ServiceContract(Namespace = "https://www2.agenciatributaria.gob.es/static_files/common/internet/dep/aplicaciones/es/aeat/tike/cont/ws/SistemaFacturacion.wsdl", ConfigurationName = "Verifactu.sfPortTypeVerifactu")]
    public interface sfPortTypeVerifactu
    {
        /// <summary>
        /// An empty Action sends an empty SOAPAction, and ReplyAction "*" accepts a reply whatever
        /// action it carries. SupportFaults makes XmlSerializer read SOAP fault details as well.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<RegFactuSistemaFacturacionResponse> RegFactuSistemaFacturacionAsync(RegFactuSistemaFacturacionRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<ConsultaFactuSistemaFacturacionResponse> ConsultaFactuSistemaFacturacionAsync(ConsultaFactuSistemaFacturacionRequest request);
    }

    /// <summary>
    /// This contract has only the submission operation. The client below implements only
    /// sfPortTypeVerifactu.
    /// </summary>
    [ServiceContract(Namespace = "https://www2.agenciatributaria.gob.es/static_files/common/internet/dep/aplicaciones/es/aeat/tike/cont/ws/SistemaFacturacion.wsdl", ConfigurationName = "Verifactu.sfPortTypePorRequerimiento")]
    public interface sfPortTypePorRequerimiento
    {
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<RegFactuSistemaFacturacionResponse> RegFactuSistemaFacturacionAsync(RegFactuSistemaFacturacionRequest request);
    }

    /// <summary>
    /// Because the message is unwrapped, the body holds the member element directly, with no
    /// operation wrapper element. The element is named after the field, in the namespace given.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class RegFactuSistemaFacturacionRequest
    {
        [MessageBodyMember(Namespace = Ns.SuministroLR, Order = 0)]
        public RegFactuSistemaFacturacion RegFactuSistemaFacturacion;
    }

    [MessageContract(IsWrapped = false)]
    public class RegFactuSistemaFacturacionResponse
    {
        [MessageBodyMember(Namespace = Ns.RespuestaSuministro, Order = 0)]
        public RespuestaRegFactuSistemaFacturacionType RespuestaRegFactuSistemaFacturacion;
    }

    [MessageContract(IsWrapped = false)]
    public class ConsultaFactuSistemaFacturacionRequest
    {
        [MessageBodyMember(Namespace = Ns.ConsultaLR, Order = 0)]
        public ConsultaFactuSistemaFacturacionType ConsultaFactuSistemaFacturacion;
    }

    [MessageContract(IsWrapped = false)]
    public class ConsultaFactuSistemaFacturacionResponse
    {
        [MessageBodyMember(Namespace = Ns.RespuestaConsultaLR, Order = 0)]
        public RespuestaConsultaFactuSistemaFacturacionType RespuestaConsultaFactuSistemaFacturacion;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public class sfPortTypeVerifactuClient : ClientBase<sfPortTypeVerifactu>, sfPortTypeVerifactu
    {
        /// <summary>
        /// The only constructor takes the binding and endpoint in code, so no configuration section
        /// is read for them.
        /// </summary>
        public sfPortTypeVerifactuClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// The explicit interface implementation forwards the request message to the WCF channel,
        /// which serializes it and sends it.
        /// </summary>
        Task<RegFactuSistemaFacturacionResponse> sfPortTypeVerifactu.RegFactuSistemaFacturacionAsync(RegFactuSistemaFacturacionRequest request)
        {
            return base.Channel.RegFactuSistemaFacturacionAsync(request);
        }

        /// <summary>
        /// This wraps the body in a request message and calls through the interface cast, so the
        /// explicit implementation above does the send. The task completes with the response once
        /// it has been read.
        /// </summary>
        public Task<RegFactuSistemaFacturacionResponse> RegFactuSistemaFacturacionAsync(RegFactuSistemaFacturacion RegFactuSistemaFacturacion)
        {
            RegFactuSistemaFacturacionRequest inValue = new RegFactuSistemaFacturacionRequest();
            inValue.RegFactuSistemaFacturacion = RegFactuSistemaFacturacion;
            return ((sfPortTypeVerifactu)(this)).RegFactuSistemaFacturacionAsync(inValue);
        }

        Task<ConsultaFactuSistemaFacturacionResponse> sfPortTypeVerifactu.ConsultaFactuSistemaFacturacionAsync(ConsultaFactuSistemaFacturacionRequest request)
        {
            return base.Channel.ConsultaFactuSistemaFacturacionAsync(request);
        }

        /// <summary>
        /// This is the same wrapping and forwarding as for the submission, applied to a query body.
        /// </summary>
        public Task<ConsultaFactuSistemaFacturacionResponse> ConsultaFactuSistemaFacturacionAsync(ConsultaFactuSistemaFacturacionType ConsultaFactuSistemaFacturacion)
        {
            ConsultaFactuSistemaFacturacionRequest inValue = new ConsultaFactuSistemaFacturacionRequest();
            inValue.ConsultaFactuSistemaFacturacion = ConsultaFactuSistemaFacturacion;
            return ((sfPortTypeVerifactu)(this)).ConsultaFactuSistemaFacturacionAsync(inValue);
        }
    }
}
