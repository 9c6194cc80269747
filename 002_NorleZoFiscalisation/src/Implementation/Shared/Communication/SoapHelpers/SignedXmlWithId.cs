/*
 * Extends SignedXml so that a reference such as '#id-...' also resolves to an element carrying a
 * WS-Security utility wsu:Id attribute, which the base lookup by plain Id attributes does not
 * match.
 */
using System.Security.Cryptography.Xml;
using System.Xml;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.SoapHelpers
{
    /// <summary>
    /// Allows us to reference ID for our own elements
    /// </summary>
    internal class SignedXmlWithId : SignedXml
    {
        public SignedXmlWithId(XmlDocument document) : base(document) { }
        public SignedXmlWithId(XmlElement element) : base(element) { }

        public override XmlElement GetIdElement(XmlDocument document, string idValue)
        {
            var elem = base.GetIdElement(document, idValue);
            if (elem == null)
            {
                var nsMgr = new XmlNamespaceManager(document.NameTable);
                nsMgr.AddNamespace("wsu", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
                // SoapXMLHelper.SignSoapEnvelope marks the Body with wsu:Id, so this fallback is
                // what finds it; returns the first match or null.
                elem = document.SelectSingleNode("//*[@wsu:Id='" + idValue + "']", nsMgr) as XmlElement;
            }
            return elem;
        }
    }
}
