using ServiceReference2;

namespace NorleZo.Fiscalisation.Implementation.Slovakia.eKasa {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RegisterLocationRequest1 {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://financnasprava.sk/ekasa/schema/v2", Order=0)]
        public RegisterLocationRequest RegisterLocationRequest;
        
        public RegisterLocationRequest1() {
        }
        
        public RegisterLocationRequest1(RegisterLocationRequest RegisterLocationRequest) {
            this.RegisterLocationRequest = RegisterLocationRequest;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RegisterLocationResponse1 {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://financnasprava.sk/ekasa/schema/v2", Order=0)]
        public RegisterLocationResponse RegisterLocationResponse;
        
        public RegisterLocationResponse1() {
        }
        
        public RegisterLocationResponse1(RegisterLocationResponse RegisterLocationResponse) {
            this.RegisterLocationResponse = RegisterLocationResponse;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    public class eKasaPortClient : System.ServiceModel.ClientBase<eKasaPort>, eKasaPort {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="eKasaPortClient"/> class.
        /// </summary>
        public eKasaPortClient() : 
                base(eKasaPortClient.GetDefaultBinding(), eKasaPortClient.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.eKasaPortSoap12.ToString();
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="eKasaPortClient"/> class.
        /// </summary>
        /// <param name="endpointConfiguration">The endpoint configuration.</param>
        public eKasaPortClient(EndpointConfiguration endpointConfiguration) : 
                base(eKasaPortClient.GetBindingForEndpoint(endpointConfiguration), eKasaPortClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="eKasaPortClient"/> class.
        /// </summary>
        /// <param name="endpointConfiguration">The endpoint configuration.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public eKasaPortClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(eKasaPortClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="eKasaPortClient"/> class.
        /// </summary>
        /// <param name="endpointConfiguration">The endpoint configuration.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public eKasaPortClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(eKasaPortClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="eKasaPortClient"/> class.
        /// </summary>
        /// <param name="binding">The binding.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public eKasaPortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<RegisterReceiptResponse1> eKasaPort.RegisterReceiptAsync(RegisterReceiptRequest1 request) {
            return base.Channel.RegisterReceiptAsync(request);
        }
        
        public System.Threading.Tasks.Task<RegisterReceiptResponse1> RegisterReceiptAsync(RegisterReceiptRequest RegisterReceiptRequest) {
            RegisterReceiptRequest1 inValue = new RegisterReceiptRequest1();
            inValue.RegisterReceiptRequest = RegisterReceiptRequest;
            return ((eKasaPort)(this)).RegisterReceiptAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<RegisterLocationResponse1> eKasaPort.RegisterLocationAsync(RegisterLocationRequest1 request) {
            return base.Channel.RegisterLocationAsync(request);
        }
        
        public System.Threading.Tasks.Task<RegisterLocationResponse1> RegisterLocationAsync(RegisterLocationRequest RegisterLocationRequest) {
            RegisterLocationRequest1 inValue = new RegisterLocationRequest1();
            inValue.RegisterLocationRequest = RegisterLocationRequest;
            return ((eKasaPort)(this)).RegisterLocationAsync(inValue);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.eKasaPortSoap12)) {
                System.ServiceModel.Channels.CustomBinding result = new System.ServiceModel.Channels.CustomBinding();
                System.ServiceModel.Channels.TextMessageEncodingBindingElement textBindingElement = new System.ServiceModel.Channels.TextMessageEncodingBindingElement();
                textBindingElement.MessageVersion = System.ServiceModel.Channels.MessageVersion.CreateVersion(System.ServiceModel.EnvelopeVersion.Soap12, System.ServiceModel.Channels.AddressingVersion.None);
                result.Elements.Add(textBindingElement);
                System.ServiceModel.Channels.HttpsTransportBindingElement httpsBindingElement = new System.ServiceModel.Channels.HttpsTransportBindingElement();
                httpsBindingElement.AllowCookies = true;
                httpsBindingElement.MaxBufferSize = int.MaxValue;
                httpsBindingElement.MaxReceivedMessageSize = 2147483647;
                result.Elements.Add(httpsBindingElement);
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) 
        {
            if ((endpointConfiguration == EndpointConfiguration.eKasaPortSoap12))
            {
                return new System.ServiceModel.EndpointAddress("https://ekasa.financnasprava.sk/mdu/soap/services/v2");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return eKasaPortClient.GetBindingForEndpoint(EndpointConfiguration.eKasaPortSoap12);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return eKasaPortClient.GetEndpointAddress(EndpointConfiguration.eKasaPortSoap12);
        }
        
        /// <summary>
        /// Endpoint configuration
        /// </summary>
        public enum EndpointConfiguration
        {
            eKasaPortSoap12
        }
    }
}
