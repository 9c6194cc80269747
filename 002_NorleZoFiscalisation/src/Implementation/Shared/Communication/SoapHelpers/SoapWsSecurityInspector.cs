using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Xml;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.SoapHelpers
{
    internal class SoapWsSecurityInspector : IClientMessageInspector
    {
        private readonly X509Certificate2 _certificate;
        public SoapWsSecurityInspector(X509Certificate2 certificate)
        {
            // A null certificate fails here rather than later, during signing.
            _certificate = certificate ?? throw new ArgumentNullException(nameof(certificate));
        }

        public void AfterReceiveReply(ref Message reply, object correlationState) { }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // Messages are essentially event-based pipelines — you can't just read or mutate one in place. 
            // Once you've processed it, you need to reconstruct a new message from the result and swap it in
            MessageBuffer buffer = request.CreateBufferedCopy(int.MaxValue);
            Message copiedMessage = buffer.CreateMessage();

            // Convert message to XML
            XmlDocument xmlDoc = new XmlDocument { PreserveWhitespace = true };
            MemoryStream bodyStream = new MemoryStream();
            XmlWriter bodyWriter = XmlWriter.Create(bodyStream);
            copiedMessage.WriteMessage(bodyWriter);
            bodyWriter.Flush();
            bodyStream.Position = 0;
            // The whole envelope is loaded, so the signature covers the Body exactly as WCF
            // serialized it.
            xmlDoc.Load(bodyStream);

            // Now put the security
            SoapXMLHelper.SignSoapEnvelope(xmlDoc, _certificate);

            // Load that message which has been created into the message
            MemoryStream memstr = new MemoryStream();
            xmlDoc.Save(memstr);
            memstr.Position = 0;
            XmlReader reader = XmlReader.Create(memstr);
            // The signed XML is rebuilt into a message of the same version. Otherwise WCF would
            // send the unsigned original.
            Message newMessage = Message.CreateMessage(reader, int.MaxValue, request.Version);
            // Headers from the original request are copied onto the rebuilt message.
            newMessage.Headers.CopyHeadersFrom(request);

            // Remove SOAP header <wsa:Action>http://schemas.microsoft.com/ws/2005/05/addressing/none</wsa:Action>
            if (newMessage.Headers != null)
            {
                for (int i = newMessage.Headers.Count - 1; i >= 0; i--)
                {
                    MessageHeaderInfo header = newMessage.Headers[i];
                    if (header.Name == "Action" &&
                        header.Namespace == "http://schemas.microsoft.com/ws/2005/05/addressing/none")
                    {
                        newMessage.Headers.RemoveAt(i);
                    }
                }
            }

            // Properties such as the transport settings travel with the message and must move to
            // the replacement.
            newMessage.Properties.CopyProperties(request.Properties);
            // Swapping through ref is what makes WCF send the signed message.
            request = newMessage;

            return null;
        }
    }
}
