/*
 * Turns an existing XmlElement into a WCF message header, taking the header's name and namespace
 * from that element.
 */
using System.Xml;
using System.ServiceModel.Channels;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.SoapHelpers
{
    /// <summary>
    /// Allows us to insert raw XML into a message header
    /// </summary>
    internal class RawXmlHeader : MessageHeader
    {
        private readonly XmlElement _element;

        public RawXmlHeader(XmlElement element)
        {
            _element = element;
        }

        public override string Name => _element.LocalName;
        public override string Namespace => _element.NamespaceURI;

        protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
        {
            // WCF writes the surrounding header element itself from Name and Namespace, so only
            // the element's child content is written here.
            _element.WriteContentTo(writer);
        }
    }
}
