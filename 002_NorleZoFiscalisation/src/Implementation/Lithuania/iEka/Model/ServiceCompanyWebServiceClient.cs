namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.Model
{
    using System;
    using System.ServiceModel;
    using System.Threading.Tasks;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    public partial class ServiceCompanyWebServiceClient : System.ServiceModel.ClientBase<ServiceCompanyWebService>, ServiceCompanyWebService {
        
        /// <summary>
        /// Implement this partial method to configure the service endpoint.
        /// </summary>
        /// <param name="serviceEndpoint">The endpoint to configure</param>
        /// <param name="clientCredentials">The client credentials</param>
        static partial void ConfigureEndpoint(System.ServiceModel.Description.ServiceEndpoint serviceEndpoint, System.ServiceModel.Description.ClientCredentials clientCredentials);

        public ServiceCompanyWebServiceClient() : 
                base(GetDefaultBinding(), GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.ServiceCompanyWebService.ToString();
            ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
        }
        
        public ServiceCompanyWebServiceClient(EndpointConfiguration endpointConfiguration) : 
                base(GetBindingForEndpoint(endpointConfiguration), GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
            ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
        }
        
        public ServiceCompanyWebServiceClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
            ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
        }
        
        public ServiceCompanyWebServiceClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
            ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
        }
        
        public ServiceCompanyWebServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CancelSecurityModuleIntermediateCertificateResponse1 ServiceCompanyWebService.CancelSecurityModuleIntermediateCertificate(CancelSecurityModuleIntermediateCertificate request) {
            return base.Channel.CancelSecurityModuleIntermediateCertificate(request);
        }

        public CancelSecurityModuleIntermediateCertificateResponse CancelSecurityModuleIntermediateCertificate(CancelSecurityModuleIntermediateCertificateRequest CancelSecurityModuleIntermediateCertificateRequest) {
            CancelSecurityModuleIntermediateCertificate inValue = new CancelSecurityModuleIntermediateCertificate();
            inValue.CancelSecurityModuleIntermediateCertificateRequest = CancelSecurityModuleIntermediateCertificateRequest;
            CancelSecurityModuleIntermediateCertificateResponse1 retVal = ((ServiceCompanyWebService)(this)).CancelSecurityModuleIntermediateCertificate(inValue);
            return retVal.CancelSecurityModuleIntermediateCertificateResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CancelSecurityModuleIntermediateCertificateResponse1> ServiceCompanyWebService.CancelSecurityModuleIntermediateCertificateAsync(CancelSecurityModuleIntermediateCertificate request) {
            return base.Channel.CancelSecurityModuleIntermediateCertificateAsync(request);
        }

        public System.Threading.Tasks.Task<CancelSecurityModuleIntermediateCertificateResponse1> CancelSecurityModuleIntermediateCertificateAsync(CancelSecurityModuleIntermediateCertificateRequest CancelSecurityModuleIntermediateCertificateRequest) {
            CancelSecurityModuleIntermediateCertificate inValue = new CancelSecurityModuleIntermediateCertificate();
            inValue.CancelSecurityModuleIntermediateCertificateRequest = CancelSecurityModuleIntermediateCertificateRequest;
            return ((ServiceCompanyWebService)(this)).CancelSecurityModuleIntermediateCertificateAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetSecurityModuleIntermediateCertificateResponse1 ServiceCompanyWebService.GetSecurityModuleIntermediateCertificate(GetSecurityModuleIntermediateCertificate request) {
            return base.Channel.GetSecurityModuleIntermediateCertificate(request);
        }

        public GetSecurityModuleIntermediateCertificateResponse GetSecurityModuleIntermediateCertificate(GetSecurityModuleIntermediateCertificateRequest GetSecurityModuleIntermediateCertificateRequest) {
            GetSecurityModuleIntermediateCertificate inValue = new GetSecurityModuleIntermediateCertificate();
            inValue.GetSecurityModuleIntermediateCertificateRequest = GetSecurityModuleIntermediateCertificateRequest;
            GetSecurityModuleIntermediateCertificateResponse1 retVal = ((ServiceCompanyWebService)(this)).GetSecurityModuleIntermediateCertificate(inValue);
            return retVal.GetSecurityModuleIntermediateCertificateResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetSecurityModuleIntermediateCertificateResponse1> ServiceCompanyWebService.GetSecurityModuleIntermediateCertificateAsync(GetSecurityModuleIntermediateCertificate request) {
            return base.Channel.GetSecurityModuleIntermediateCertificateAsync(request);
        }

        public System.Threading.Tasks.Task<GetSecurityModuleIntermediateCertificateResponse1> GetSecurityModuleIntermediateCertificateAsync(GetSecurityModuleIntermediateCertificateRequest GetSecurityModuleIntermediateCertificateRequest) {
            GetSecurityModuleIntermediateCertificate inValue = new GetSecurityModuleIntermediateCertificate();
            inValue.GetSecurityModuleIntermediateCertificateRequest = GetSecurityModuleIntermediateCertificateRequest;
            return ((ServiceCompanyWebService)(this)).GetSecurityModuleIntermediateCertificateAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCertificatePublicKeyResponse1 ServiceCompanyWebService.GetCertificatePublicKey(GetCertificatePublicKey request) {
            return base.Channel.GetCertificatePublicKey(request);
        }

        public GetCertificatePublicKeyResponse GetCertificatePublicKey(GetCertificatePublicKeyRequest GetCertificatePublicKeyRequest) {
            GetCertificatePublicKey inValue = new GetCertificatePublicKey();
            inValue.GetCertificatePublicKeyRequest = GetCertificatePublicKeyRequest;
            GetCertificatePublicKeyResponse1 retVal = ((ServiceCompanyWebService)(this)).GetCertificatePublicKey(inValue);
            return retVal.GetCertificatePublicKeyResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetCertificatePublicKeyResponse1> ServiceCompanyWebService.GetCertificatePublicKeyAsync(GetCertificatePublicKey request) {
            return base.Channel.GetCertificatePublicKeyAsync(request);
        }

        public System.Threading.Tasks.Task<GetCertificatePublicKeyResponse1> GetCertificatePublicKeyAsync(GetCertificatePublicKeyRequest GetCertificatePublicKeyRequest) {
            GetCertificatePublicKey inValue = new GetCertificatePublicKey();
            inValue.GetCertificatePublicKeyRequest = GetCertificatePublicKeyRequest;
            return ((ServiceCompanyWebService)(this)).GetCertificatePublicKeyAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CancelTransportModuleIntermediateCertificateResponse1 ServiceCompanyWebService.CancelTransportModuleIntermediateCertificate(CancelTransportModuleIntermediateCertificate request) {
            return base.Channel.CancelTransportModuleIntermediateCertificate(request);
        }

        public CancelTransportModuleIntermediateCertificateResponse CancelTransportModuleIntermediateCertificate(CancelTransportModuleIntermediateCertificateRequest CancelTransportModuleIntermediateCertificateRequest) {
            CancelTransportModuleIntermediateCertificate inValue = new CancelTransportModuleIntermediateCertificate();
            inValue.CancelTransportModuleIntermediateCertificateRequest = CancelTransportModuleIntermediateCertificateRequest;
            CancelTransportModuleIntermediateCertificateResponse1 retVal = ((ServiceCompanyWebService)(this)).CancelTransportModuleIntermediateCertificate(inValue);
            return retVal.CancelTransportModuleIntermediateCertificateResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CancelTransportModuleIntermediateCertificateResponse1> ServiceCompanyWebService.CancelTransportModuleIntermediateCertificateAsync(CancelTransportModuleIntermediateCertificate request) {
            return base.Channel.CancelTransportModuleIntermediateCertificateAsync(request);
        }

        public System.Threading.Tasks.Task<CancelTransportModuleIntermediateCertificateResponse1> CancelTransportModuleIntermediateCertificateAsync(CancelTransportModuleIntermediateCertificateRequest CancelTransportModuleIntermediateCertificateRequest) {
            CancelTransportModuleIntermediateCertificate inValue = new CancelTransportModuleIntermediateCertificate();
            inValue.CancelTransportModuleIntermediateCertificateRequest = CancelTransportModuleIntermediateCertificateRequest;
            return ((ServiceCompanyWebService)(this)).CancelTransportModuleIntermediateCertificateAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetTransportModuleIntermediateCertificateResponse1 ServiceCompanyWebService.GetTransportModuleIntermediateCertificate(GetTransportModuleIntermediateCertificate request) {
            return base.Channel.GetTransportModuleIntermediateCertificate(request);
        }

        public GetTransportModuleIntermediateCertificateResponse GetTransportModuleIntermediateCertificate(GetTransportModuleIntermediateCertificateRequest GetTransportModuleIntermediateCertificateRequest) {
            GetTransportModuleIntermediateCertificate inValue = new GetTransportModuleIntermediateCertificate();
            inValue.GetTransportModuleIntermediateCertificateRequest = GetTransportModuleIntermediateCertificateRequest;
            GetTransportModuleIntermediateCertificateResponse1 retVal = ((ServiceCompanyWebService)(this)).GetTransportModuleIntermediateCertificate(inValue);
            return retVal.GetTransportModuleIntermediateCertificateResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetTransportModuleIntermediateCertificateResponse1> ServiceCompanyWebService.GetTransportModuleIntermediateCertificateAsync(GetTransportModuleIntermediateCertificate request) {
            return base.Channel.GetTransportModuleIntermediateCertificateAsync(request);
        }

        public System.Threading.Tasks.Task<GetTransportModuleIntermediateCertificateResponse1> GetTransportModuleIntermediateCertificateAsync(GetTransportModuleIntermediateCertificateRequest GetTransportModuleIntermediateCertificateRequest) {
            GetTransportModuleIntermediateCertificate inValue = new GetTransportModuleIntermediateCertificate();
            inValue.GetTransportModuleIntermediateCertificateRequest = GetTransportModuleIntermediateCertificateRequest;
            return ((ServiceCompanyWebService)(this)).GetTransportModuleIntermediateCertificateAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ProvideInfoToCrossedOutEmployeeCertificateResponse1 ServiceCompanyWebService.ProvideInfoToCrossedOutEmployeeCertificate(ProvideInfoToCrossedOutEmployeeCertificate request) {
            return base.Channel.ProvideInfoToCrossedOutEmployeeCertificate(request);
        }

        public ProvideInfoToCrossedOutEmployeeCertificateResponse ProvideInfoToCrossedOutEmployeeCertificate(ProvideInfoToCrossedOutEmployeeCertificateRequest ProvideInfoToCrossedOutEmployeeCertificateRequest) {
            ProvideInfoToCrossedOutEmployeeCertificate inValue = new ProvideInfoToCrossedOutEmployeeCertificate();
            inValue.ProvideInfoToCrossedOutEmployeeCertificateRequest = ProvideInfoToCrossedOutEmployeeCertificateRequest;
            ProvideInfoToCrossedOutEmployeeCertificateResponse1 retVal = ((ServiceCompanyWebService)(this)).ProvideInfoToCrossedOutEmployeeCertificate(inValue);
            return retVal.ProvideInfoToCrossedOutEmployeeCertificateResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ProvideInfoToCrossedOutEmployeeCertificateResponse1> ServiceCompanyWebService.ProvideInfoToCrossedOutEmployeeCertificateAsync(ProvideInfoToCrossedOutEmployeeCertificate request) {
            return base.Channel.ProvideInfoToCrossedOutEmployeeCertificateAsync(request);
        }

        public System.Threading.Tasks.Task<ProvideInfoToCrossedOutEmployeeCertificateResponse1> ProvideInfoToCrossedOutEmployeeCertificateAsync(ProvideInfoToCrossedOutEmployeeCertificateRequest ProvideInfoToCrossedOutEmployeeCertificateRequest) {
            ProvideInfoToCrossedOutEmployeeCertificate inValue = new ProvideInfoToCrossedOutEmployeeCertificate();
            inValue.ProvideInfoToCrossedOutEmployeeCertificateRequest = ProvideInfoToCrossedOutEmployeeCertificateRequest;
            return ((ServiceCompanyWebService)(this)).ProvideInfoToCrossedOutEmployeeCertificateAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCashRegisterModelsResponse1 ServiceCompanyWebService.GetCashRegisterModels(GetCashRegisterModels request) {
            return base.Channel.GetCashRegisterModels(request);
        }

        public GetCashRegisterModelsResponse GetCashRegisterModels(GetCashRegisterModelsRequest GetCashRegisterModelsRequest) {
            GetCashRegisterModels inValue = new GetCashRegisterModels();
            inValue.GetCashRegisterModelsRequest = GetCashRegisterModelsRequest;
            GetCashRegisterModelsResponse1 retVal = ((ServiceCompanyWebService)(this)).GetCashRegisterModels(inValue);
            return retVal.GetCashRegisterModelsResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetCashRegisterModelsResponse1> ServiceCompanyWebService.GetCashRegisterModelsAsync(GetCashRegisterModels request) {
            return base.Channel.GetCashRegisterModelsAsync(request);
        }

        public System.Threading.Tasks.Task<GetCashRegisterModelsResponse1> GetCashRegisterModelsAsync(GetCashRegisterModelsRequest GetCashRegisterModelsRequest) {
            GetCashRegisterModels inValue = new GetCashRegisterModels();
            inValue.GetCashRegisterModelsRequest = GetCashRegisterModelsRequest;
            return ((ServiceCompanyWebService)(this)).GetCashRegisterModelsAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetServiceOrganizationDataResponse1 ServiceCompanyWebService.GetServiceOrganizationData(GetServiceOrganizationData request) {
            return base.Channel.GetServiceOrganizationData(request);
        }

        public GetServiceOrganizationDataResponse GetServiceOrganizationData(GetServiceOrganizationDataRequest GetServiceOrganizationDataRequest) {
            GetServiceOrganizationData inValue = new GetServiceOrganizationData();
            inValue.GetServiceOrganizationDataRequest = GetServiceOrganizationDataRequest;
            GetServiceOrganizationDataResponse1 retVal = ((ServiceCompanyWebService)(this)).GetServiceOrganizationData(inValue);
            return retVal.GetServiceOrganizationDataResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetServiceOrganizationDataResponse1> ServiceCompanyWebService.GetServiceOrganizationDataAsync(GetServiceOrganizationData request) {
            return base.Channel.GetServiceOrganizationDataAsync(request);
        }

        public System.Threading.Tasks.Task<GetServiceOrganizationDataResponse1> GetServiceOrganizationDataAsync(GetServiceOrganizationDataRequest GetServiceOrganizationDataRequest) {
            GetServiceOrganizationData inValue = new GetServiceOrganizationData();
            inValue.GetServiceOrganizationDataRequest = GetServiceOrganizationDataRequest;
            return ((ServiceCompanyWebService)(this)).GetServiceOrganizationDataAsync(inValue);
        }

        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.ServiceCompanyWebService)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = int.MaxValue;
                result.AllowCookies = true;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Es wurde kein Endpunkt mit dem Namen \"{0}\" gefunden.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.ServiceCompanyWebService)) {
                return new System.ServiceModel.EndpointAddress("http://ieka-ws-demo.vmi.lt/services/v1/serviceCompanyWs");
            }
            throw new System.InvalidOperationException(string.Format("Es wurde kein Endpunkt mit dem Namen \"{0}\" gefunden.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return GetBindingForEndpoint(EndpointConfiguration.ServiceCompanyWebService);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return GetEndpointAddress(EndpointConfiguration.ServiceCompanyWebService);
        }
        
        public enum EndpointConfiguration {
            
            ServiceCompanyWebService,
        }
    }
}
