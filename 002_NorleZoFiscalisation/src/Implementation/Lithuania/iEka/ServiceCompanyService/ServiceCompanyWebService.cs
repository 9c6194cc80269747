namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService
{
    // Service contract and message wrappers of the i.EKA service-company web service (serviceCompanyWs) that ServiceCompanyWebServiceClient calls.
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://service-company.ieka.vmi.lt", ConfigurationName="NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService")]
    [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
    public interface ServiceCompanyWebService
    {
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        CancelSecurityModuleIntermediateCertificateResponse1 CancelSecurityModuleIntermediateCertificate(CancelSecurityModuleIntermediateCertificate request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<CancelSecurityModuleIntermediateCertificateResponse1> CancelSecurityModuleIntermediateCertificateAsync(CancelSecurityModuleIntermediateCertificate request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        GetSecurityModuleIntermediateCertificateResponse1 GetSecurityModuleIntermediateCertificate(GetSecurityModuleIntermediateCertificate request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<GetSecurityModuleIntermediateCertificateResponse1> GetSecurityModuleIntermediateCertificateAsync(GetSecurityModuleIntermediateCertificate request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        GetCertificatePublicKeyResponse1 GetCertificatePublicKey(GetCertificatePublicKey request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<GetCertificatePublicKeyResponse1> GetCertificatePublicKeyAsync(GetCertificatePublicKey request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        CancelTransportModuleIntermediateCertificateResponse1 CancelTransportModuleIntermediateCertificate(CancelTransportModuleIntermediateCertificate request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<CancelTransportModuleIntermediateCertificateResponse1> CancelTransportModuleIntermediateCertificateAsync(CancelTransportModuleIntermediateCertificate request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        GetTransportModuleIntermediateCertificateResponse1 GetTransportModuleIntermediateCertificate(GetTransportModuleIntermediateCertificate request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<GetTransportModuleIntermediateCertificateResponse1> GetTransportModuleIntermediateCertificateAsync(GetTransportModuleIntermediateCertificate request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        ProvideInfoToCrossedOutEmployeeCertificateResponse1 ProvideInfoToCrossedOutEmployeeCertificate(ProvideInfoToCrossedOutEmployeeCertificate request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<ProvideInfoToCrossedOutEmployeeCertificateResponse1> ProvideInfoToCrossedOutEmployeeCertificateAsync(ProvideInfoToCrossedOutEmployeeCertificate request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        GetCashRegisterModelsResponse1 GetCashRegisterModels(GetCashRegisterModels request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<GetCashRegisterModelsResponse1> GetCashRegisterModelsAsync(GetCashRegisterModels request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        GetServiceOrganizationDataResponse1 GetServiceOrganizationData(GetServiceOrganizationData request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<GetServiceOrganizationDataResponse1> GetServiceOrganizationDataAsync(GetServiceOrganizationData request);
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CancelSecurityModuleIntermediateCertificate
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service-company.ieka.vmi.lt", Order=0)]
        public CancelSecurityModuleIntermediateCertificateRequest CancelSecurityModuleIntermediateCertificateRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CancelSecurityModuleIntermediateCertificateResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service-company.ieka.vmi.lt", Order=0)]
        public CancelSecurityModuleIntermediateCertificateResponse CancelSecurityModuleIntermediateCertificateResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetSecurityModuleIntermediateCertificate
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service-company.ieka.vmi.lt", Order=0)]
        public GetSecurityModuleIntermediateCertificateRequest GetSecurityModuleIntermediateCertificateRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetSecurityModuleIntermediateCertificateResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service-company.ieka.vmi.lt", Order=0)]
        public GetSecurityModuleIntermediateCertificateResponse GetSecurityModuleIntermediateCertificateResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetCertificatePublicKey
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service-company.ieka.vmi.lt", Order=0)]
        public GetCertificatePublicKeyRequest GetCertificatePublicKeyRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetCertificatePublicKeyResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service-company.ieka.vmi.lt", Order=0)]
        public GetCertificatePublicKeyResponse GetCertificatePublicKeyResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CancelTransportModuleIntermediateCertificate
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service-company.ieka.vmi.lt", Order=0)]
        public CancelTransportModuleIntermediateCertificateRequest CancelTransportModuleIntermediateCertificateRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CancelTransportModuleIntermediateCertificateResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service-company.ieka.vmi.lt", Order=0)]
        public CancelTransportModuleIntermediateCertificateResponse CancelTransportModuleIntermediateCertificateResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetTransportModuleIntermediateCertificate
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service-company.ieka.vmi.lt", Order=0)]
        public GetTransportModuleIntermediateCertificateRequest GetTransportModuleIntermediateCertificateRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetTransportModuleIntermediateCertificateResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service-company.ieka.vmi.lt", Order=0)]
        public GetTransportModuleIntermediateCertificateResponse GetTransportModuleIntermediateCertificateResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ProvideInfoToCrossedOutEmployeeCertificate
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service-company.ieka.vmi.lt", Order=0)]
        public ProvideInfoToCrossedOutEmployeeCertificateRequest ProvideInfoToCrossedOutEmployeeCertificateRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ProvideInfoToCrossedOutEmployeeCertificateResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service-company.ieka.vmi.lt", Order=0)]
        public ProvideInfoToCrossedOutEmployeeCertificateResponse ProvideInfoToCrossedOutEmployeeCertificateResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetCashRegisterModels
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service-company.ieka.vmi.lt", Order=0)]
        public GetCashRegisterModelsRequest GetCashRegisterModelsRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetCashRegisterModelsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service-company.ieka.vmi.lt", Order=0)]
        public GetCashRegisterModelsResponse GetCashRegisterModelsResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetServiceOrganizationData
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service-company.ieka.vmi.lt", Order=0)]
        public GetServiceOrganizationDataRequest GetServiceOrganizationDataRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetServiceOrganizationDataResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service-company.ieka.vmi.lt", Order=0)]
        public GetServiceOrganizationDataResponse GetServiceOrganizationDataResponse;
    }
}
