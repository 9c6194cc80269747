/*
 * Reads a ZIP stream and deserializes every XML file entry into T with XmlSerializer, returning
 * the objects keyed by entry name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;

namespace NorleZo.Fiscalisation.Implementation.Saft.Helpers
{
    public static class SaftFileHelper
    {
        public static Dictionary<string, T> GetAuditFilesFromZipStream<T>(Stream zipStream)
        {
            if (zipStream == null)
            {
                throw new ArgumentNullException(nameof(zipStream));
            }
            if (!zipStream.CanRead)
            {
                throw new ArgumentException("Cannot read from stream.", nameof(zipStream));
            }
            using (var inputStream = new ZipInputStream(zipStream))
            {
                var serializer = new XmlSerializer(typeof(T));
                var result = new Dictionary<string, T>();
                ZipEntry zipEntry;
                while ((zipEntry = inputStream.GetNextEntry()) != null)
                {
                    // Directory entries, and files whose name does not end in .xml in any letter
                    // case, are skipped.
                    if (!zipEntry.IsFile || !zipEntry.Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)) continue;
                    // leaveOpen is true, so disposing the reader leaves the ZipInputStream usable
                    // for the next entry. The reader detects a byte-order mark before falling back
                    // to UTF-8.
                    using (var streamReader = new StreamReader(inputStream, System.Text.Encoding.UTF8, true, 512, true))
                    {
                        // Two entries with the same name make Dictionary.Add throw
                        // ArgumentException.
                        result.Add(zipEntry.Name, (T)serializer.Deserialize(streamReader));
                    }
                }

                return result;
            }
        }
    }
}
