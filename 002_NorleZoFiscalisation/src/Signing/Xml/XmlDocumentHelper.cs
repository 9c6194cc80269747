/*
 * Turns an object into an XmlDocument. XmlSerializer writes it into a memory stream as UTF-8
 * without a byte-order mark, and the stream is then loaded back. An optional root attribute
 * overrides the root element, and the namespaces set the prefixes that are written.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Signing.Xml
{
    /// <summary>
    /// Serializes an object into an XmlDocument (UTF-8, with declaration) so that it can be signed or logged.
    /// </summary>
    public static class XmlDocumentHelper
    {
        public static XmlDocument GetXmlDocumentFromObject(object value, bool preserveWhitespace = false, XmlSerializerNamespaces namespaces = null, XmlRootAttribute rootAttribute = null)
        {
            var serializer = rootAttribute == null ? new XmlSerializer(value.GetType()) : new XmlSerializer(value.GetType(), rootAttribute);
            using (var stream = new MemoryStream())
            {
                // The writer is disposed before loading so that its buffered output reaches the
                // stream.
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    serializer.Serialize(writer, value, namespaces);
                }

                // Rewinding is needed: without it, Load starts at the end of the stream and finds
                // no XML.
                stream.Position = 0;
                // PreserveWhitespace must be set before Load, because it decides which whitespace
                // nodes are kept.
                var xmlDocument = new XmlDocument { PreserveWhitespace = preserveWhitespace };
                xmlDocument.Load(stream);
                return xmlDocument;
            }
        }
    }
}
