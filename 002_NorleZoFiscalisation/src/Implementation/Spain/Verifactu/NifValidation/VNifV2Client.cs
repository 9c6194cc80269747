using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading.Tasks;


namespace NorleZo.Fiscalisation.Implementation.Spain.Verifactu.NifValidation
{
    [DebuggerStepThrough()]
    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    public class VNifV2Client : System.ServiceModel.ClientBase<ServiceReference1.VNifV2>, ServiceReference1.VNifV2
    {
        /// <summary>
        /// Enumeration of the Endpoint
        /// </summary>
        public enum EndpointConfiguration
        {
            VNifPort1,
        }

        /// <summary>
        /// Constructor for the VNifV2Client
        /// </summary>
        public VNifV2Client() :
                base(VNifV2Client.GetDefaultBinding(), VNifV2Client.GetDefaultEndpointAddress())
        {
            this.Endpoint.Name = EndpointConfiguration.VNifPort1.ToString();
        }

        /// <summary>
        /// Constructor for the VNifV2Client based on the EndpointConfiguration
        /// </summary>
        /// <param name="endpointConfiguration"></param>
        public VNifV2Client(EndpointConfiguration endpointConfiguration) :
                base(VNifV2Client.GetBindingForEndpoint(endpointConfiguration), VNifV2Client.GetEndpointAddress(endpointConfiguration))
        {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }

        public VNifV2Client(EndpointConfiguration endpointConfiguration, string remoteAddress) :
                base(VNifV2Client.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress))
        {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }

        public VNifV2Client(EndpointConfiguration endpointConfiguration, EndpointAddress remoteAddress) :
                base(VNifV2Client.GetBindingForEndpoint(endpointConfiguration), remoteAddress)
        {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }

        public VNifV2Client(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Task<ServiceReference1.Salida> ServiceReference1.VNifV2.VNifV2Async(ServiceReference1.Entrada request)
        {
            return base.Channel.VNifV2Async(request);
        }

        public Task<ServiceReference1.Salida> VNifV2Async(ServiceReference1.VNifV2EntContribuyente[] VNifV2Ent)
        {
            ServiceReference1.Entrada inValue = new ServiceReference1.Entrada();
            inValue.VNifV2Ent = VNifV2Ent;
            return ((ServiceReference1.VNifV2)(this)).VNifV2Async(inValue);
        }

        public virtual System.Threading.Tasks.Task OpenAsync()
        {
            return System.Threading.Tasks.Task.Factory.FromAsync(((ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((ICommunicationObject)(this)).EndOpen));
        }

        public virtual System.Threading.Tasks.Task CloseAsync()
        {
            return System.Threading.Tasks.Task.Factory.FromAsync(((ICommunicationObject)(this)).BeginClose(null, null), new System.Action<System.IAsyncResult>(((ICommunicationObject)(this)).EndClose));
        }
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration)
        {
            if ((endpointConfiguration == EndpointConfiguration.VNifPort1))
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
            if ((endpointConfiguration == EndpointConfiguration.VNifPort1))
            {
                return new System.ServiceModel.EndpointAddress(
                    "https://www1.agenciatributaria.gob.es/wlpl/BURT-JDIT/ws/VNifV2SOAP");
            }

            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }

        private static System.ServiceModel.Channels.Binding GetDefaultBinding()
        {
            return VNifV2Client.GetBindingForEndpoint(EndpointConfiguration.VNifPort1);
        }

        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress()
        {
            return VNifV2Client.GetEndpointAddress(EndpointConfiguration.VNifPort1);
        }
    }
}
