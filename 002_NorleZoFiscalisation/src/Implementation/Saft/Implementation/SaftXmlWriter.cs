/*
 * Serializes each report with XmlSerializer straight into the given stream through
 * XmlCustomWriter, one complete XML document per call.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;
using NorleZo.Fiscalisation.Implementation.Denmark;
using NorleZo.Fiscalisation.Implementation.Saft.Models;

namespace NorleZo.Fiscalisation.Implementation.Saft.Implementation
{
    public class SaftXmlWriter<T> : ISaftStreamWriter<T> where T : new()
    {
        private readonly XmlSerializer _serializer;
        private readonly Encoding _encoding;

        public SaftXmlWriter(Encoding encoding)
        {
            _encoding = encoding;
            _serializer = new XmlSerializer(typeof(T));
        }

        /// <summary>
        /// fileNum and totalCount are not used, so several reports written to one stream follow
        /// each other in it.
        /// </summary>
        public Stream Write(T obj, Stream stream, int? fileNum = null, int? totalCount = null)
        {
            XmlCustomWriter xmlTextWriter = new XmlCustomWriter(stream, _encoding, true);
            _serializer.Serialize(xmlTextWriter, obj);
            xmlTextWriter.Flush();
            xmlTextWriter.Close();
            return stream;
        }

        /// <summary>
        /// Nothing is kept open between calls, so there is nothing to close.
        /// </summary>
        public void CloseStreams()
        {
            
        }
    }
}
