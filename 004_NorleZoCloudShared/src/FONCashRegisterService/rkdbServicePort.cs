using System.ServiceModel;
using System.Threading.Tasks;

namespace FONCashRegisterService
{
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [ServiceContract(Namespace = "https://finanzonline.bmf.gv.at/fon/ws/rkdb", ConfigurationName = "FONCashRegisterService.rkdbServicePort")]
    public interface rkdbServicePort
    {
        [OperationContract(Action = "rkdb", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        rkdbResponse1 rkdb(rkdbRequest1 request);

        [OperationContract(Action = "rkdb", ReplyAction = "*")]
        Task<rkdbResponse1> rkdbAsync(rkdbRequest1 request);
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlType(Namespace = "https://finanzonline.bmf.gv.at/fon/ws/rkdb")]
    public class rkdbRequest
    {
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlType(Namespace = "https://finanzonline.bmf.gv.at/fon/ws/rkdb")]
    public class rkdbResponse
    {
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [MessageContract(IsWrapped = false)]
    public class rkdbRequest1
    {
        [MessageBodyMember(Namespace = "https://finanzonline.bmf.gv.at/fon/ws/rkdb", Order = 0)]
        public rkdbRequest rkdbRequest;
    }

    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [MessageContract(IsWrapped = false)]
    public class rkdbResponse1
    {
        [MessageBodyMember(Namespace = "https://finanzonline.bmf.gv.at/fon/ws/rkdb", Order = 0)]
        public rkdbResponse rkdbResponse;
    }
}
