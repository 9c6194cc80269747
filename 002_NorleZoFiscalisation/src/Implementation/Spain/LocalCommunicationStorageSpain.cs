/*
 * Keeps Spanish fiscal files on local disk under clientStoragePath/pathPrefix, writes outgoing
 * files into its send subfolder, and answers queries by scanning that tree recursively. There is
 * no metadata store: document guids, error state and dates are read from file names, and document
 * numbers from the XML content. Each path helper creates its folder on every call, so the
 * directories exist before any read or write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Shared.Communication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.CountrySpecific;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    internal class LocalCommunicationStorageSpain : ICountryStorage
    {
        private readonly string _clientStoragePath;
        private readonly string _pathPrefix;

        public LocalCommunicationStorageSpain(ILogger logger, string clientStoragePath, string pathPrefix, string fileTypes = "*.*")
        {
            // Assigned before the check below and not validated; a null prefix makes Path.Combine
            // throw while the constructor builds the paths.
            _pathPrefix = pathPrefix;
            if (String.IsNullOrEmpty(clientStoragePath))
            {
                throw new ArgumentNullException(nameof(clientStoragePath));
            }

            _clientStoragePath = clientStoragePath;
            // The shared LocalCommunicationStorage gets the send folder, the root folder and the
            // fileTypes pattern, which defaults to all files.
            CommunicationStorage = new LocalCommunicationStorage(logger, _GetFileStorageSendPath(), _GetFileStoragePath(), fileTypes);
        }

        public CommunicationStorage CommunicationStorage { get; }

        /// <summary>
        /// Deletes every file anywhere under the root whose full path contains the guid in its
        /// default lowercase hyphenated form, whatever kind of file it is.
        /// </summary>
        public void DeleteErrorDocuments(Guid documentGuid)
        {
            string fileStoragePath = _GetFileStoragePath();
            List<string> files = Directory.GetFiles(fileStoragePath, "*.*", SearchOption.AllDirectories).ToList();
            foreach (string f in files.Where(w => w.Contains(documentGuid.ToString())))
            {
                File.Delete(f);
            }
        }

        public List<Guid> GetErrorDocuments(bool onlyAsync)
        {
            string fileStoragePath = _GetFileStoragePath();
            List<string> files = Directory.GetFiles(fileStoragePath, "*.*", SearchOption.AllDirectories).ToList();
            var asyncWord = (onlyAsync ? "_async" : String.Empty);
            // The lookaround pulls out the run of hex digits and hyphens between an underscore and
            // "_error" or "_error_async"; for example, "x_<guid>_error_async.xml" gives the guid.
            // With onlyAsync false, both sync and async error files match. A path whose segment is
            // not a guid makes Guid.Parse throw FormatException.
            return files.Where(w => w.Contains("_error" + asyncWord)).Select(s => Guid.Parse(Regex.Match(s, "(?<=_)[0-9a-f-]*(?=_error" + asyncWord + ")").Value)).ToList();
        }

        /// <summary>
        /// Filters on the first eight characters of each file name, which must be a yyyyMMdd date.
        /// Both bounds are inclusive and compared ordinally. A name shorter than eight characters
        /// throws ArgumentOutOfRangeException. Full paths are returned.
        /// </summary>
        public List<string> GetFileNamesBetween(DateTimeOffset? fromDate, DateTimeOffset? tillDate)
        {
            string fileStoragePath = _GetFileStoragePath();
            List<string> files = Directory.GetFiles(fileStoragePath, "*.*", SearchOption.AllDirectories).ToList();
            if (fromDate != null)
            {
                files = files.Where(w => String.CompareOrdinal(Path.GetFileNameWithoutExtension(w).Substring(0, 8), fromDate.Value.ToString("yyyyMMdd")) >= 0).ToList();
            }

            if (tillDate != null)
            {
                files = files.Where(w => string.CompareOrdinal(Path.GetFileNameWithoutExtension(w).Substring(0, 8), tillDate.Value.ToString("yyyyMMdd")) <= 0).ToList();
            }

            return files;
        }

        /// <summary>
        /// Takes the first request file, in descending name order, whose XML has a NumFactura or
        /// NumSerieFactura element equal to documentIdentifier. It then zips every file that
        /// contains that file's third name segment and returns the entry count.
        /// </summary>
        public int GetStoredFiles(Stream stream, string documentIdentifier)
        {
            if (string.IsNullOrEmpty(documentIdentifier))
            {
                throw new ArgumentNullException(nameof(documentIdentifier));
            }
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            ZipOutputStream zipOut = new ZipOutputStream(stream);
            // Closing the zip later leaves the caller's stream open.
            zipOut.IsStreamOwner = false;
            string fileStoragePath = _GetFileStoragePath();
            List<string> files = Directory.GetFiles(fileStoragePath, "*.*", SearchOption.AllDirectories).ToList();
            int fileCount = 0;
            // Answer, error and success files are excluded, so only request files are searched by
            // content.
            IOrderedEnumerable<string> sortedFiles = files.Where(w => !w.Contains("answer") && !w.Contains("error") && !w.Contains("_success")).OrderByDescending(Path.GetFileNameWithoutExtension);
            foreach (string f in sortedFiles)
            {
                string content = File.ReadAllText(f);
                // documentIdentifier is escaped, so characters such as '.' are matched literally.
                if (Regex.IsMatch(content, "<NumFactura>" + Regex.Escape(documentIdentifier) + "</NumFactura>") || Regex.IsMatch(content, "<NumSerieFactura>" + Regex.Escape(documentIdentifier) + "</NumSerieFactura>"))
                {
                    string fileNamePart = Path.GetFileName(f);
                    string[] fileParts = fileNamePart.Split('_');
                    if (fileParts.Length <= 2)
                    {
                        // A match with fewer than three underscore segments ends the whole search,
                        // and the method returns 0.
                        break;
                    }
                    string lastFilePart = fileParts[2].Split('.').FirstOrDefault() ?? fileParts[2];
                    // For "A_B_C.xml" the key is "C", and the pattern "*C*.*" collects the request
                    // and every related file in all subfolders.
                    string[] result = Directory.GetFiles(fileStoragePath, "*" + lastFilePart + "*.*", SearchOption.AllDirectories);
                    foreach (string fileNameResult in result)
                    {
                        var ze = new ZipEntry(Path.GetFileName(fileNameResult));
                        ze.DateTime = DateTime.Now;
                        zipOut.PutNextEntry(ze);
                        using (var fileStream = File.OpenRead(fileNameResult))
                        {
                            var buffer = new byte[4096];
                            StreamUtils.Copy(fileStream, zipOut, buffer);
                            zipOut.CloseEntry();
                            fileCount++;
                        }
                    }
                    break;
                }
            }

            zipOut.Flush();
            zipOut.Close();
            return fileCount;
        }

        public Stream OpenRead(string file)
        {
            return File.OpenRead(file);
        }

        public byte[] ReadAllBytes(string fileName)
        {
            return File.ReadAllBytes(fileName);
        }

        /// <summary>
        /// contentLength is the file's size in bytes, while the returned text is decoded as UTF-8.
        /// </summary>
        public string ReadAllText(string fileName, out long contentLength)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            contentLength = fileInfo.Length;
            return File.ReadAllText(fileName, Encoding.UTF8);
        }

        /// <summary>
        /// The document argument is not used here; the file goes into the send folder and its full
        /// path is returned.
        /// </summary>
        public string WriteFile(string shortFileName, string content, Document.Document document)
        {
            var fileName = _GetFileStorageSendPath(shortFileName);
            File.WriteAllText(fileName, content);
            return fileName;
        }

        private string _GetFileStoragePath(string filename = null)
        {
            string subFolder = Path.Combine(_clientStoragePath, _pathPrefix);
            Directory.CreateDirectory(subFolder);
            if (String.IsNullOrEmpty(filename))
            {
                return subFolder;
            }

            return Path.Combine(subFolder, filename);
        }

        /// <summary>
        /// An empty name makes the root helper return the root folder itself, under which send is
        /// created.
        /// </summary>
        private string _GetFileStorageSendPath(string filename = null)
        {
            string subFolder = Path.Combine(_GetFileStoragePath(string.Empty), "send");
            Directory.CreateDirectory(subFolder);
            if (String.IsNullOrEmpty(filename))
            {
                return subFolder;
            }

            return Path.Combine(subFolder, filename);
        }
    }
}
