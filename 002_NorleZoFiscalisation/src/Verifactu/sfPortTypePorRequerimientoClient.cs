namespace Verifactu
{
    using System.ServiceModel;
    using System.Threading.Tasks; 


    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    public class sfPortTypePorRequerimientoClient : ClientBase<sfPortTypePorRequerimiento>, sfPortTypePorRequerimiento
    {
        public sfPortTypePorRequerimientoClient(EndpointConfiguration endpointConfiguration) : 
                base(sfPortTypePorRequerimientoClient.GetBindingForEndpoint(endpointConfiguration), sfPortTypePorRequerimientoClient.GetEndpointAddress(endpointConfiguration))
        {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }

        public sfPortTypePorRequerimientoClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(sfPortTypePorRequerimientoClient.GetBindingForEndpoint(endpointConfiguration), new EndpointAddress(remoteAddress))
        {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }

        public sfPortTypePorRequerimientoClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(sfPortTypePorRequerimientoClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress)
        {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }

        public sfPortTypePorRequerimientoClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<RegFactuSistemaFacturacionResponse> sfPortTypePorRequerimiento.RegFactuSistemaFacturacionAsync(RegFactuSistemaFacturacionRequest request)
        {
            return base.Channel.RegFactuSistemaFacturacionAsync(request);
        }

        public Task<RegFactuSistemaFacturacionResponse> RegFactuSistemaFacturacionAsync(RegFactuSistemaFacturacion RegFactuSistemaFacturacion)
        {
            RegFactuSistemaFacturacionRequest inValue = new RegFactuSistemaFacturacionRequest();
            inValue.RegFactuSistemaFacturacion = RegFactuSistemaFacturacion;
            return ((sfPortTypePorRequerimiento)(this)).RegFactuSistemaFacturacionAsync(inValue);
        }

        public virtual System.Threading.Tasks.Task OpenAsync()
        {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }

        public virtual System.Threading.Tasks.Task CloseAsync()
        {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginClose(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndClose));
        }

        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration)
        {
            if ((endpointConfiguration == Verifactu.sfPortTypePorRequerimientoClient.EndpointConfiguration.SistemaRequerimientoPruebas))
            {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            if ((endpointConfiguration == Verifactu.sfPortTypePorRequerimientoClient.EndpointConfiguration.SistemaRequerimientoSelloPruebas))
            {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }

        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration)
        {
            if ((endpointConfiguration == Verifactu.sfPortTypePorRequerimientoClient.EndpointConfiguration.SistemaRequerimientoPruebas))
            {
                return new System.ServiceModel.EndpointAddress("https://prewww1.aeat.es/wlpl/TIKE-CONT/ws/SistemaFacturacion/RequerimientoSOAP");
            }
            if ((endpointConfiguration == Verifactu.sfPortTypePorRequerimientoClient.EndpointConfiguration.SistemaRequerimientoSelloPruebas))
            {
                return new System.ServiceModel.EndpointAddress("https://prewww10.aeat.es/wlpl/TIKE-CONT/ws/SistemaFacturacion/RequerimientoSOAP");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }

        public enum EndpointConfiguration
        {
            
            SistemaRequerimientoPruebas,
            
            SistemaRequerimientoSelloPruebas,
        }
    }
}
