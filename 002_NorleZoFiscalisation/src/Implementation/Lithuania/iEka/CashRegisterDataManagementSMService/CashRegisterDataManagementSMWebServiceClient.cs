namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.CashRegisterDataManagementSMService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    public class CashRegisterDataManagementSMWebServiceClient : System.ServiceModel.ClientBase<CashRegisterDataManagementSMWebService>, CashRegisterDataManagementSMWebService {
        public CashRegisterDataManagementSMWebServiceClient() : 
                base(CashRegisterDataManagementSMWebServiceClient.GetDefaultBinding(), CashRegisterDataManagementSMWebServiceClient.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.CashRegisterDataManagementSMWebService.ToString();
        }
        
        public CashRegisterDataManagementSMWebServiceClient(EndpointConfiguration endpointConfiguration) : 
                base(CashRegisterDataManagementSMWebServiceClient.GetBindingForEndpoint(endpointConfiguration), CashRegisterDataManagementSMWebServiceClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public CashRegisterDataManagementSMWebServiceClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(CashRegisterDataManagementSMWebServiceClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public CashRegisterDataManagementSMWebServiceClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(CashRegisterDataManagementSMWebServiceClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public CashRegisterDataManagementSMWebServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        GetSettingsCryptogramResponse1 CashRegisterDataManagementSMWebService.GetSettingsCryptogram(GetSettingsCryptogram request) {
            return base.Channel.GetSettingsCryptogram(request);
        }

        public GetSettingsCryptogramResponse GetSettingsCryptogram(GetSettingsCryptogramRequest GetSettingsCryptogramRequest) {
            GetSettingsCryptogram inValue = new GetSettingsCryptogram();
            inValue.GetSettingsCryptogramRequest = GetSettingsCryptogramRequest;
            GetSettingsCryptogramResponse1 retVal = ((CashRegisterDataManagementSMWebService)(this)).GetSettingsCryptogram(inValue);
            return retVal.GetSettingsCryptogramResponse;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.Threading.Tasks.Task<GetSettingsCryptogramResponse1> CashRegisterDataManagementSMWebService.GetSettingsCryptogramAsync(GetSettingsCryptogram request) {
            return base.Channel.GetSettingsCryptogramAsync(request);
        }

        public global::System.Threading.Tasks.Task<GetSettingsCryptogramResponse1> GetSettingsCryptogramAsync(GetSettingsCryptogramRequest GetSettingsCryptogramRequest) {
            GetSettingsCryptogram inValue = new GetSettingsCryptogram();
            inValue.GetSettingsCryptogramRequest = GetSettingsCryptogramRequest;
            return ((CashRegisterDataManagementSMWebService)(this)).GetSettingsCryptogramAsync(inValue);
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateSecurityModuleCertificateResponse1 CashRegisterDataManagementSMWebService.UpdateSecurityModuleCertificate(UpdateSecurityModuleCertificate request) {
            return base.Channel.UpdateSecurityModuleCertificate(request);
        }

        public UpdateSecurityModuleCertificateResponse UpdateSecurityModuleCertificate(UpdateSecurityModuleCertificateRequest UpdateSecurityModuleCertificateRequest) {
            UpdateSecurityModuleCertificate inValue = new UpdateSecurityModuleCertificate();
            inValue.UpdateSecurityModuleCertificateRequest = UpdateSecurityModuleCertificateRequest;
            UpdateSecurityModuleCertificateResponse1 retVal = ((CashRegisterDataManagementSMWebService)(this)).UpdateSecurityModuleCertificate(inValue);
            return retVal.UpdateSecurityModuleCertificateResponse;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.Threading.Tasks.Task<UpdateSecurityModuleCertificateResponse1> CashRegisterDataManagementSMWebService.UpdateSecurityModuleCertificateAsync(UpdateSecurityModuleCertificate request) {
            return base.Channel.UpdateSecurityModuleCertificateAsync(request);
        }

        public global::System.Threading.Tasks.Task<UpdateSecurityModuleCertificateResponse1> UpdateSecurityModuleCertificateAsync(UpdateSecurityModuleCertificateRequest UpdateSecurityModuleCertificateRequest) {
            UpdateSecurityModuleCertificate inValue = new UpdateSecurityModuleCertificate();
            inValue.UpdateSecurityModuleCertificateRequest = UpdateSecurityModuleCertificateRequest;
            return ((CashRegisterDataManagementSMWebService)(this)).UpdateSecurityModuleCertificateAsync(inValue);
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        ActivateCashRegisterResponse1 CashRegisterDataManagementSMWebService.ActivateCashRegister(ActivateCashRegister request) {
            return base.Channel.ActivateCashRegister(request);
        }

        public ActivateCashRegisterResponse ActivateCashRegister(ActivateCashRegisterRequest ActivateCashRegisterRequest) {
            ActivateCashRegister inValue = new ActivateCashRegister();
            inValue.ActivateCashRegisterRequest = ActivateCashRegisterRequest;
            ActivateCashRegisterResponse1 retVal = ((CashRegisterDataManagementSMWebService)(this)).ActivateCashRegister(inValue);
            return retVal.ActivateCashRegisterResponse;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.Threading.Tasks.Task<ActivateCashRegisterResponse1> CashRegisterDataManagementSMWebService.ActivateCashRegisterAsync(ActivateCashRegister request) {
            return base.Channel.ActivateCashRegisterAsync(request);
        }

        public global::System.Threading.Tasks.Task<ActivateCashRegisterResponse1> ActivateCashRegisterAsync(ActivateCashRegisterRequest ActivateCashRegisterRequest) {
            ActivateCashRegister inValue = new ActivateCashRegister();
            inValue.ActivateCashRegisterRequest = ActivateCashRegisterRequest;
            return ((CashRegisterDataManagementSMWebService)(this)).ActivateCashRegisterAsync(inValue);
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        DeregisterCashRegisterResponse1 CashRegisterDataManagementSMWebService.DeregisterCashRegister(DeregisterCashRegister request) {
            return base.Channel.DeregisterCashRegister(request);
        }

        public DeregisterCashRegisterResponse DeregisterCashRegister(DeregisterCashRegisterRequest DeregisterCashRegisterRequest) {
            DeregisterCashRegister inValue = new DeregisterCashRegister();
            inValue.DeregisterCashRegisterRequest = DeregisterCashRegisterRequest;
            DeregisterCashRegisterResponse1 retVal = ((CashRegisterDataManagementSMWebService)(this)).DeregisterCashRegister(inValue);
            return retVal.DeregisterCashRegisterResponse;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.Threading.Tasks.Task<DeregisterCashRegisterResponse1> CashRegisterDataManagementSMWebService.DeregisterCashRegisterAsync(DeregisterCashRegister request) {
            return base.Channel.DeregisterCashRegisterAsync(request);
        }

        public global::System.Threading.Tasks.Task<DeregisterCashRegisterResponse1> DeregisterCashRegisterAsync(DeregisterCashRegisterRequest DeregisterCashRegisterRequest) {
            DeregisterCashRegister inValue = new DeregisterCashRegister();
            inValue.DeregisterCashRegisterRequest = DeregisterCashRegisterRequest;
            return ((CashRegisterDataManagementSMWebService)(this)).DeregisterCashRegisterAsync(inValue);
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateSymmetricKeyResponse1 CashRegisterDataManagementSMWebService.UpdateSymmetricKey(UpdateSymmetricKey request) {
            return base.Channel.UpdateSymmetricKey(request);
        }

        public UpdateSymmetricKeyResponse UpdateSymmetricKey(UpdateSymmetricKeyRequest UpdateSymmetricKeyRequest) {
            UpdateSymmetricKey inValue = new UpdateSymmetricKey();
            inValue.UpdateSymmetricKeyRequest = UpdateSymmetricKeyRequest;
            UpdateSymmetricKeyResponse1 retVal = ((CashRegisterDataManagementSMWebService)(this)).UpdateSymmetricKey(inValue);
            return retVal.UpdateSymmetricKeyResponse;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.Threading.Tasks.Task<UpdateSymmetricKeyResponse1> CashRegisterDataManagementSMWebService.UpdateSymmetricKeyAsync(UpdateSymmetricKey request) {
            return base.Channel.UpdateSymmetricKeyAsync(request);
        }

        public global::System.Threading.Tasks.Task<UpdateSymmetricKeyResponse1> UpdateSymmetricKeyAsync(UpdateSymmetricKeyRequest UpdateSymmetricKeyRequest) {
            UpdateSymmetricKey inValue = new UpdateSymmetricKey();
            inValue.UpdateSymmetricKeyRequest = UpdateSymmetricKeyRequest;
            return ((CashRegisterDataManagementSMWebService)(this)).UpdateSymmetricKeyAsync(inValue);
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        ProvideSettingsResponse1 CashRegisterDataManagementSMWebService.ProvideSettings(ProvideSettings request) {
            return base.Channel.ProvideSettings(request);
        }

        public ProvideSettingsResponse ProvideSettings(ProvideSettingsRequest ProvideSettingsRequest) {
            ProvideSettings inValue = new ProvideSettings();
            inValue.ProvideSettingsRequest = ProvideSettingsRequest;
            ProvideSettingsResponse1 retVal = ((CashRegisterDataManagementSMWebService)(this)).ProvideSettings(inValue);
            return retVal.ProvideSettingsResponse;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.Threading.Tasks.Task<ProvideSettingsResponse1> CashRegisterDataManagementSMWebService.ProvideSettingsAsync(ProvideSettings request) {
            return base.Channel.ProvideSettingsAsync(request);
        }

        public global::System.Threading.Tasks.Task<ProvideSettingsResponse1> ProvideSettingsAsync(ProvideSettingsRequest ProvideSettingsRequest) {
            ProvideSettings inValue = new ProvideSettings();
            inValue.ProvideSettingsRequest = ProvideSettingsRequest;
            return ((CashRegisterDataManagementSMWebService)(this)).ProvideSettingsAsync(inValue);
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        SuspendCashRegisterResponse1 CashRegisterDataManagementSMWebService.SuspendCashRegister(SuspendCashRegister request) {
            return base.Channel.SuspendCashRegister(request);
        }

        public SuspendCashRegisterResponse SuspendCashRegister(SuspendCashRegisterRequest SuspendCashRegisterRequest) {
            SuspendCashRegister inValue = new SuspendCashRegister();
            inValue.SuspendCashRegisterRequest = SuspendCashRegisterRequest;
            SuspendCashRegisterResponse1 retVal = ((CashRegisterDataManagementSMWebService)(this)).SuspendCashRegister(inValue);
            return retVal.SuspendCashRegisterResponse;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.Threading.Tasks.Task<SuspendCashRegisterResponse1> CashRegisterDataManagementSMWebService.SuspendCashRegisterAsync(SuspendCashRegister request) {
            return base.Channel.SuspendCashRegisterAsync(request);
        }

        public global::System.Threading.Tasks.Task<SuspendCashRegisterResponse1> SuspendCashRegisterAsync(SuspendCashRegisterRequest SuspendCashRegisterRequest) {
            SuspendCashRegister inValue = new SuspendCashRegister();
            inValue.SuspendCashRegisterRequest = SuspendCashRegisterRequest;
            return ((CashRegisterDataManagementSMWebService)(this)).SuspendCashRegisterAsync(inValue);
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        RegisterSecurityModuleCertificateResponse1 CashRegisterDataManagementSMWebService.RegisterSecurityModuleCertificate(RegisterSecurityModuleCertificate request) {
            return base.Channel.RegisterSecurityModuleCertificate(request);
        }

        public RegisterSecurityModuleCertificateResponse RegisterSecurityModuleCertificate(RegisterSecurityModuleCertificateRequest RegisterSecurityModuleCertificateRequest) {
            RegisterSecurityModuleCertificate inValue = new RegisterSecurityModuleCertificate();
            inValue.RegisterSecurityModuleCertificateRequest = RegisterSecurityModuleCertificateRequest;
            RegisterSecurityModuleCertificateResponse1 retVal = ((CashRegisterDataManagementSMWebService)(this)).RegisterSecurityModuleCertificate(inValue);
            return retVal.RegisterSecurityModuleCertificateResponse;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.Threading.Tasks.Task<RegisterSecurityModuleCertificateResponse1> CashRegisterDataManagementSMWebService.RegisterSecurityModuleCertificateAsync(RegisterSecurityModuleCertificate request) {
            return base.Channel.RegisterSecurityModuleCertificateAsync(request);
        }

        public global::System.Threading.Tasks.Task<RegisterSecurityModuleCertificateResponse1> RegisterSecurityModuleCertificateAsync(RegisterSecurityModuleCertificateRequest RegisterSecurityModuleCertificateRequest) {
            RegisterSecurityModuleCertificate inValue = new RegisterSecurityModuleCertificate();
            inValue.RegisterSecurityModuleCertificateRequest = RegisterSecurityModuleCertificateRequest;
            return ((CashRegisterDataManagementSMWebService)(this)).RegisterSecurityModuleCertificateAsync(inValue);
        }
        
        public virtual global::System.Threading.Tasks.Task OpenAsync() {
            return global::System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.CashRegisterDataManagementSMWebService)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Es wurde kein Endpunkt mit dem Namen \"{0}\" gefunden.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.CashRegisterDataManagementSMWebService)) {
                return new System.ServiceModel.EndpointAddress("https://ieka-cr-ws-demo.vmi.lt/services/v1/cashRegisterDataManagementSMWs");
            }
            throw new System.InvalidOperationException(string.Format("Es wurde kein Endpunkt mit dem Namen \"{0}\" gefunden.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return CashRegisterDataManagementSMWebServiceClient.GetBindingForEndpoint(EndpointConfiguration.CashRegisterDataManagementSMWebService);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return CashRegisterDataManagementSMWebServiceClient.GetEndpointAddress(EndpointConfiguration.CashRegisterDataManagementSMWebService);
        }
        
        public enum EndpointConfiguration {
            
            CashRegisterDataManagementSMWebService,
        }
    }
}
