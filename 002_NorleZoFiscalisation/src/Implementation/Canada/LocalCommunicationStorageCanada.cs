/*
 * Keeps a client's fiscal files as plain files under clientStoragePath/pathPrefix, with outgoing
 * files in a "send" subfolder. There is no metadata store here, so every lookup lists the whole
 * folder tree and matches on path text. The GUID, the "_error" and "_async" markers, an
 * eight-character yyyyMMdd prefix and underscore-separated segments in the file name carry all the
 * state. The path helpers create their directories on every call, so a read never fails on a
 * missing folder.
 */
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Shared.Communication;
using NorleZo.Fiscalisation.Implementation.Shared.Communication.CountrySpecific;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace NorleZo.Fiscalisation.Implementation.Canada
{
    internal partial class LocalCommunicationStorageCanada : ICountryStorage
    {
        private readonly string _clientStoragePath;
        private readonly string _pathPrefix;
        public CommunicationStorage CommunicationStorage { get; }

        public LocalCommunicationStorageCanada(ILogger logger, string clientStoragePath, string pathPrefix, string fileTypes = "*.*")
        {
            _pathPrefix = pathPrefix;

            if (string.IsNullOrEmpty(clientStoragePath)) { throw new ArgumentNullException(nameof(clientStoragePath)); }

            _clientStoragePath = clientStoragePath;

            // Calling both path helpers here creates the storage folder and its send subfolder at
            // construction.
            CommunicationStorage = new LocalCommunicationStorage(logger, _GetFileStorageSendPath(), _GetFileStoragePath(), fileTypes);
        }

        public void DeleteErrorDocuments(Guid documentGuid)
        {
            var path = _GetFileStoragePath();
            var filesInFolder = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories).ToList();
            // The match runs on the full path against the GUID's lowercase hyphenated text. Every
            // matching file in every subfolder is deleted, not only error files.
            var documentFiles = filesInFolder.Where(w => w.Contains(documentGuid.ToString()));
            foreach (var documentFile in documentFiles)
            {
                File.Delete(documentFile);
            }
        }

        public List<Guid> GetErrorDocuments(bool onlyAsync)
        {
            var path = _GetFileStoragePath();
            var filesInFolder = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories).ToList();

            var asyncSuffix = onlyAsync ? "_async" : string.Empty;

            // With onlyAsync, only paths containing "_error_async" are kept. Otherwise any
            // "_error" path is kept, async ones included.
            var errorFiles = filesInFolder.Where(w => w.Contains("_error" + asyncSuffix)).ToList();
            return errorFiles.Select(s =>
            {
                // The lookbehind and lookahead pick the hex-and-dash run between an underscore and
                // "_error", so "x_<guid>_error_async.json" yields the GUID. Guid.Parse throws
                // FormatException if that run is not a GUID.
                var match = Regex.Match(s, "(?<=_)[0-9a-f-]*(?=_error" + asyncSuffix + ")");
                return Guid.Parse(match.Value);
            }).ToList();
        }

        public List<string> GetFileNamesBetween(DateTimeOffset? fromDate, DateTimeOffset? tillDate)
        {
            var path = _GetFileStoragePath();
            var filesInFolder = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories).ToList();

            if (fromDate != null)
            {
                // The first eight characters of the file name are compared as text with the bound
                // formatted as yyyyMMdd. Ordinal order matches calendar order for this format.
                // Both bounds are inclusive to the day, and a null bound applies no limit.
                filesInFolder = filesInFolder.Where(w => string.Compare(Path.GetFileNameWithoutExtension(w).Substring(0, 8), fromDate.Value.ToString("yyyyMMdd"), StringComparison.Ordinal) >= 0).ToList();
            }

            if (tillDate != null)
            {
                filesInFolder = filesInFolder.Where(w => string.Compare(Path.GetFileNameWithoutExtension(w).Substring(0, 8), tillDate.Value.ToString("yyyyMMdd"), StringComparison.Ordinal) <= 0).ToList();
            }

            // Full paths are returned, not bare names.
            return filesInFolder;
        }

        public int GetStoredFiles(Stream stream, string documentNumber)
        {
            if (string.IsNullOrEmpty(documentNumber)) { throw new ArgumentNullException(nameof(documentNumber)); }
            if (stream == null) { throw new ArgumentNullException(nameof(stream)); }

            using var zipOutputStream = new ZipOutputStream(stream) { IsStreamOwner = false};

            var path = _GetFileStoragePath();
            var filesInFolder = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories).ToList();

            // Answer and error files are skipped while searching contents, and the candidates are
            // tried in descending file-name order.
            var candidateFiles = filesInFolder.Where(w => !w.Contains("answer") && !w.Contains("error")).OrderByDescending(Path.GetFileNameWithoutExtension);
            var fileCount = 0;
            foreach (var fileName in candidateFiles)
            {
                // Each candidate is read whole until one matches, so this cost grows with the
                // folder's size.
                var content = File.ReadAllText(fileName);
                if (_ContentContainsDocumentId(content, documentNumber))
                {
                    var shortFilename = Path.GetFileName(fileName).Split('_');
                    if (shortFilename.Length <= 2)
                    {
                        // Dont know what to do if the filename doesnt respect the standard format
                        break;
                    }

                    // The third underscore segment up to its first dot is the key. For example,
                    // "a_b_c.json" splits into "a", "b" and "c.json", which gives "c".
                    var numberFile = shortFilename[2].Split('.').FirstOrDefault() ?? shortFilename[2];
                    // The key is matched against names in all subfolders, so the zip also gets the
                    // answer and error files that were excluded above.
                    var filesForDocumentNumber = Directory.GetFiles(path, "*" + numberFile + "*.*", SearchOption.AllDirectories);

                    foreach (var fileToAdd in filesForDocumentNumber)
                    {
                        var entry = new ZipEntry(Path.GetFileName(fileToAdd)) { DateTime = DateTime.Now };
                        zipOutputStream.PutNextEntry(entry);
                        using (var fs = File.OpenRead(fileToAdd))
                        {
                            StreamUtils.Copy(fs, zipOutputStream, new byte[4096]);
                            zipOutputStream.CloseEntry();
                            fileCount++;
                        }
                    }
                    // Only the first candidate whose content matches is used. If none match, the
                    // zip stays empty and 0 is returned.
                    break;
                }
            }
            zipOutputStream.Flush();
            // Closing finishes the archive while IsStreamOwner = false leaves the caller's stream
            // open.
            zipOutputStream.Close();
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

        public string ReadAllText(string fileName, out long contentLength)
        {
            var fileInfo = new FileInfo(fileName);
            // contentLength is the file's size in bytes, and the text is decoded as UTF-8.
            contentLength = fileInfo.Length;
            return File.ReadAllText(fileName, System.Text.Encoding.UTF8);
        }

        public string WriteFile(string shortFileName, string content, Document document)
        {
            // Outgoing files go to the send subfolder. The returned full path serves as the file's
            // identifier, and File.WriteAllText overwrites any file of the same name.
            var filename = _GetFileStorageSendPath(shortFileName);
            File.WriteAllText(filename, content);
            return filename;
        }

        private string _GetFileStoragePath(string filename = null)
        {
            // Creates the folder on every call and returns it, or the file path inside it when a
            // name is given.
            var filepathPostfix = Path.Combine(_clientStoragePath, _pathPrefix);
            Directory.CreateDirectory(filepathPostfix);
            return string.IsNullOrEmpty(filename) ? filepathPostfix : Path.Combine(filepathPostfix, filename);
        }

        private string _GetFileStorageSendPath(string filename = null)
        {
            // The send folder sits under the storage folder, so whole-tree listings there also see
            // sent files.
            string filepathPostfix = Path.Combine(_GetFileStoragePath(string.Empty), "send");
            Directory.CreateDirectory(filepathPostfix);
            return string.IsNullOrEmpty(filename) ? filepathPostfix : Path.Combine(filepathPostfix, filename);
        }
    }
}
