/*
 * A WCF endpoint behavior that holds one certificate and, when applied to a client endpoint, adds
 * a SoapWsSecurityInspector built with it, so each outgoing request gets signed. A null
 * certificate is accepted here but makes the inspector's constructor throw when the behavior is
 * applied.
 */
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.SoapHelpers
{
    internal class SoapWsSecurityBehavior : IEndpointBehavior
    {
        private readonly X509Certificate2 _certificate;
        public SoapWsSecurityBehavior(X509Certificate2 certificate)
        {
            _certificate = certificate;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.ClientMessageInspectors.Add(new SoapWsSecurityInspector(_certificate));
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }

        public void Validate(ServiceEndpoint endpoint) { }
    }
}
