using System;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using System.Xml;

namespace FONCashRegisterService
{
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    public class rkdbServicePortClient : ClientBase<rkdbServicePort>, rkdbServicePort
    {
        public rkdbServicePortClient() : base(GetDefaultBinding(), GetDefaultEndpointAddress())
        {
            Endpoint.Name = EndpointConfiguration.rkdb.ToString();
        }

        public rkdbServicePortClient(EndpointConfiguration endpointConfiguration) : base(GetBindingForEndpoint(endpointConfiguration), GetEndpointAddress(endpointConfiguration))
        {
            Endpoint.Name = endpointConfiguration.ToString();
        }

        public rkdbServicePortClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : base(GetBindingForEndpoint(endpointConfiguration), new EndpointAddress(remoteAddress))
        {
            Endpoint.Name = endpointConfiguration.ToString();
        }

        public rkdbServicePortClient(EndpointConfiguration endpointConfiguration, EndpointAddress remoteAddress) : base(GetBindingForEndpoint(endpointConfiguration), remoteAddress)
        {
            Endpoint.Name = endpointConfiguration.ToString();
        }

        public rkdbServicePortClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        rkdbResponse1 rkdbServicePort.rkdb(rkdbRequest1 request)
        {
            return Channel.rkdb(request);
        }

        public rkdbResponse rkdb(rkdbRequest rkdbRequest)
        {
            var inValue = new rkdbRequest1();
            inValue.rkdbRequest = rkdbRequest;
            rkdbResponse1 retVal = ((rkdbServicePort)this).rkdb(inValue);
            return retVal.rkdbResponse;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<rkdbResponse1> rkdbServicePort.rkdbAsync(rkdbRequest1 request)
        {
            return Channel.rkdbAsync(request);
        }

        public Task<rkdbResponse1> rkdbAsync(rkdbRequest rkdbRequest)
        {
            var inValue = new rkdbRequest1();
            inValue.rkdbRequest = rkdbRequest;
            return ((rkdbServicePort)this).rkdbAsync(inValue);
        }

        public virtual Task OpenAsync()
        {
            return Task.Factory.FromAsync(((ICommunicationObject)this).BeginOpen(null, null), new Action<IAsyncResult>(((ICommunicationObject)this).EndOpen));
        }

        public virtual Task CloseAsync()
        {
            return Task.Factory.FromAsync(((ICommunicationObject)this).BeginClose(null, null), new Action<IAsyncResult>(((ICommunicationObject)this).EndClose));
        }

        private static Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration)
        {
            if (endpointConfiguration == EndpointConfiguration.rkdb)
            {
                var result = new BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = int.MaxValue;
                result.AllowCookies = true;
                result.Security.Mode = BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new InvalidOperationException(string.Format("Could not find endpoint with name '{0}'.", endpointConfiguration));
        }

        private static EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration)
        {
            if (endpointConfiguration == EndpointConfiguration.rkdb)
            {
                return new EndpointAddress("https://finanzonline.bmf.gv.at/fonws/ws/rkdb");
            }
            throw new InvalidOperationException(string.Format("Could not find endpoint with name '{0}'.", endpointConfiguration));
        }

        private static Binding GetDefaultBinding()
        {
            return GetBindingForEndpoint(EndpointConfiguration.rkdb);
        }

        private static EndpointAddress GetDefaultEndpointAddress()
        {
            return GetEndpointAddress(EndpointConfiguration.rkdb);
        }

        public enum EndpointConfiguration
        {
            rkdb = 0,
        }
    }
}
