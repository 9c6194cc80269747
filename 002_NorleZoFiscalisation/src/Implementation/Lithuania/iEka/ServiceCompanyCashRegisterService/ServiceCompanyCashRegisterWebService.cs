namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyCashRegisterService
{
    // Service contract and message wrappers of the i.EKA cash-register registration web service (serviceCompanyCashRegisterWs) that ServiceCompanyCashRegisterWebServiceClient calls.
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://cash-register.ieka.vmi.lt", ConfigurationName="NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyCashRegisterService.ServiceCompanyCashRegisterWebService")]
    [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
    public interface ServiceCompanyCashRegisterWebService
    {
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        CancelCashRegisterResponse1 CancelCashRegister(CancelCashRegister request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<CancelCashRegisterResponse1> CancelCashRegisterAsync(CancelCashRegister request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        GetBusinessAddressResponse1 GetBusinessAddress(GetBusinessAddress request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<GetBusinessAddressResponse1> GetBusinessAddressAsync(GetBusinessAddress request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        RegisterTransportModuleCertificateResponse1 RegisterTransportModuleCertificate(RegisterTransportModuleCertificate request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<RegisterTransportModuleCertificateResponse1> RegisterTransportModuleCertificateAsync(RegisterTransportModuleCertificate request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        SubmitCashRegisterPreventionWorkResponse SubmitCashRegisterPreventionWork(SubmitCashRegisterPreventionWork request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<SubmitCashRegisterPreventionWorkResponse> SubmitCashRegisterPreventionWorkAsync(SubmitCashRegisterPreventionWork request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        RegisterCashRegisterResponse1 RegisterCashRegister(RegisterCashRegister request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<RegisterCashRegisterResponse1> RegisterCashRegisterAsync(RegisterCashRegister request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        ChangeServiceCompanyResponse1 ChangeServiceCompany(ChangeServiceCompany request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<ChangeServiceCompanyResponse1> ChangeServiceCompanyAsync(ChangeServiceCompany request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        GetServicedUserCashRegisterInformationByRegistrationIDResponse1 GetServicedUserCashRegisterInformationByRegistrationID(GetServicedUserCashRegisterInformationByRegistrationID request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<GetServicedUserCashRegisterInformationByRegistrationIDResponse1> GetServicedUserCashRegisterInformationByRegistrationIDAsync(GetServicedUserCashRegisterInformationByRegistrationID request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        UpdateCashRegisterVersionsResponse1 UpdateCashRegisterVersions(UpdateCashRegisterVersions request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<UpdateCashRegisterVersionsResponse1> UpdateCashRegisterVersionsAsync(UpdateCashRegisterVersions request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        UpdateTransportModuleCertificateResponse1 UpdateTransportModuleCertificate(UpdateTransportModuleCertificate request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<UpdateTransportModuleCertificateResponse1> UpdateTransportModuleCertificateAsync(UpdateTransportModuleCertificate request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        GetServicedCashRegistersResponse1 GetServicedCashRegisters(GetServicedCashRegisters request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<GetServicedCashRegistersResponse1> GetServicedCashRegistersAsync(GetServicedCashRegisters request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        UpdateCashRegisterAddressResponse1 UpdateCashRegisterAddress(UpdateCashRegisterAddress request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<UpdateCashRegisterAddressResponse1> UpdateCashRegisterAddressAsync(UpdateCashRegisterAddress request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        ReregisterCashRegisterResponse1 ReregisterCashRegister(ReregisterCashRegister request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<ReregisterCashRegisterResponse1> ReregisterCashRegisterAsync(ReregisterCashRegister request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        UpdateCashRegisterResponse1 UpdateCashRegister(UpdateCashRegister request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<UpdateCashRegisterResponse1> UpdateCashRegisterAsync(UpdateCashRegister request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        GetServicedCashRegisterInformationByRegistrationIDResponse1 GetServicedCashRegisterInformationByRegistrationID(GetServicedCashRegisterInformationByRegistrationID request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<GetServicedCashRegisterInformationByRegistrationIDResponse1> GetServicedCashRegisterInformationByRegistrationIDAsync(GetServicedCashRegisterInformationByRegistrationID request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        GetServicedUserCashRegistersResponse1 GetServicedUserCashRegisters(GetServicedUserCashRegisters request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<GetServicedUserCashRegistersResponse1> GetServicedUserCashRegistersAsync(GetServicedUserCashRegisters request);
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CancelCashRegister
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public CancelCashRegisterRequest CancelCashRegisterRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CancelCashRegisterResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public CancelCashRegisterResponse CancelCashRegisterResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetBusinessAddress
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public GetBusinessAddressRequest GetBusinessAddressRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetBusinessAddressResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public GetBusinessAddressResponse GetBusinessAddressResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RegisterTransportModuleCertificate
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public RegisterTransportModuleCertificateRequest RegisterTransportModuleCertificateRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RegisterTransportModuleCertificateResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public RegisterTransportModuleCertificateResponse RegisterTransportModuleCertificateResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubmitCashRegisterPreventionWork
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public SubmitCashRegisterPreventionWorksRequest SubmitCashRegisterPreventionWorksRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubmitCashRegisterPreventionWorkResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public SubmitCashRegisterPreventionWorksResponse SubmitCashRegisterPreventionWorksResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RegisterCashRegister
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public RegisterCashRegisterRequest RegisterCashRegisterRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RegisterCashRegisterResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public RegisterCashRegisterResponse RegisterCashRegisterResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ChangeServiceCompany
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public ChangeServiceCompanyRequest ChangeServiceCompanyRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ChangeServiceCompanyResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public ChangeServiceCompanyResponse ChangeServiceCompanyResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetServicedUserCashRegisterInformationByRegistrationID
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public GetServicedUserCashRegisterInformationByRegistrationIDRequest GetServicedUserCashRegisterInformationByRegistrationIDRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetServicedUserCashRegisterInformationByRegistrationIDResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public GetServicedUserCashRegisterInformationByRegistrationIDResponse GetServicedUserCashRegisterInformationByRegistrationIDResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UpdateCashRegisterVersions
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public UpdateCashRegisterVersionsRequest UpdateCashRegisterVersionsRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UpdateCashRegisterVersionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public UpdateCashRegisterVersionsResponse UpdateCashRegisterVersionsResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UpdateTransportModuleCertificate
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public UpdateTransportModuleCertificateRequest UpdateTransportModuleCertificateRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UpdateTransportModuleCertificateResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public UpdateTransportModuleCertificateResponse UpdateTransportModuleCertificateResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetServicedCashRegisters
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public GetServicedCashRegistersRequest GetServicedCashRegistersRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetServicedCashRegistersResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public GetServicedCashRegistersResponse GetServicedCashRegistersResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UpdateCashRegisterAddress
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public UpdateCashRegisterAddressRequest UpdateCashRegisterAddressRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UpdateCashRegisterAddressResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public UpdateCashRegisterAddressResponse UpdateCashRegisterAddressResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ReregisterCashRegister
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public ReregisterCashRegisterRequest ReregisterCashRegisterRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ReregisterCashRegisterResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public ReregisterCashRegisterResponse ReregisterCashRegisterResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UpdateCashRegister
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public UpdateCashRegisterRequest UpdateCashRegisterRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UpdateCashRegisterResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public UpdateCashRegisterResponse UpdateCashRegisterResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetServicedCashRegisterInformationByRegistrationID
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public GetServicedCashRegisterInformationByRegistrationIDRequest GetServicedCashRegisterInformationByRegistrationIDRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetServicedCashRegisterInformationByRegistrationIDResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public GetServicedCashRegisterInformationByRegistrationIDResponse GetServicedCashRegisterInformationByRegistrationIDResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetServicedUserCashRegisters
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public GetServicedUserCashRegistersRequest GetServicedUserCashRegistersRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetServicedUserCashRegistersResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register.ieka.vmi.lt", Order=0)]
        public GetServicedUserCashRegistersResponse GetServicedUserCashRegistersResponse;
    }
}
