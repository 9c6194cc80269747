namespace UidCheck {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="uidAbfrageServiceRequest", WrapperNamespace="https://finanzonline.bmf.gv.at/fon/ws/uidAbfrage", IsWrapped=true)]
    public class uidAbfrageServiceRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="uidAbfrageServiceResponse", WrapperNamespace="https://finanzonline.bmf.gv.at/fon/ws/uidAbfrage", IsWrapped=true)]
    public class uidAbfrageServiceResponse {
    }
}
