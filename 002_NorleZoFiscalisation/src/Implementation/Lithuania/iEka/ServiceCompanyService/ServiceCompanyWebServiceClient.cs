/*
 * Typed WCF client for the service-company SOAP web service, built on ClientBase with a single
 * endpoint configuration. The constructors take the binding and address either from
 * GetBindingForEndpoint and GetEndpointAddress or from the caller. Each operation has four
 * members. An explicit interface method and its async twin pass a wrapper message straight to
 * base.Channel. Two public methods build that wrapper from a bare request and call the explicit
 * member through a cast of this. The public sync methods unwrap the response, while the public
 * async ones return the wrapper task unchanged.
 */
namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService {
    
    
    /// <summary>
    /// Implements the ServiceCompanyWebService contract twice over: through ClientBase's channel
    /// and directly, so callers can use either wrapper messages or bare requests. As a ClientBase
    /// it owns a communication object that is opened on use and must be closed or aborted by its
    /// owner.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    public class ServiceCompanyWebServiceClient : System.ServiceModel.ClientBase<ServiceCompanyWebService>, ServiceCompanyWebService {
        
        /// <summary>
        /// Only one name exists. The binding and address helpers throw InvalidOperationException
        /// for any other value, which only a cast of an undefined number could produce.
        /// </summary>
        public enum EndpointConfiguration {
            ServiceCompanyWebService,
        }
        
        /// <summary>
        /// Same setup as passing EndpointConfiguration.ServiceCompanyWebService to the next
        /// constructor: the built-in https address, the basic HTTP binding, and an endpoint named
        /// after the enum member.
        /// </summary>
        public ServiceCompanyWebServiceClient() : 
                base(ServiceCompanyWebServiceClient.GetDefaultBinding(), ServiceCompanyWebServiceClient.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.ServiceCompanyWebService.ToString();
        }
        
        /// <summary>
        /// Both binding and address are resolved from the configuration inside the base
        /// initializer, so an undefined value throws before the object is constructed.
        /// </summary>
        public ServiceCompanyWebServiceClient(EndpointConfiguration endpointConfiguration) : 
                base(ServiceCompanyWebServiceClient.GetBindingForEndpoint(endpointConfiguration), ServiceCompanyWebServiceClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        /// <summary>
        /// Keeps the configuration's binding but sends to remoteAddress instead of the built-in
        /// address. Because that binding uses Transport security, the address must use the https
        /// scheme.
        /// </summary>
        public ServiceCompanyWebServiceClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(ServiceCompanyWebServiceClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        /// <summary>
        /// Same as the string overload, but the caller supplies a ready EndpointAddress, for
        /// example one carrying identity or headers.
        /// </summary>
        public ServiceCompanyWebServiceClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(ServiceCompanyWebServiceClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        /// <summary>
        /// Binding and address are both caller-defined. Unlike the other constructors, this one
        /// leaves Endpoint.Name unset, so nothing ties the instance to EndpointConfiguration.
        /// </summary>
        public ServiceCompanyWebServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Explicit contract member. It sends the wrapper message through base.Channel as is and
        /// returns the Response1 wrapper. It is reachable only through the interface type, and
        /// EditorBrowsable Advanced hides it from IntelliSense.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        CancelSecurityModuleIntermediateCertificateResponse1 NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService.CancelSecurityModuleIntermediateCertificate(CancelSecurityModuleIntermediateCertificate request) {
            return base.Channel.CancelSecurityModuleIntermediateCertificate(request);
        }
        
        /// <summary>
        /// Wraps the bare request in a CancelSecurityModuleIntermediateCertificate message and
        /// calls the explicit member through the interface cast. The cast is needed because
        /// explicit members cannot be called through the class type. It then returns only the inner
        /// response taken from the Response1 wrapper.
        /// </summary>
        public CancelSecurityModuleIntermediateCertificateResponse CancelSecurityModuleIntermediateCertificate(CancelSecurityModuleIntermediateCertificateRequest CancelSecurityModuleIntermediateCertificateRequest) {
            CancelSecurityModuleIntermediateCertificate inValue = new CancelSecurityModuleIntermediateCertificate();
            inValue.CancelSecurityModuleIntermediateCertificateRequest = CancelSecurityModuleIntermediateCertificateRequest;
            CancelSecurityModuleIntermediateCertificateResponse1 retVal = ((NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService)(this)).CancelSecurityModuleIntermediateCertificate(inValue);
            return retVal.CancelSecurityModuleIntermediateCertificateResponse;
        }
        
        /// <summary>
        /// Async twin of the explicit member above. The task comes directly from the channel with
        /// no extra work.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CancelSecurityModuleIntermediateCertificateResponse1> NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService.CancelSecurityModuleIntermediateCertificateAsync(CancelSecurityModuleIntermediateCertificate request) {
            return base.Channel.CancelSecurityModuleIntermediateCertificateAsync(request);
        }
        
        /// <summary>
        /// Unlike the sync overload, this returns a Task of the Response1 wrapper. Awaiting callers
        /// must read CancelSecurityModuleIntermediateCertificateResponse from the result
        /// themselves.
        /// </summary>
        public System.Threading.Tasks.Task<CancelSecurityModuleIntermediateCertificateResponse1> CancelSecurityModuleIntermediateCertificateAsync(CancelSecurityModuleIntermediateCertificateRequest CancelSecurityModuleIntermediateCertificateRequest) {
            CancelSecurityModuleIntermediateCertificate inValue = new CancelSecurityModuleIntermediateCertificate();
            inValue.CancelSecurityModuleIntermediateCertificateRequest = CancelSecurityModuleIntermediateCertificateRequest;
            return ((NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService)(this)).CancelSecurityModuleIntermediateCertificateAsync(inValue);
        }
        
        /// <summary>
        /// Forwards the GetSecurityModuleIntermediateCertificate wrapper to the channel unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        GetSecurityModuleIntermediateCertificateResponse1 NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService.GetSecurityModuleIntermediateCertificate(GetSecurityModuleIntermediateCertificate request) {
            return base.Channel.GetSecurityModuleIntermediateCertificate(request);
        }
        
        /// <summary>
        /// Same wrap, call and unwrap sequence as the cancel operation. The request goes into the
        /// wrapper's GetSecurityModuleIntermediateCertificateRequest property, and the inner
        /// response is returned.
        /// </summary>
        public GetSecurityModuleIntermediateCertificateResponse GetSecurityModuleIntermediateCertificate(GetSecurityModuleIntermediateCertificateRequest GetSecurityModuleIntermediateCertificateRequest) {
            GetSecurityModuleIntermediateCertificate inValue = new GetSecurityModuleIntermediateCertificate();
            inValue.GetSecurityModuleIntermediateCertificateRequest = GetSecurityModuleIntermediateCertificateRequest;
            GetSecurityModuleIntermediateCertificateResponse1 retVal = ((NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService)(this)).GetSecurityModuleIntermediateCertificate(inValue);
            return retVal.GetSecurityModuleIntermediateCertificateResponse;
        }
        
        /// <summary>
        /// Async channel call for the same wrapper type. The task is returned as the channel
        /// produced it.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetSecurityModuleIntermediateCertificateResponse1> NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService.GetSecurityModuleIntermediateCertificateAsync(GetSecurityModuleIntermediateCertificate request) {
            return base.Channel.GetSecurityModuleIntermediateCertificateAsync(request);
        }
        
        /// <summary>
        /// Builds the wrapper and returns the channel task, still typed as the Response1 wrapper.
        /// </summary>
        public System.Threading.Tasks.Task<GetSecurityModuleIntermediateCertificateResponse1> GetSecurityModuleIntermediateCertificateAsync(GetSecurityModuleIntermediateCertificateRequest GetSecurityModuleIntermediateCertificateRequest) {
            GetSecurityModuleIntermediateCertificate inValue = new GetSecurityModuleIntermediateCertificate();
            inValue.GetSecurityModuleIntermediateCertificateRequest = GetSecurityModuleIntermediateCertificateRequest;
            return ((NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService)(this)).GetSecurityModuleIntermediateCertificateAsync(inValue);
        }
        
        /// <summary>
        /// Explicit member for GetCertificatePublicKey. The wrapper goes to the channel unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCertificatePublicKeyResponse1 NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService.GetCertificatePublicKey(GetCertificatePublicKey request) {
            return base.Channel.GetCertificatePublicKey(request);
        }
        
        /// <summary>
        /// Wraps the bare request in a GetCertificatePublicKey message, calls through the
        /// interface, and returns the inner GetCertificatePublicKeyResponse.
        /// </summary>
        public GetCertificatePublicKeyResponse GetCertificatePublicKey(GetCertificatePublicKeyRequest GetCertificatePublicKeyRequest) {
            GetCertificatePublicKey inValue = new GetCertificatePublicKey();
            inValue.GetCertificatePublicKeyRequest = GetCertificatePublicKeyRequest;
            GetCertificatePublicKeyResponse1 retVal = ((NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService)(this)).GetCertificatePublicKey(inValue);
            return retVal.GetCertificatePublicKeyResponse;
        }
        
        /// <summary>
        /// Async explicit member for GetCertificatePublicKey. It is a direct channel call.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetCertificatePublicKeyResponse1> NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService.GetCertificatePublicKeyAsync(GetCertificatePublicKey request) {
            return base.Channel.GetCertificatePublicKeyAsync(request);
        }
        
        /// <summary>
        /// Public async form. Callers receive the wrapper and unwrap it themselves, as with the
        /// other async methods.
        /// </summary>
        public System.Threading.Tasks.Task<GetCertificatePublicKeyResponse1> GetCertificatePublicKeyAsync(GetCertificatePublicKeyRequest GetCertificatePublicKeyRequest) {
            GetCertificatePublicKey inValue = new GetCertificatePublicKey();
            inValue.GetCertificatePublicKeyRequest = GetCertificatePublicKeyRequest;
            return ((NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService)(this)).GetCertificatePublicKeyAsync(inValue);
        }
        
        /// <summary>
        /// Explicit member for cancelling the transport-module intermediate certificate. It is a
        /// pass-through to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        CancelTransportModuleIntermediateCertificateResponse1 NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService.CancelTransportModuleIntermediateCertificate(CancelTransportModuleIntermediateCertificate request) {
            return base.Channel.CancelTransportModuleIntermediateCertificate(request);
        }
        
        /// <summary>
        /// Wrap, call through the interface, and return the inner
        /// CancelTransportModuleIntermediateCertificateResponse.
        /// </summary>
        public CancelTransportModuleIntermediateCertificateResponse CancelTransportModuleIntermediateCertificate(CancelTransportModuleIntermediateCertificateRequest CancelTransportModuleIntermediateCertificateRequest) {
            CancelTransportModuleIntermediateCertificate inValue = new CancelTransportModuleIntermediateCertificate();
            inValue.CancelTransportModuleIntermediateCertificateRequest = CancelTransportModuleIntermediateCertificateRequest;
            CancelTransportModuleIntermediateCertificateResponse1 retVal = ((NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService)(this)).CancelTransportModuleIntermediateCertificate(inValue);
            return retVal.CancelTransportModuleIntermediateCertificateResponse;
        }
        
        /// <summary>
        /// Async pass-through for the same wrapper.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CancelTransportModuleIntermediateCertificateResponse1> NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService.CancelTransportModuleIntermediateCertificateAsync(CancelTransportModuleIntermediateCertificate request) {
            return base.Channel.CancelTransportModuleIntermediateCertificateAsync(request);
        }
        
        /// <summary>
        /// Builds the wrapper and returns the channel's task without unwrapping.
        /// </summary>
        public System.Threading.Tasks.Task<CancelTransportModuleIntermediateCertificateResponse1> CancelTransportModuleIntermediateCertificateAsync(CancelTransportModuleIntermediateCertificateRequest CancelTransportModuleIntermediateCertificateRequest) {
            CancelTransportModuleIntermediateCertificate inValue = new CancelTransportModuleIntermediateCertificate();
            inValue.CancelTransportModuleIntermediateCertificateRequest = CancelTransportModuleIntermediateCertificateRequest;
            return ((NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService)(this)).CancelTransportModuleIntermediateCertificateAsync(inValue);
        }
        
        /// <summary>
        /// Explicit member for GetTransportModuleIntermediateCertificate. The wrapper is sent
        /// unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        GetTransportModuleIntermediateCertificateResponse1 NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService.GetTransportModuleIntermediateCertificate(GetTransportModuleIntermediateCertificate request) {
            return base.Channel.GetTransportModuleIntermediateCertificate(request);
        }
        
        /// <summary>
        /// Places the request in the wrapper's GetTransportModuleIntermediateCertificateRequest
        /// property and returns the inner response.
        /// </summary>
        public GetTransportModuleIntermediateCertificateResponse GetTransportModuleIntermediateCertificate(GetTransportModuleIntermediateCertificateRequest GetTransportModuleIntermediateCertificateRequest) {
            GetTransportModuleIntermediateCertificate inValue = new GetTransportModuleIntermediateCertificate();
            inValue.GetTransportModuleIntermediateCertificateRequest = GetTransportModuleIntermediateCertificateRequest;
            GetTransportModuleIntermediateCertificateResponse1 retVal = ((NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService)(this)).GetTransportModuleIntermediateCertificate(inValue);
            return retVal.GetTransportModuleIntermediateCertificateResponse;
        }
        
        /// <summary>
        /// Async pass-through to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetTransportModuleIntermediateCertificateResponse1> NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService.GetTransportModuleIntermediateCertificateAsync(GetTransportModuleIntermediateCertificate request) {
            return base.Channel.GetTransportModuleIntermediateCertificateAsync(request);
        }
        
        /// <summary>
        /// Public async form, returning the Response1 wrapper task.
        /// </summary>
        public System.Threading.Tasks.Task<GetTransportModuleIntermediateCertificateResponse1> GetTransportModuleIntermediateCertificateAsync(GetTransportModuleIntermediateCertificateRequest GetTransportModuleIntermediateCertificateRequest) {
            GetTransportModuleIntermediateCertificate inValue = new GetTransportModuleIntermediateCertificate();
            inValue.GetTransportModuleIntermediateCertificateRequest = GetTransportModuleIntermediateCertificateRequest;
            return ((NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService)(this)).GetTransportModuleIntermediateCertificateAsync(inValue);
        }
        
        /// <summary>
        /// Explicit member for ProvideInfoToCrossedOutEmployeeCertificate. The wrapper goes
        /// straight to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        ProvideInfoToCrossedOutEmployeeCertificateResponse1 NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService.ProvideInfoToCrossedOutEmployeeCertificate(ProvideInfoToCrossedOutEmployeeCertificate request) {
            return base.Channel.ProvideInfoToCrossedOutEmployeeCertificate(request);
        }
        
        /// <summary>
        /// Wraps the request, calls through the interface cast, and returns only
        /// ProvideInfoToCrossedOutEmployeeCertificateResponse.
        /// </summary>
        public ProvideInfoToCrossedOutEmployeeCertificateResponse ProvideInfoToCrossedOutEmployeeCertificate(ProvideInfoToCrossedOutEmployeeCertificateRequest ProvideInfoToCrossedOutEmployeeCertificateRequest) {
            ProvideInfoToCrossedOutEmployeeCertificate inValue = new ProvideInfoToCrossedOutEmployeeCertificate();
            inValue.ProvideInfoToCrossedOutEmployeeCertificateRequest = ProvideInfoToCrossedOutEmployeeCertificateRequest;
            ProvideInfoToCrossedOutEmployeeCertificateResponse1 retVal = ((NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService)(this)).ProvideInfoToCrossedOutEmployeeCertificate(inValue);
            return retVal.ProvideInfoToCrossedOutEmployeeCertificateResponse;
        }
        
        /// <summary>
        /// Async explicit member. It is a direct channel call.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ProvideInfoToCrossedOutEmployeeCertificateResponse1> NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService.ProvideInfoToCrossedOutEmployeeCertificateAsync(ProvideInfoToCrossedOutEmployeeCertificate request) {
            return base.Channel.ProvideInfoToCrossedOutEmployeeCertificateAsync(request);
        }
        
        /// <summary>
        /// Public async form. Its result still holds the inner response inside the wrapper.
        /// </summary>
        public System.Threading.Tasks.Task<ProvideInfoToCrossedOutEmployeeCertificateResponse1> ProvideInfoToCrossedOutEmployeeCertificateAsync(ProvideInfoToCrossedOutEmployeeCertificateRequest ProvideInfoToCrossedOutEmployeeCertificateRequest) {
            ProvideInfoToCrossedOutEmployeeCertificate inValue = new ProvideInfoToCrossedOutEmployeeCertificate();
            inValue.ProvideInfoToCrossedOutEmployeeCertificateRequest = ProvideInfoToCrossedOutEmployeeCertificateRequest;
            return ((NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService)(this)).ProvideInfoToCrossedOutEmployeeCertificateAsync(inValue);
        }
        
        /// <summary>
        /// Explicit member for GetCashRegisterModels, forwarding the wrapper unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCashRegisterModelsResponse1 NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService.GetCashRegisterModels(GetCashRegisterModels request) {
            return base.Channel.GetCashRegisterModels(request);
        }
        
        /// <summary>
        /// Wraps the request in a GetCashRegisterModels message and returns the inner
        /// GetCashRegisterModelsResponse.
        /// </summary>
        public GetCashRegisterModelsResponse GetCashRegisterModels(GetCashRegisterModelsRequest GetCashRegisterModelsRequest) {
            GetCashRegisterModels inValue = new GetCashRegisterModels();
            inValue.GetCashRegisterModelsRequest = GetCashRegisterModelsRequest;
            GetCashRegisterModelsResponse1 retVal = ((NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService)(this)).GetCashRegisterModels(inValue);
            return retVal.GetCashRegisterModelsResponse;
        }
        
        /// <summary>
        /// Async pass-through for GetCashRegisterModels.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetCashRegisterModelsResponse1> NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService.GetCashRegisterModelsAsync(GetCashRegisterModels request) {
            return base.Channel.GetCashRegisterModelsAsync(request);
        }
        
        /// <summary>
        /// Public async form, returning the wrapper task.
        /// </summary>
        public System.Threading.Tasks.Task<GetCashRegisterModelsResponse1> GetCashRegisterModelsAsync(GetCashRegisterModelsRequest GetCashRegisterModelsRequest) {
            GetCashRegisterModels inValue = new GetCashRegisterModels();
            inValue.GetCashRegisterModelsRequest = GetCashRegisterModelsRequest;
            return ((NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService)(this)).GetCashRegisterModelsAsync(inValue);
        }
        
        /// <summary>
        /// Explicit member for GetServiceOrganizationData, the last operation. It is the same
        /// pass-through pattern.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        GetServiceOrganizationDataResponse1 NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService.GetServiceOrganizationData(GetServiceOrganizationData request) {
            return base.Channel.GetServiceOrganizationData(request);
        }
        
        /// <summary>
        /// Wrap, call through the interface, and return the inner
        /// GetServiceOrganizationDataResponse.
        /// </summary>
        public GetServiceOrganizationDataResponse GetServiceOrganizationData(GetServiceOrganizationDataRequest GetServiceOrganizationDataRequest) {
            GetServiceOrganizationData inValue = new GetServiceOrganizationData();
            inValue.GetServiceOrganizationDataRequest = GetServiceOrganizationDataRequest;
            GetServiceOrganizationDataResponse1 retVal = ((NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService)(this)).GetServiceOrganizationData(inValue);
            return retVal.GetServiceOrganizationDataResponse;
        }
        
        /// <summary>
        /// Async explicit member, a direct channel call.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetServiceOrganizationDataResponse1> NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService.GetServiceOrganizationDataAsync(GetServiceOrganizationData request) {
            return base.Channel.GetServiceOrganizationDataAsync(request);
        }
        
        /// <summary>
        /// Public async form. Callers unwrap GetServiceOrganizationDataResponse from the result.
        /// </summary>
        public System.Threading.Tasks.Task<GetServiceOrganizationDataResponse1> GetServiceOrganizationDataAsync(GetServiceOrganizationDataRequest GetServiceOrganizationDataRequest) {
            GetServiceOrganizationData inValue = new GetServiceOrganizationData();
            inValue.GetServiceOrganizationDataRequest = GetServiceOrganizationDataRequest;
            return ((NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService.ServiceCompanyWebService)(this)).GetServiceOrganizationDataAsync(inValue);
        }
        
        /// <summary>
        /// Wraps the BeginOpen/EndOpen pair from ICommunicationObject in a Task via
        /// Task.Factory.FromAsync. The casts are needed to reach those members. The task completes
        /// when EndOpen returns, so an open failure surfaces when it is awaited. It is virtual so a
        /// subclass can change how opening works.
        /// </summary>
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        /// <summary>
        /// Builds a new BasicHttpBinding on each call, so client instances never share one binding
        /// object.
        /// </summary>
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.ServiceCompanyWebService)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                // MaxBufferSize and MaxReceivedMessageSize are both int.MaxValue, or 2147483647,
                // instead of the 65536-byte defaults, so large responses are not rejected for
                // size. ReaderQuotas.Max lifts the XML depth, string and array length limits in
                // the same way.
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                // Cookies the service sets are kept and sent back on later calls made through this
                // client instance.
                result.AllowCookies = true;
                // Transport mode means HTTPS with no SOAP message security. An address with the
                // http scheme is rejected.
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            // Reached only for a value other than the single enum member. The German message says
            // that no endpoint with the given name was found.
            throw new System.InvalidOperationException(string.Format("Es wurde kein Endpunkt mit dem Namen \"{0}\" gefunden.", endpointConfiguration));
        }
        
        /// <summary>
        /// Returns the fixed built-in https address. To reach another host, use a constructor that
        /// takes remoteAddress.
        /// </summary>
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.ServiceCompanyWebService)) {
                return new System.ServiceModel.EndpointAddress("https://ieka-ws-demo.vmi.lt/services/v1/serviceCompanyWs");
            }
            // Same unreachable-for-defined-values throw as in GetBindingForEndpoint.
            throw new System.InvalidOperationException(string.Format("Es wurde kein Endpunkt mit dem Namen \"{0}\" gefunden.", endpointConfiguration));
        }
        
        /// <summary>
        /// Used by the parameterless constructor. It passes the only defined member, so the throw
        /// is never reached.
        /// </summary>
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return ServiceCompanyWebServiceClient.GetBindingForEndpoint(EndpointConfiguration.ServiceCompanyWebService);
        }
        
        /// <summary>
        /// Counterpart of GetDefaultBinding for the address, so the default constructor always
        /// targets the built-in address.
        /// </summary>
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return ServiceCompanyWebServiceClient.GetEndpointAddress(EndpointConfiguration.ServiceCompanyWebService);
        }
    }
}
