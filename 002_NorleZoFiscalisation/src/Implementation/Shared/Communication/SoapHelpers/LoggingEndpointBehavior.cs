/*
 * A WCF endpoint behavior that, when applied to a client endpoint, adds a
 * SoapLoggingMessageInspector to its client runtime so each request and reply passes through it;
 * the other IEndpointBehavior members do nothing.
 */
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.SoapHelpers
{
    /// <summary>
    /// Adds the SoapLoggingMessageInspector to all outgoing SOAP calls
    /// </summary>
    internal class LoggingEndpointBehavior : IEndpointBehavior
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.ClientMessageInspectors.Add(new SoapLoggingMessageInspector());
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }

        public void Validate(ServiceEndpoint endpoint) { }
    }
}
