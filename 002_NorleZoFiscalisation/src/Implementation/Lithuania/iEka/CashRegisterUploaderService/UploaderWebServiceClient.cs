namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.CashRegisterUploaderService
{
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    public partial class UploaderWebServiceClient : System.ServiceModel.ClientBase<UploaderWebService>, UploaderWebService
    {
        /// <summary>
        /// Implement this partial method to configure the service endpoint.
        /// </summary>
        /// <param name="serviceEndpoint">The endpoint to configure</param>
        /// <param name="clientCredentials">The client credentials</param>
        static partial void ConfigureEndpoint(System.ServiceModel.Description.ServiceEndpoint serviceEndpoint, System.ServiceModel.Description.ClientCredentials clientCredentials);

        public UploaderWebServiceClient() :
                base(UploaderWebServiceClient.GetDefaultBinding(), UploaderWebServiceClient.GetDefaultEndpointAddress())
        {
            this.Endpoint.Name = EndpointConfiguration.UploaderWebService.ToString();
            ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
        }

        public UploaderWebServiceClient(EndpointConfiguration endpointConfiguration) :
                base(UploaderWebServiceClient.GetBindingForEndpoint(endpointConfiguration), UploaderWebServiceClient.GetEndpointAddress(endpointConfiguration))
        {
            this.Endpoint.Name = endpointConfiguration.ToString();
            ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
        }

        public UploaderWebServiceClient(EndpointConfiguration endpointConfiguration, string remoteAddress) :
                base(UploaderWebServiceClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress))
        {
            this.Endpoint.Name = endpointConfiguration.ToString();
            ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
        }

        public UploaderWebServiceClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) :
                base(UploaderWebServiceClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress)
        {
            this.Endpoint.Name = endpointConfiguration.ToString();
            ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
        }

        public UploaderWebServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
            ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitFiscalDayResponse1 UploaderWebService.SubmitFiscalDay(SubmitFiscalDay request)
        {
            return base.Channel.SubmitFiscalDay(request);
        }

        public SubmitFiscalDayResponse SubmitFiscalDay(SubmitFiscalDayRequest SubmitFiscalDayRequest)
        {
            SubmitFiscalDay inValue = new SubmitFiscalDay();
            inValue.SubmitFiscalDayRequest = SubmitFiscalDayRequest;
            SubmitFiscalDayResponse1 retVal = ((UploaderWebService)(this)).SubmitFiscalDay(inValue);
            return retVal.SubmitFiscalDayResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SubmitFiscalDayResponse1> UploaderWebService.SubmitFiscalDayAsync(SubmitFiscalDay request)
        {
            return base.Channel.SubmitFiscalDayAsync(request);
        }

        public System.Threading.Tasks.Task<SubmitFiscalDayResponse1> SubmitFiscalDayAsync(SubmitFiscalDayRequest SubmitFiscalDayRequest)
        {
            SubmitFiscalDay inValue = new SubmitFiscalDay();
            inValue.SubmitFiscalDayRequest = SubmitFiscalDayRequest;
            return ((UploaderWebService)(this)).SubmitFiscalDayAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        StateHistoryResponse1 UploaderWebService.StateHistory(StateHistory request)
        {
            return base.Channel.StateHistory(request);
        }

        public StateHistoryResponse StateHistory(StateHistoryRequest StateHistoryRequest)
        {
            StateHistory inValue = new StateHistory();
            inValue.StateHistoryRequest = StateHistoryRequest;
            StateHistoryResponse1 retVal = ((UploaderWebService)(this)).StateHistory(inValue);
            return retVal.StateHistoryResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<StateHistoryResponse1> UploaderWebService.StateHistoryAsync(StateHistory request)
        {
            return base.Channel.StateHistoryAsync(request);
        }

        public System.Threading.Tasks.Task<StateHistoryResponse1> StateHistoryAsync(StateHistoryRequest StateHistoryRequest)
        {
            StateHistory inValue = new StateHistory();
            inValue.StateHistoryRequest = StateHistoryRequest;
            return ((UploaderWebService)(this)).StateHistoryAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckStateResponse1 UploaderWebService.CheckState(CheckState request)
        {
            return base.Channel.CheckState(request);
        }

        public CheckStateResponse CheckState(CheckStateRequest CheckStateRequest)
        {
            CheckState inValue = new CheckState();
            inValue.CheckStateRequest = CheckStateRequest;
            CheckStateResponse1 retVal = ((UploaderWebService)(this)).CheckState(inValue);
            return retVal.CheckStateResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CheckStateResponse1> UploaderWebService.CheckStateAsync(CheckState request)
        {
            return base.Channel.CheckStateAsync(request);
        }

        public System.Threading.Tasks.Task<CheckStateResponse1> CheckStateAsync(CheckStateRequest CheckStateRequest)
        {
            CheckState inValue = new CheckState();
            inValue.CheckStateRequest = CheckStateRequest;
            return ((UploaderWebService)(this)).CheckStateAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetDocumentsWithErrorsResponse1 UploaderWebService.GetDocumentsWithErrors(GetDocumentsWithErrors request)
        {
            return base.Channel.GetDocumentsWithErrors(request);
        }

        public GetDocumentsWithErrorsResponse GetDocumentsWithErrors(GetDocumentsWithErrorsRequest GetDocumentsWithErrorsRequest)
        {
            GetDocumentsWithErrors inValue = new GetDocumentsWithErrors();
            inValue.GetDocumentsWithErrorsRequest = GetDocumentsWithErrorsRequest;
            GetDocumentsWithErrorsResponse1 retVal = ((UploaderWebService)(this)).GetDocumentsWithErrors(inValue);
            return retVal.GetDocumentsWithErrorsResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetDocumentsWithErrorsResponse1> UploaderWebService.GetDocumentsWithErrorsAsync(GetDocumentsWithErrors request)
        {
            return base.Channel.GetDocumentsWithErrorsAsync(request);
        }

        public System.Threading.Tasks.Task<GetDocumentsWithErrorsResponse1> GetDocumentsWithErrorsAsync(GetDocumentsWithErrorsRequest GetDocumentsWithErrorsRequest)
        {
            GetDocumentsWithErrors inValue = new GetDocumentsWithErrors();
            inValue.GetDocumentsWithErrorsRequest = GetDocumentsWithErrorsRequest;
            return ((UploaderWebService)(this)).GetDocumentsWithErrorsAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitDocumentsResponse1 UploaderWebService.SubmitDocuments(SubmitDocuments request)
        {
            return base.Channel.SubmitDocuments(request);
        }

        public SubmitDocumentsResponse SubmitDocuments(SubmitDocumentsRequest SubmitDocumentsRequest)
        {
            SubmitDocuments inValue = new SubmitDocuments();
            inValue.SubmitDocumentsRequest = SubmitDocumentsRequest;
            SubmitDocumentsResponse1 retVal = ((UploaderWebService)(this)).SubmitDocuments(inValue);
            return retVal.SubmitDocumentsResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SubmitDocumentsResponse1> UploaderWebService.SubmitDocumentsAsync(SubmitDocuments request)
        {
            return base.Channel.SubmitDocumentsAsync(request);
        }

        public System.Threading.Tasks.Task<SubmitDocumentsResponse1> SubmitDocumentsAsync(SubmitDocumentsRequest SubmitDocumentsRequest)
        {
            SubmitDocuments inValue = new SubmitDocuments();
            inValue.SubmitDocumentsRequest = SubmitDocumentsRequest;
            return ((UploaderWebService)(this)).SubmitDocumentsAsync(inValue);
        }

        public virtual System.Threading.Tasks.Task OpenAsync()
        {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration)
        {
            if ((endpointConfiguration == EndpointConfiguration.UploaderWebService))
            {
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
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration)
        {
            if ((endpointConfiguration == EndpointConfiguration.UploaderWebService))
            {
                return new System.ServiceModel.EndpointAddress("https://ieka-cr-ws-demo.vmi.lt/services/v1/uploaderWs");
            }
            throw new System.InvalidOperationException(string.Format("Es wurde kein Endpunkt mit dem Namen \"{0}\" gefunden.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding()
        {
            return UploaderWebServiceClient.GetBindingForEndpoint(EndpointConfiguration.UploaderWebService);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress()
        {
            return UploaderWebServiceClient.GetEndpointAddress(EndpointConfiguration.UploaderWebService);
        }
        
        public enum EndpointConfiguration
        {
            
            UploaderWebService,
        }
    }
}
