/*
 * A client message inspector that, before each request is sent, drops every header named Action in
 * the addressing/none namespace and leaves replies untouched.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.SoapHelpers
{
    /// <summary>
    /// Removes useless SOAP headers
    /// </summary>
    internal class SoapActionSuppressingInspector : IClientMessageInspector
    {
        public void AfterReceiveReply(ref Message reply, object correlationState) { }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // Remove SOAP header <wsa:Action>http://schemas.microsoft.com/ws/2005/05/addressing/none</wsa:Action>
            if (request.Headers != null)
            {
                // Walks backwards so RemoveAt(i) never shifts headers still to be checked: with
                // headers A, Action, B, i=2 keeps B, i=1 removes Action, i=0 keeps A.
                for (int i = request.Headers.Count - 1; i >= 0; i--)
                {
                    MessageHeaderInfo header = request.Headers[i];
                    if (header.Name == "Action" &&
                        header.Namespace == "http://schemas.microsoft.com/ws/2005/05/addressing/none")
                    {
                        request.Headers.RemoveAt(i);
                    }
                }
            }
            // No correlation state is needed, as AfterReceiveReply does nothing.
            return null;
        }
    }
}
