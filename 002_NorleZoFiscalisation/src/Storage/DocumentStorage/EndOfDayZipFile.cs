/*
 * Reads an end-of-day ZIP archive whose JSON entries hold fiscal documents, their fiscal responses
 * and one fiscal client record. GetStoredDocuments pairs each document entry with its response
 * entry through a GUID taken from the entry name, while GetFiscalClient returns the client record.
 * Both rely on _GetJsonEntry to read and deserialize a single entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Fiscalisation.Model.Document;
using System.Text.RegularExpressions;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Storage.DocumentStorage
{
    public static class EndOfDayZipFile
    {
        public static string GetClosingIdentifierFromFileName(string filename)
        {
            var name = Path.GetFileName(filename);
            return name.LeftUntil(".");
        }

        /// <summary>
        /// This is an iterator, so the null check and archive reading run only once enumeration
        /// starts. A pair is yielded when its second half arrives, in either order. A document or
        /// response that never finds its partner is not returned.
        /// </summary>
        public static IEnumerable<StoredDocument> GetStoredDocuments(Stream zipStream, string closingIdentifier = null)
        {
            if (zipStream is null) throw new ArgumentNullException(nameof(zipStream));

            using var zf = new ZipFile(zipStream, true); // true = leave underlying stream open

            var documentDic = new Dictionary<Guid, (Document doc, FiscalResponse resp)>();

            foreach (ZipEntry entry in zf)
            {
                if (entry is null || entry.IsDirectory) continue;
                // The client record is skipped here, before the GUID parse below is reached.
                if (entry.Name.EndsWith("fiscalclient.json")) continue;

                var key = _GetDocumentGuid(entry.Name);

                if (entry.Name.EndsWith("document.json"))
                {
                    var doc = _GetJsonEntry<Document>(zf, entry.Name);

                    if (!documentDic.ContainsKey(key))
                        documentDic.Add(key, (doc, null));
                    else
                        yield return new StoredDocument(closingIdentifier, doc, documentDic[key].resp);
                }
                else if (entry.Name.EndsWith("response.json"))
                {
                    var resp = _GetJsonEntry<FiscalResponse>(zf, entry.Name);

                    if (!documentDic.ContainsKey(key))
                        documentDic.Add(key, (null, resp));
                    else
                        yield return new StoredDocument(closingIdentifier, documentDic[key].doc, resp);
                }
            }
        }

        public static FiscalClient GetFiscalClient(Stream zipStream)
        {
            if (zipStream is null) throw new ArgumentNullException(nameof(zipStream));

            // No leave-open flag is passed here, unlike GetStoredDocuments.
            using var zf = new ZipFile(zipStream);

            foreach (ZipEntry entry in zf)
            {
                if (entry is null || entry.IsDirectory) continue;
                if (entry.Name.EndsWith("fiscalclient.json"))
                    return _GetJsonEntry<FiscalClient>(zf, entry.Name);
            }

            return null;
        }

        private static Guid _GetDocumentGuid(string name)
        {
            // Captures the text between the literal "_{Guid}" and the next underscore. If nothing
            // matches, the capture is empty and Guid.Parse throws.
            var regex = new Regex("_{Guid}(?<Guid>[^_]*)_");
            return Guid.Parse(regex.Match(name).Groups["Guid"].Value);
        }

        private static T _GetJsonEntry<T>(ZipFile zipFile, string entryName, JsonSerializerSettings settings = null)
        {
            var entry = zipFile.GetEntry(entryName);
            if (entry is null)
            {
                throw new Exception("Entry (" + entryName + ") does not exist");
            }

            using var stream = zipFile.GetInputStream(entry);

            var buffer = new byte[entry.Size];
            var offset = 0;
            int read;
            // Read may return fewer bytes than requested, so the loop continues until the buffer
            // is full or the stream ends. Only the bytes actually read are decoded.
            while (offset < buffer.Length && (read = stream.Read(buffer, offset, buffer.Length - offset)) > 0)
                offset += read;

            var readData = Encoding.UTF8.GetString(buffer, 0, offset);

            return JsonConvert.DeserializeObject<T>(readData, settings);
        }
    }
}
