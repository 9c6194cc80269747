namespace UidCheck {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="https://finanzonline.bmf.gv.at/fon/ws/uidAbfrage", ConfigurationName="UidCheck.uidAbfragePort")]
    public interface uidAbfragePort {
        
        [System.ServiceModel.OperationContractAttribute(Action="uidAbfrage", ReplyAction="*")]
        System.Threading.Tasks.Task<uidAbfrageServiceResponse> uidAbfrageAsync(uidAbfrageServiceRequest request);
    }
}
