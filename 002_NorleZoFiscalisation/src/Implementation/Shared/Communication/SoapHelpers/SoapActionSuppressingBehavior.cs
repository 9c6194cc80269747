/*
 * A WCF endpoint behavior that adds a SoapActionSuppressingInspector to the client runtime, so
 * every outgoing request loses its Action header in the addressing/none namespace; the remaining
 * interface members are empty.
 */
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.SoapHelpers
{
    internal class SoapActionSuppressingBehavior : IEndpointBehavior
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.ClientMessageInspectors.Add(new SoapActionSuppressingInspector());
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }

        public void Validate(ServiceEndpoint endpoint) { }
    }
}
