using ServiceReference2;

namespace NorleZo.Fiscalisation.Implementation.Slovakia.eKasa {
    // The eKasa service contract and the receipt message contracts the client in eKasaPort12.cs
    // implements (svcutil style, as RegisterLocationRequest1/Response1 there).

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://financnasprava.sk/ekasa/schema/v2", ConfigurationName="NorleZo.Fiscalisation.Implementation.Slovakia.eKasa.eKasaPort")]
    public interface eKasaPort {

        [System.ServiceModel.OperationContractAttribute(Action="http://ekasa.gov.sk/ekasa/v1/RegisterReceipt", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<RegisterReceiptResponse1> RegisterReceiptAsync(RegisterReceiptRequest1 request);

        [System.ServiceModel.OperationContractAttribute(Action="http://ekasa.gov.sk/ekasa/v1/RegisterLocation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<RegisterLocationResponse1> RegisterLocationAsync(RegisterLocationRequest1 request);
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RegisterReceiptRequest1 {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://financnasprava.sk/ekasa/schema/v2", Order=0)]
        public RegisterReceiptRequest RegisterReceiptRequest;

        public RegisterReceiptRequest1() {
        }

        public RegisterReceiptRequest1(RegisterReceiptRequest RegisterReceiptRequest) {
            this.RegisterReceiptRequest = RegisterReceiptRequest;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RegisterReceiptResponse1 {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://financnasprava.sk/ekasa/schema/v2", Order=0)]
        public RegisterReceiptResponse RegisterReceiptResponse;

        public RegisterReceiptResponse1() {
        }

        public RegisterReceiptResponse1(RegisterReceiptResponse RegisterReceiptResponse) {
            this.RegisterReceiptResponse = RegisterReceiptResponse;
        }
    }
}
