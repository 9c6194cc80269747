/*
 * Message identifier and timestamp carried in the request and response bodies.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model
{
    public class MessageHeader
    {
        public string MessageID { get; set; }
        public DateTime DateTime { get; set; }
    }
}
