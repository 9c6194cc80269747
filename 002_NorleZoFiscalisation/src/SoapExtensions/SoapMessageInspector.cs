/*
 * Captures the XML of the last outgoing SOAP request and the last incoming reply on a WCF client.
 * SoapInspectorBehavior is added to a client endpoint; when WCF applies it, ApplyClientBehavior
 * registers the inspector, whose callbacks then store each message's text. The behavior only reads
 * the inspector's properties, so both objects expose the same last-seen pair, and each call
 * overwrites it.
 */
using System;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace NorleZo.Fiscalisation.SoapExtensions
{
    public class SoapMessageInspector : IClientMessageInspector
    {
        public string LastRequestXml { get; protected set; } = null;
        public string LastResponseXml { get; protected set; } = null;

        //This is a call back just before a message is sent out to a webservice
        public virtual object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            LastRequestXml = request.ToString();
            // The returned request becomes the correlation state that WCF passes to
            // AfterReceiveReply, which ignores it.
            return request;
        }


        //This is a call back just after a reply is received from the webservice
        public virtual void AfterReceiveReply(ref Message reply, object correlationState)
        {
            LastResponseXml = reply.ToString();
        }
    }

    public class SoapInspectorBehavior : IEndpointBehavior
    {
        private readonly SoapMessageInspector _inspector;

        public SoapInspectorBehavior(SoapMessageInspector inspector)
        {
            // A null inspector is refused at construction, so the property getters and
            // ApplyClientBehavior can dereference it unchecked.
            _inspector = inspector ?? throw new ArgumentNullException(nameof(inspector));
        }

        public string LastRequestXml => _inspector.LastRequestXml;
        public string LastResponseXml => _inspector.LastResponseXml;

        /// <summary>
        /// The dispatch, binding and validation hooks are left empty; only the client runtime is
        /// changed.
        /// </summary>
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }

        public void Validate(ServiceEndpoint endpoint) { }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // The same inspector instance is added, so captured XML shows up through both this
            // behavior and the inspector.
            clientRuntime.ClientMessageInspectors.Add(_inspector);
        }
    }
}
