/*
 * Writes each report as a separate XML entry in one ZIP archive built over the caller's stream.
 * The archive is created on the first Write and finished in CloseStreams.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using NorleZo.Fiscalisation.Implementation.Denmark;
using NorleZo.Fiscalisation.Implementation.Saft.Models;

namespace NorleZo.Fiscalisation.Implementation.Saft.Implementation
{
    public class SaftXmlZipWriter<T> : ISaftStreamWriter<T> where T : new()
    {
        private readonly XmlSerializer _serializer;
        private readonly Encoding _encoding;
        private readonly string _identificationString;
        private ZipOutputStream _zipOutputStream;

        public SaftXmlZipWriter(Encoding encoding, string identificationString)
        {
            if (string.IsNullOrWhiteSpace(identificationString))
            {
                throw new ArgumentNullException(nameof(identificationString));
            }
            _encoding = encoding;
            _identificationString = identificationString;
            _serializer = new XmlSerializer(typeof(T));
        }

        /// <summary>
        /// fileNum and totalCount are required here because they form part of the entry name. For
        /// example, file 2 of 5 becomes "SAF-T Cash
        /// Register_&lt;id&gt;_&lt;yyyyMMddHHmmss&gt;_2_5.xml".
        /// </summary>
        public Stream Write(T obj, Stream stream, int? fileNum = null, int? totalCount = null)
        {
            if (fileNum == null)
            {
                throw new ArgumentNullException(nameof(fileNum));
            }
            if (totalCount == null)
            {
                throw new ArgumentNullException(nameof(totalCount));
            }
            var entryName = $"SAF-T Cash Register_{_identificationString}_{DateTime.Now:yyyyMMddHHmmss}_{fileNum}_{totalCount}.xml";

            if (_zipOutputStream == null)
            {
                // IsStreamOwner false means closing the archive leaves the caller's stream open.
                _zipOutputStream = new ZipOutputStream(stream)
                {
                    IsStreamOwner = false
                };
            }
            var entry = new ZipEntry(entryName)
            {
                DateTime = DateTime.Now
            };
            _zipOutputStream.PutNextEntry(entry);

            var xmlTextWriter = new XmlCustomWriter(_zipOutputStream, _encoding, true);
            _serializer.Serialize(xmlTextWriter, obj);

            xmlTextWriter.Flush();
            // The entry is closed only after the flush, so all serialized bytes land in this entry
            // before the next one starts.
            _zipOutputStream.CloseEntry();
            xmlTextWriter.Close();

            return stream;
        }

        /// <summary>
        /// Must run after the last Write for the archive to be completed. If no Write happened,
        /// there is no archive and nothing is closed.
        /// </summary>
        public void CloseStreams()
        {
            _zipOutputStream?.Close();
        }
    }
}
