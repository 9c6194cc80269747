using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.SoapHelpers
{
    /// <summary>
    /// Inspector which logs all SOAP requests and responses, and prints all these messages to the console
    /// </summary>
    internal class SoapLoggingMessageInspector : IClientMessageInspector
    {
        /// <summary>
        /// The raw reply is printed to the console after it is received.
        /// </summary>
        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            Console.WriteLine("=== SOAP RESPONSE ===");
            Console.WriteLine(reply);
        }

        /// <summary>
        /// The raw request is printed before it is sent. Returning null passes no correlation state
        /// to AfterReceiveReply.
        /// </summary>
        public object BeforeSendRequest(ref Message request, System.ServiceModel.IClientChannel channel)
        {
            Console.WriteLine("=== SOAP REQUEST ===");
            Console.WriteLine(request);
            return null;
        }
    }
} 
