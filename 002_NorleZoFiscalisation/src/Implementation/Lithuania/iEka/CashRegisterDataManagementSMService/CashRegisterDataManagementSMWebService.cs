namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.CashRegisterDataManagementSMService
{
    // Service contract and message wrappers of the i.EKA security-module data management web service (cashRegisterDataManagementSMWs); the data contracts (DataContracts.cs) use the DataContractSerializer.
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", ConfigurationName="NorleZo.Fiscalisation.Implementation.Lithuania.iEka.CashRegisterDataManagementSMService.CashRegisterDataManagementSMWebService")]
    public interface CashRegisterDataManagementSMWebService
    {
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        GetSettingsCryptogramResponse1 GetSettingsCryptogram(GetSettingsCryptogram request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<GetSettingsCryptogramResponse1> GetSettingsCryptogramAsync(GetSettingsCryptogram request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        UpdateSecurityModuleCertificateResponse1 UpdateSecurityModuleCertificate(UpdateSecurityModuleCertificate request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<UpdateSecurityModuleCertificateResponse1> UpdateSecurityModuleCertificateAsync(UpdateSecurityModuleCertificate request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        ActivateCashRegisterResponse1 ActivateCashRegister(ActivateCashRegister request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<ActivateCashRegisterResponse1> ActivateCashRegisterAsync(ActivateCashRegister request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        DeregisterCashRegisterResponse1 DeregisterCashRegister(DeregisterCashRegister request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<DeregisterCashRegisterResponse1> DeregisterCashRegisterAsync(DeregisterCashRegister request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        UpdateSymmetricKeyResponse1 UpdateSymmetricKey(UpdateSymmetricKey request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<UpdateSymmetricKeyResponse1> UpdateSymmetricKeyAsync(UpdateSymmetricKey request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        ProvideSettingsResponse1 ProvideSettings(ProvideSettings request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<ProvideSettingsResponse1> ProvideSettingsAsync(ProvideSettings request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        SuspendCashRegisterResponse1 SuspendCashRegister(SuspendCashRegister request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<SuspendCashRegisterResponse1> SuspendCashRegisterAsync(SuspendCashRegister request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        RegisterSecurityModuleCertificateResponse1 RegisterSecurityModuleCertificate(RegisterSecurityModuleCertificate request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<RegisterSecurityModuleCertificateResponse1> RegisterSecurityModuleCertificateAsync(RegisterSecurityModuleCertificate request);
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetSettingsCryptogram
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", Order=0)]
        public GetSettingsCryptogramRequest GetSettingsCryptogramRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetSettingsCryptogramResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", Order=0)]
        public GetSettingsCryptogramResponse GetSettingsCryptogramResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UpdateSecurityModuleCertificate
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", Order=0)]
        public UpdateSecurityModuleCertificateRequest UpdateSecurityModuleCertificateRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UpdateSecurityModuleCertificateResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", Order=0)]
        public UpdateSecurityModuleCertificateResponse UpdateSecurityModuleCertificateResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ActivateCashRegister
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", Order=0)]
        public ActivateCashRegisterRequest ActivateCashRegisterRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ActivateCashRegisterResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", Order=0)]
        public ActivateCashRegisterResponse ActivateCashRegisterResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DeregisterCashRegister
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", Order=0)]
        public DeregisterCashRegisterRequest DeregisterCashRegisterRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DeregisterCashRegisterResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", Order=0)]
        public DeregisterCashRegisterResponse DeregisterCashRegisterResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UpdateSymmetricKey
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", Order=0)]
        public UpdateSymmetricKeyRequest UpdateSymmetricKeyRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UpdateSymmetricKeyResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", Order=0)]
        public UpdateSymmetricKeyResponse UpdateSymmetricKeyResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ProvideSettings
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", Order=0)]
        public ProvideSettingsRequest ProvideSettingsRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ProvideSettingsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", Order=0)]
        public ProvideSettingsResponse ProvideSettingsResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SuspendCashRegister
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", Order=0)]
        public SuspendCashRegisterRequest SuspendCashRegisterRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SuspendCashRegisterResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", Order=0)]
        public SuspendCashRegisterResponse SuspendCashRegisterResponse;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RegisterSecurityModuleCertificate
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", Order=0)]
        public RegisterSecurityModuleCertificateRequest RegisterSecurityModuleCertificateRequest;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RegisterSecurityModuleCertificateResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://cash-register-data-management-sm.ieka.vmi.lt", Order=0)]
        public RegisterSecurityModuleCertificateResponse RegisterSecurityModuleCertificateResponse;
    }
}
