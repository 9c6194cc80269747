/*
 * Replaces the outgoing WCF request body with the text from a CroatiaBodyWriter and records the
 * resulting message text in LastRequestXml.
 */
using NorleZo.Fiscalisation.SoapExtensions;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace NorleZo.Fiscalisation.Implementation.Croatia.Service
{
    public class CroatiaSoapMessageInspector : SoapMessageInspector
    {
        private CroatiaBodyWriter _writer;

        public CroatiaSoapMessageInspector(CroatiaBodyWriter writer)
        {
            _writer = writer ?? throw new ArgumentNullException(nameof(writer));
        }

        public override object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // Version and action are kept, but the body WCF serialized from the typed request is
            // discarded in favour of the writer's prebuilt XML.
            request = Message.CreateMessage(request.Headers.MessageVersion, request.Headers.Action, _writer);
            LastRequestXml = request.ToString();

            return request;
        }
    }
}
