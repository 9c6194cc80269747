namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyCashRegisterService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ServiceCompanyCashRegisterWebServiceClient : System.ServiceModel.ClientBase<ServiceCompanyCashRegisterWebService>, ServiceCompanyCashRegisterWebService {
        
        public ServiceCompanyCashRegisterWebServiceClient() : 
                base(ServiceCompanyCashRegisterWebServiceClient.GetDefaultBinding(), ServiceCompanyCashRegisterWebServiceClient.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.ServiceCompanyCashRegisterWebService.ToString();
        }

        public ServiceCompanyCashRegisterWebServiceClient(EndpointConfiguration endpointConfiguration) : 
                base(ServiceCompanyCashRegisterWebServiceClient.GetBindingForEndpoint(endpointConfiguration), ServiceCompanyCashRegisterWebServiceClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }

        public ServiceCompanyCashRegisterWebServiceClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(ServiceCompanyCashRegisterWebServiceClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }

        public ServiceCompanyCashRegisterWebServiceClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(ServiceCompanyCashRegisterWebServiceClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }

        public ServiceCompanyCashRegisterWebServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CancelCashRegisterResponse1 ServiceCompanyCashRegisterWebService.CancelCashRegister(CancelCashRegister request) {
            return base.Channel.CancelCashRegister(request);
        }
        
        public CancelCashRegisterResponse CancelCashRegister(CancelCashRegisterRequest CancelCashRegisterRequest) {
            CancelCashRegister inValue = new CancelCashRegister();
            inValue.CancelCashRegisterRequest = CancelCashRegisterRequest;
            CancelCashRegisterResponse1 retVal = ((ServiceCompanyCashRegisterWebService)(this)).CancelCashRegister(inValue);
            return retVal.CancelCashRegisterResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CancelCashRegisterResponse1> ServiceCompanyCashRegisterWebService.CancelCashRegisterAsync(CancelCashRegister request) {
            return base.Channel.CancelCashRegisterAsync(request);
        }
        
        public System.Threading.Tasks.Task<CancelCashRegisterResponse1> CancelCashRegisterAsync(CancelCashRegisterRequest CancelCashRegisterRequest) {
            CancelCashRegister inValue = new CancelCashRegister();
            inValue.CancelCashRegisterRequest = CancelCashRegisterRequest;
            return ((ServiceCompanyCashRegisterWebService)(this)).CancelCashRegisterAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetBusinessAddressResponse1 ServiceCompanyCashRegisterWebService.GetBusinessAddress(GetBusinessAddress request) {
            return base.Channel.GetBusinessAddress(request);
        }
        
        public GetBusinessAddressResponse GetBusinessAddress(GetBusinessAddressRequest GetBusinessAddressRequest) {
            GetBusinessAddress inValue = new GetBusinessAddress();
            inValue.GetBusinessAddressRequest = GetBusinessAddressRequest;
            GetBusinessAddressResponse1 retVal = ((ServiceCompanyCashRegisterWebService)(this)).GetBusinessAddress(inValue);
            return retVal.GetBusinessAddressResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetBusinessAddressResponse1> ServiceCompanyCashRegisterWebService.GetBusinessAddressAsync(GetBusinessAddress request) {
            return base.Channel.GetBusinessAddressAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetBusinessAddressResponse1> GetBusinessAddressAsync(GetBusinessAddressRequest GetBusinessAddressRequest) {
            GetBusinessAddress inValue = new GetBusinessAddress();
            inValue.GetBusinessAddressRequest = GetBusinessAddressRequest;
            return ((ServiceCompanyCashRegisterWebService)(this)).GetBusinessAddressAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RegisterTransportModuleCertificateResponse1 ServiceCompanyCashRegisterWebService.RegisterTransportModuleCertificate(RegisterTransportModuleCertificate request) {
            return base.Channel.RegisterTransportModuleCertificate(request);
        }
        
        public RegisterTransportModuleCertificateResponse RegisterTransportModuleCertificate(RegisterTransportModuleCertificateRequest RegisterTransportModuleCertificateRequest) {
            RegisterTransportModuleCertificate inValue = new RegisterTransportModuleCertificate();
            inValue.RegisterTransportModuleCertificateRequest = RegisterTransportModuleCertificateRequest;
            RegisterTransportModuleCertificateResponse1 retVal = ((ServiceCompanyCashRegisterWebService)(this)).RegisterTransportModuleCertificate(inValue);
            return retVal.RegisterTransportModuleCertificateResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<RegisterTransportModuleCertificateResponse1> ServiceCompanyCashRegisterWebService.RegisterTransportModuleCertificateAsync(RegisterTransportModuleCertificate request) {
            return base.Channel.RegisterTransportModuleCertificateAsync(request);
        }
        
        public System.Threading.Tasks.Task<RegisterTransportModuleCertificateResponse1> RegisterTransportModuleCertificateAsync(RegisterTransportModuleCertificateRequest RegisterTransportModuleCertificateRequest) {
            RegisterTransportModuleCertificate inValue = new RegisterTransportModuleCertificate();
            inValue.RegisterTransportModuleCertificateRequest = RegisterTransportModuleCertificateRequest;
            return ((ServiceCompanyCashRegisterWebService)(this)).RegisterTransportModuleCertificateAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitCashRegisterPreventionWorkResponse ServiceCompanyCashRegisterWebService.SubmitCashRegisterPreventionWork(SubmitCashRegisterPreventionWork request) {
            return base.Channel.SubmitCashRegisterPreventionWork(request);
        }
        
        public SubmitCashRegisterPreventionWorksResponse SubmitCashRegisterPreventionWork(SubmitCashRegisterPreventionWorksRequest SubmitCashRegisterPreventionWorksRequest) {
            SubmitCashRegisterPreventionWork inValue = new SubmitCashRegisterPreventionWork();
            inValue.SubmitCashRegisterPreventionWorksRequest = SubmitCashRegisterPreventionWorksRequest;
            SubmitCashRegisterPreventionWorkResponse retVal = ((ServiceCompanyCashRegisterWebService)(this)).SubmitCashRegisterPreventionWork(inValue);
            return retVal.SubmitCashRegisterPreventionWorksResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SubmitCashRegisterPreventionWorkResponse> ServiceCompanyCashRegisterWebService.SubmitCashRegisterPreventionWorkAsync(SubmitCashRegisterPreventionWork request) {
            return base.Channel.SubmitCashRegisterPreventionWorkAsync(request);
        }
        
        public System.Threading.Tasks.Task<SubmitCashRegisterPreventionWorkResponse> SubmitCashRegisterPreventionWorkAsync(SubmitCashRegisterPreventionWorksRequest SubmitCashRegisterPreventionWorksRequest) {
            SubmitCashRegisterPreventionWork inValue = new SubmitCashRegisterPreventionWork();
            inValue.SubmitCashRegisterPreventionWorksRequest = SubmitCashRegisterPreventionWorksRequest;
            return ((ServiceCompanyCashRegisterWebService)(this)).SubmitCashRegisterPreventionWorkAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RegisterCashRegisterResponse1 ServiceCompanyCashRegisterWebService.RegisterCashRegister(RegisterCashRegister request) {
            return base.Channel.RegisterCashRegister(request);
        }
        
        public RegisterCashRegisterResponse RegisterCashRegister(RegisterCashRegisterRequest RegisterCashRegisterRequest) {
            RegisterCashRegister inValue = new RegisterCashRegister();
            inValue.RegisterCashRegisterRequest = RegisterCashRegisterRequest;
            RegisterCashRegisterResponse1 retVal = ((ServiceCompanyCashRegisterWebService)(this)).RegisterCashRegister(inValue);
            return retVal.RegisterCashRegisterResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<RegisterCashRegisterResponse1> ServiceCompanyCashRegisterWebService.RegisterCashRegisterAsync(RegisterCashRegister request) {
            return base.Channel.RegisterCashRegisterAsync(request);
        }
        
        public System.Threading.Tasks.Task<RegisterCashRegisterResponse1> RegisterCashRegisterAsync(RegisterCashRegisterRequest RegisterCashRegisterRequest) {
            RegisterCashRegister inValue = new RegisterCashRegister();
            inValue.RegisterCashRegisterRequest = RegisterCashRegisterRequest;
            return ((ServiceCompanyCashRegisterWebService)(this)).RegisterCashRegisterAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ChangeServiceCompanyResponse1 ServiceCompanyCashRegisterWebService.ChangeServiceCompany(ChangeServiceCompany request) {
            return base.Channel.ChangeServiceCompany(request);
        }
        
        public ChangeServiceCompanyResponse ChangeServiceCompany(ChangeServiceCompanyRequest ChangeServiceCompanyRequest) {
            ChangeServiceCompany inValue = new ChangeServiceCompany();
            inValue.ChangeServiceCompanyRequest = ChangeServiceCompanyRequest;
            ChangeServiceCompanyResponse1 retVal = ((ServiceCompanyCashRegisterWebService)(this)).ChangeServiceCompany(inValue);
            return retVal.ChangeServiceCompanyResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ChangeServiceCompanyResponse1> ServiceCompanyCashRegisterWebService.ChangeServiceCompanyAsync(ChangeServiceCompany request) {
            return base.Channel.ChangeServiceCompanyAsync(request);
        }
        
        public System.Threading.Tasks.Task<ChangeServiceCompanyResponse1> ChangeServiceCompanyAsync(ChangeServiceCompanyRequest ChangeServiceCompanyRequest) {
            ChangeServiceCompany inValue = new ChangeServiceCompany();
            inValue.ChangeServiceCompanyRequest = ChangeServiceCompanyRequest;
            return ((ServiceCompanyCashRegisterWebService)(this)).ChangeServiceCompanyAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetServicedUserCashRegisterInformationByRegistrationIDResponse1 ServiceCompanyCashRegisterWebService.GetServicedUserCashRegisterInformationByRegistrationID(GetServicedUserCashRegisterInformationByRegistrationID request) {
            return base.Channel.GetServicedUserCashRegisterInformationByRegistrationID(request);
        }
        
        public GetServicedUserCashRegisterInformationByRegistrationIDResponse GetServicedUserCashRegisterInformationByRegistrationID(GetServicedUserCashRegisterInformationByRegistrationIDRequest GetServicedUserCashRegisterInformationByRegistrationIDRequest) {
            GetServicedUserCashRegisterInformationByRegistrationID inValue = new GetServicedUserCashRegisterInformationByRegistrationID();
            inValue.GetServicedUserCashRegisterInformationByRegistrationIDRequest = GetServicedUserCashRegisterInformationByRegistrationIDRequest;
            GetServicedUserCashRegisterInformationByRegistrationIDResponse1 retVal = ((ServiceCompanyCashRegisterWebService)(this)).GetServicedUserCashRegisterInformationByRegistrationID(inValue);
            return retVal.GetServicedUserCashRegisterInformationByRegistrationIDResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetServicedUserCashRegisterInformationByRegistrationIDResponse1> ServiceCompanyCashRegisterWebService.GetServicedUserCashRegisterInformationByRegistrationIDAsync(GetServicedUserCashRegisterInformationByRegistrationID request) {
            return base.Channel.GetServicedUserCashRegisterInformationByRegistrationIDAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetServicedUserCashRegisterInformationByRegistrationIDResponse1> GetServicedUserCashRegisterInformationByRegistrationIDAsync(GetServicedUserCashRegisterInformationByRegistrationIDRequest GetServicedUserCashRegisterInformationByRegistrationIDRequest) {
            GetServicedUserCashRegisterInformationByRegistrationID inValue = new GetServicedUserCashRegisterInformationByRegistrationID();
            inValue.GetServicedUserCashRegisterInformationByRegistrationIDRequest = GetServicedUserCashRegisterInformationByRegistrationIDRequest;
            return ((ServiceCompanyCashRegisterWebService)(this)).GetServicedUserCashRegisterInformationByRegistrationIDAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateCashRegisterVersionsResponse1 ServiceCompanyCashRegisterWebService.UpdateCashRegisterVersions(UpdateCashRegisterVersions request) {
            return base.Channel.UpdateCashRegisterVersions(request);
        }
        
        public UpdateCashRegisterVersionsResponse UpdateCashRegisterVersions(UpdateCashRegisterVersionsRequest UpdateCashRegisterVersionsRequest) {
            UpdateCashRegisterVersions inValue = new UpdateCashRegisterVersions();
            inValue.UpdateCashRegisterVersionsRequest = UpdateCashRegisterVersionsRequest;
            UpdateCashRegisterVersionsResponse1 retVal = ((ServiceCompanyCashRegisterWebService)(this)).UpdateCashRegisterVersions(inValue);
            return retVal.UpdateCashRegisterVersionsResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<UpdateCashRegisterVersionsResponse1> ServiceCompanyCashRegisterWebService.UpdateCashRegisterVersionsAsync(UpdateCashRegisterVersions request) {
            return base.Channel.UpdateCashRegisterVersionsAsync(request);
        }
        
        public System.Threading.Tasks.Task<UpdateCashRegisterVersionsResponse1> UpdateCashRegisterVersionsAsync(UpdateCashRegisterVersionsRequest UpdateCashRegisterVersionsRequest) {
            UpdateCashRegisterVersions inValue = new UpdateCashRegisterVersions();
            inValue.UpdateCashRegisterVersionsRequest = UpdateCashRegisterVersionsRequest;
            return ((ServiceCompanyCashRegisterWebService)(this)).UpdateCashRegisterVersionsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateTransportModuleCertificateResponse1 ServiceCompanyCashRegisterWebService.UpdateTransportModuleCertificate(UpdateTransportModuleCertificate request) {
            return base.Channel.UpdateTransportModuleCertificate(request);
        }
        
        public UpdateTransportModuleCertificateResponse UpdateTransportModuleCertificate(UpdateTransportModuleCertificateRequest UpdateTransportModuleCertificateRequest) {
            UpdateTransportModuleCertificate inValue = new UpdateTransportModuleCertificate();
            inValue.UpdateTransportModuleCertificateRequest = UpdateTransportModuleCertificateRequest;
            UpdateTransportModuleCertificateResponse1 retVal = ((ServiceCompanyCashRegisterWebService)(this)).UpdateTransportModuleCertificate(inValue);
            return retVal.UpdateTransportModuleCertificateResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<UpdateTransportModuleCertificateResponse1> ServiceCompanyCashRegisterWebService.UpdateTransportModuleCertificateAsync(UpdateTransportModuleCertificate request) {
            return base.Channel.UpdateTransportModuleCertificateAsync(request);
        }
        
        public System.Threading.Tasks.Task<UpdateTransportModuleCertificateResponse1> UpdateTransportModuleCertificateAsync(UpdateTransportModuleCertificateRequest UpdateTransportModuleCertificateRequest) {
            UpdateTransportModuleCertificate inValue = new UpdateTransportModuleCertificate();
            inValue.UpdateTransportModuleCertificateRequest = UpdateTransportModuleCertificateRequest;
            return ((ServiceCompanyCashRegisterWebService)(this)).UpdateTransportModuleCertificateAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetServicedCashRegistersResponse1 ServiceCompanyCashRegisterWebService.GetServicedCashRegisters(GetServicedCashRegisters request) {
            return base.Channel.GetServicedCashRegisters(request);
        }
        
        public GetServicedCashRegistersResponse GetServicedCashRegisters(GetServicedCashRegistersRequest GetServicedCashRegistersRequest) {
            GetServicedCashRegisters inValue = new GetServicedCashRegisters();
            inValue.GetServicedCashRegistersRequest = GetServicedCashRegistersRequest;
            GetServicedCashRegistersResponse1 retVal = ((ServiceCompanyCashRegisterWebService)(this)).GetServicedCashRegisters(inValue);
            return retVal.GetServicedCashRegistersResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetServicedCashRegistersResponse1> ServiceCompanyCashRegisterWebService.GetServicedCashRegistersAsync(GetServicedCashRegisters request) {
            return base.Channel.GetServicedCashRegistersAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetServicedCashRegistersResponse1> GetServicedCashRegistersAsync(GetServicedCashRegistersRequest GetServicedCashRegistersRequest) {
            GetServicedCashRegisters inValue = new GetServicedCashRegisters();
            inValue.GetServicedCashRegistersRequest = GetServicedCashRegistersRequest;
            return ((ServiceCompanyCashRegisterWebService)(this)).GetServicedCashRegistersAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateCashRegisterAddressResponse1 ServiceCompanyCashRegisterWebService.UpdateCashRegisterAddress(UpdateCashRegisterAddress request) {
            return base.Channel.UpdateCashRegisterAddress(request);
        }
        
        public UpdateCashRegisterAddressResponse UpdateCashRegisterAddress(UpdateCashRegisterAddressRequest UpdateCashRegisterAddressRequest) {
            UpdateCashRegisterAddress inValue = new UpdateCashRegisterAddress();
            inValue.UpdateCashRegisterAddressRequest = UpdateCashRegisterAddressRequest;
            UpdateCashRegisterAddressResponse1 retVal = ((ServiceCompanyCashRegisterWebService)(this)).UpdateCashRegisterAddress(inValue);
            return retVal.UpdateCashRegisterAddressResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<UpdateCashRegisterAddressResponse1> ServiceCompanyCashRegisterWebService.UpdateCashRegisterAddressAsync(UpdateCashRegisterAddress request) {
            return base.Channel.UpdateCashRegisterAddressAsync(request);
        }
        
        public System.Threading.Tasks.Task<UpdateCashRegisterAddressResponse1> UpdateCashRegisterAddressAsync(UpdateCashRegisterAddressRequest UpdateCashRegisterAddressRequest) {
            UpdateCashRegisterAddress inValue = new UpdateCashRegisterAddress();
            inValue.UpdateCashRegisterAddressRequest = UpdateCashRegisterAddressRequest;
            return ((ServiceCompanyCashRegisterWebService)(this)).UpdateCashRegisterAddressAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ReregisterCashRegisterResponse1 ServiceCompanyCashRegisterWebService.ReregisterCashRegister(ReregisterCashRegister request) {
            return base.Channel.ReregisterCashRegister(request);
        }
        
        public ReregisterCashRegisterResponse ReregisterCashRegister(ReregisterCashRegisterRequest ReregisterCashRegisterRequest) {
            ReregisterCashRegister inValue = new ReregisterCashRegister();
            inValue.ReregisterCashRegisterRequest = ReregisterCashRegisterRequest;
            ReregisterCashRegisterResponse1 retVal = ((ServiceCompanyCashRegisterWebService)(this)).ReregisterCashRegister(inValue);
            return retVal.ReregisterCashRegisterResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ReregisterCashRegisterResponse1> ServiceCompanyCashRegisterWebService.ReregisterCashRegisterAsync(ReregisterCashRegister request) {
            return base.Channel.ReregisterCashRegisterAsync(request);
        }
        
        public System.Threading.Tasks.Task<ReregisterCashRegisterResponse1> ReregisterCashRegisterAsync(ReregisterCashRegisterRequest ReregisterCashRegisterRequest) {
            ReregisterCashRegister inValue = new ReregisterCashRegister();
            inValue.ReregisterCashRegisterRequest = ReregisterCashRegisterRequest;
            return ((ServiceCompanyCashRegisterWebService)(this)).ReregisterCashRegisterAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UpdateCashRegisterResponse1 ServiceCompanyCashRegisterWebService.UpdateCashRegister(UpdateCashRegister request) {
            return base.Channel.UpdateCashRegister(request);
        }
        
        public UpdateCashRegisterResponse UpdateCashRegister(UpdateCashRegisterRequest UpdateCashRegisterRequest) {
            UpdateCashRegister inValue = new UpdateCashRegister();
            inValue.UpdateCashRegisterRequest = UpdateCashRegisterRequest;
            UpdateCashRegisterResponse1 retVal = ((ServiceCompanyCashRegisterWebService)(this)).UpdateCashRegister(inValue);
            return retVal.UpdateCashRegisterResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<UpdateCashRegisterResponse1> ServiceCompanyCashRegisterWebService.UpdateCashRegisterAsync(UpdateCashRegister request) {
            return base.Channel.UpdateCashRegisterAsync(request);
        }
        
        public System.Threading.Tasks.Task<UpdateCashRegisterResponse1> UpdateCashRegisterAsync(UpdateCashRegisterRequest UpdateCashRegisterRequest) {
            UpdateCashRegister inValue = new UpdateCashRegister();
            inValue.UpdateCashRegisterRequest = UpdateCashRegisterRequest;
            return ((ServiceCompanyCashRegisterWebService)(this)).UpdateCashRegisterAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetServicedCashRegisterInformationByRegistrationIDResponse1 ServiceCompanyCashRegisterWebService.GetServicedCashRegisterInformationByRegistrationID(GetServicedCashRegisterInformationByRegistrationID request) {
            return base.Channel.GetServicedCashRegisterInformationByRegistrationID(request);
        }
        
        public GetServicedCashRegisterInformationByRegistrationIDResponse GetServicedCashRegisterInformationByRegistrationID(GetServicedCashRegisterInformationByRegistrationIDRequest GetServicedCashRegisterInformationByRegistrationIDRequest) {
            GetServicedCashRegisterInformationByRegistrationID inValue = new GetServicedCashRegisterInformationByRegistrationID();
            inValue.GetServicedCashRegisterInformationByRegistrationIDRequest = GetServicedCashRegisterInformationByRegistrationIDRequest;
            GetServicedCashRegisterInformationByRegistrationIDResponse1 retVal = ((ServiceCompanyCashRegisterWebService)(this)).GetServicedCashRegisterInformationByRegistrationID(inValue);
            return retVal.GetServicedCashRegisterInformationByRegistrationIDResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetServicedCashRegisterInformationByRegistrationIDResponse1> ServiceCompanyCashRegisterWebService.GetServicedCashRegisterInformationByRegistrationIDAsync(GetServicedCashRegisterInformationByRegistrationID request) {
            return base.Channel.GetServicedCashRegisterInformationByRegistrationIDAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetServicedCashRegisterInformationByRegistrationIDResponse1> GetServicedCashRegisterInformationByRegistrationIDAsync(GetServicedCashRegisterInformationByRegistrationIDRequest GetServicedCashRegisterInformationByRegistrationIDRequest) {
            GetServicedCashRegisterInformationByRegistrationID inValue = new GetServicedCashRegisterInformationByRegistrationID();
            inValue.GetServicedCashRegisterInformationByRegistrationIDRequest = GetServicedCashRegisterInformationByRegistrationIDRequest;
            return ((ServiceCompanyCashRegisterWebService)(this)).GetServicedCashRegisterInformationByRegistrationIDAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetServicedUserCashRegistersResponse1 ServiceCompanyCashRegisterWebService.GetServicedUserCashRegisters(GetServicedUserCashRegisters request) {
            return base.Channel.GetServicedUserCashRegisters(request);
        }
        
        public GetServicedUserCashRegistersResponse GetServicedUserCashRegisters(GetServicedUserCashRegistersRequest GetServicedUserCashRegistersRequest) {
            GetServicedUserCashRegisters inValue = new GetServicedUserCashRegisters();
            inValue.GetServicedUserCashRegistersRequest = GetServicedUserCashRegistersRequest;
            GetServicedUserCashRegistersResponse1 retVal = ((ServiceCompanyCashRegisterWebService)(this)).GetServicedUserCashRegisters(inValue);
            return retVal.GetServicedUserCashRegistersResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetServicedUserCashRegistersResponse1> ServiceCompanyCashRegisterWebService.GetServicedUserCashRegistersAsync(GetServicedUserCashRegisters request) {
            return base.Channel.GetServicedUserCashRegistersAsync(request);
        }
        
        public System.Threading.Tasks.Task<GetServicedUserCashRegistersResponse1> GetServicedUserCashRegistersAsync(GetServicedUserCashRegistersRequest GetServicedUserCashRegistersRequest) {
            GetServicedUserCashRegisters inValue = new GetServicedUserCashRegisters();
            inValue.GetServicedUserCashRegistersRequest = GetServicedUserCashRegistersRequest;
            return ((ServiceCompanyCashRegisterWebService)(this)).GetServicedUserCashRegistersAsync(inValue);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.ServiceCompanyCashRegisterWebService)) {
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
            if ((endpointConfiguration == EndpointConfiguration.ServiceCompanyCashRegisterWebService)) {
                return new System.ServiceModel.EndpointAddress("https://ieka-ws-demo.vmi.lt/services/v1/serviceCompanyCashRegisterWs");
            }
            throw new System.InvalidOperationException(string.Format("Es wurde kein Endpunkt mit dem Namen \"{0}\" gefunden.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return ServiceCompanyCashRegisterWebServiceClient.GetBindingForEndpoint(EndpointConfiguration.ServiceCompanyCashRegisterWebService);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return ServiceCompanyCashRegisterWebServiceClient.GetEndpointAddress(EndpointConfiguration.ServiceCompanyCashRegisterWebService);
        }
        
        public enum EndpointConfiguration {
            
            ServiceCompanyCashRegisterWebService,
        }
    }
}
