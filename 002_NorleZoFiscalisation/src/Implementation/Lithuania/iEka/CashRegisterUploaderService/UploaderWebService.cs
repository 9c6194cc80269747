namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.CashRegisterUploaderService
{
    // Service contract and message wrappers of the i.EKA document uploader web service (uploaderWs) that UploaderWebServiceClient calls.
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://uploader.ieka.vmi.lt", ConfigurationName="NorleZo.Fiscalisation.Implementation.Lithuania.iEka.CashRegisterUploaderService.UploaderWebService")]
    [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
    public interface UploaderWebService
    {
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        SubmitFiscalDayResponse1 SubmitFiscalDay(SubmitFiscalDay request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<SubmitFiscalDayResponse1> SubmitFiscalDayAsync(SubmitFiscalDay request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        StateHistoryResponse1 StateHistory(StateHistory request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<StateHistoryResponse1> StateHistoryAsync(StateHistory request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        CheckStateResponse1 CheckState(CheckState request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<CheckStateResponse1> CheckStateAsync(CheckState request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        GetDocumentsWithErrorsResponse1 GetDocumentsWithErrors(GetDocumentsWithErrors request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<GetDocumentsWithErrorsResponse1> GetDocumentsWithErrorsAsync(GetDocumentsWithErrors request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        SubmitDocumentsResponse1 SubmitDocuments(SubmitDocuments request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<SubmitDocumentsResponse1> SubmitDocumentsAsync(SubmitDocuments request);
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubmitFiscalDay
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://uploader.ieka.vmi.lt", Order=0)]
        public SubmitFiscalDayRequest SubmitFiscalDayRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubmitFiscalDayResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://uploader.ieka.vmi.lt", Order=0)]
        public SubmitFiscalDayResponse SubmitFiscalDayResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class StateHistory
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://uploader.ieka.vmi.lt", Order=0)]
        public StateHistoryRequest StateHistoryRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class StateHistoryResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://uploader.ieka.vmi.lt", Order=0)]
        public StateHistoryResponse StateHistoryResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CheckState
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://uploader.ieka.vmi.lt", Order=0)]
        public CheckStateRequest CheckStateRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CheckStateResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://uploader.ieka.vmi.lt", Order=0)]
        public CheckStateResponse CheckStateResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetDocumentsWithErrors
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://uploader.ieka.vmi.lt", Order=0)]
        public GetDocumentsWithErrorsRequest GetDocumentsWithErrorsRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetDocumentsWithErrorsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://uploader.ieka.vmi.lt", Order=0)]
        public GetDocumentsWithErrorsResponse GetDocumentsWithErrorsResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubmitDocuments
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://uploader.ieka.vmi.lt", Order=0)]
        public SubmitDocumentsRequest SubmitDocumentsRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubmitDocumentsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://uploader.ieka.vmi.lt", Order=0)]
        public SubmitDocumentsResponse SubmitDocumentsResponse;
    }
}
