using System.IO;
using System.Text;
using System.Xml;

namespace NorleZo.Fiscalisation.Implementation
{
    /// <summary>
    /// Indented XML writer for the audit files; with leaveOpen the stream stays open when the
    /// writer is closed (e.g. a zip stream that takes further entries).
    /// </summary>
    public class XmlCustomWriter : XmlTextWriter
    {
        public XmlCustomWriter(Stream stream, Encoding encoding, bool leaveOpen = false)
            : base(new StreamWriter(stream, encoding, 4096, leaveOpen))
        {
            Formatting = Formatting.Indented;
        }
    }
}
