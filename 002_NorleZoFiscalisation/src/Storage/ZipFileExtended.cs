using System.Text;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation
{
    /// <summary>
    /// A zip file of JSON entries, named by its path. Every call opens and closes the file, so an
    /// instance holds no handle and needs no disposing.
    /// </summary>
    public class ZipFileExtended
    {
        private readonly string _filename;
        private readonly ILogger _logger;

        private ZipFileExtended(string filename, ILogger logger)
        {
            _filename = filename;
            _logger = logger;
        }

        public string Filename => _filename;

        /// <summary>
        /// Opens an existing zip file.
        /// </summary>
        /// <exception cref="FileNotFoundException"/>
        public static ZipFileExtended Open(string filename, ILogger logger)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException(nameof(filename));
            }

            if (!File.Exists(filename))
            {
                throw new FileNotFoundException($"Zip file '{filename}' not found.", filename);
            }

            return new ZipFileExtended(filename, logger);
        }

        /// <summary>
        /// Creates an empty zip file (and its folder); an existing file is replaced only with
        /// overwrite set.
        /// </summary>
        public static ZipFileExtended Create(string filename, ILogger logger, bool overwrite)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException(nameof(filename));
            }

            if (File.Exists(filename) && !overwrite)
            {
                throw new IOException($"Zip file '{filename}' already exists.");
            }

            var directory = Path.GetDirectoryName(filename);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            using (var zipOutputStream = new ZipOutputStream(File.Create(filename)))
            {
                zipOutputStream.Finish();
            }

            return new ZipFileExtended(filename, logger);
        }

        /// <summary>
        /// Names of all file entries.
        /// </summary>
        public List<string> GetEntries()
        {
            using (var zipFile = new ZipFile(_filename))
            {
                return zipFile.Cast<ZipEntry>().Where(w => w.IsFile).Select(s => s.Name).ToList();
            }
        }

        /// <summary>
        /// Reads an entry as JSON; default(TType) when the entry does not exist.
        /// </summary>
        public TType GetJsonEntry<TType>(string entryName, JsonSerializerSettings settings = null)
        {
            using (var zipFile = new ZipFile(_filename))
            {
                var entry = zipFile.GetEntry(entryName);
                if (entry == null)
                {
                    return default(TType);
                }

                using (var reader = new StreamReader(zipFile.GetInputStream(entry), Encoding.UTF8))
                {
                    return JsonConvert.DeserializeObject<TType>(reader.ReadToEnd(), settings);
                }
            }
        }

        /// <summary>
        /// Adds (or replaces) entries, name to JSON text.
        /// </summary>
        public void AddJsonEntries(Dictionary<string, string> jsonEntries)
        {
            if (jsonEntries == null)
            {
                throw new ArgumentNullException(nameof(jsonEntries));
            }

            using (var zipFile = new ZipFile(_filename))
            {
                zipFile.BeginUpdate();
                foreach (var jsonEntry in jsonEntries)
                {
                    zipFile.Add(new StringDataSource(jsonEntry.Value), jsonEntry.Key);
                }

                zipFile.CommitUpdate();
            }
        }

        /// <summary>
        /// Writes files (path to entry name) into a zip written to the stream; the stream stays open.
        /// A file that can't be read is logged and left out.
        /// </summary>
        public static void WriteFilesToZipStream(Stream stream, Dictionary<string, string> files, ILogger logger)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            using (var zipOutputStream = new ZipOutputStream(stream) { IsStreamOwner = false })
            {
                foreach (var file in files ?? new Dictionary<string, string>())
                {
                    try
                    {
                        // Log files may still be written to, so they are opened for shared access.
                        using (var fileStream = new FileStream(file.Key, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                        {
                            zipOutputStream.PutNextEntry(new ZipEntry(file.Value.Replace("\\", "/")) { DateTime = File.GetLastWriteTime(file.Key) });
                            StreamUtils.Copy(fileStream, zipOutputStream, new byte[4096]);
                            zipOutputStream.CloseEntry();
                        }
                    }
                    catch (Exception e)
                    {
                        logger?.LogWarning(e, "File '{File}' not added to zip.", file.Key);
                    }
                }

                zipOutputStream.Finish();
            }
        }

        private sealed class StringDataSource : IStaticDataSource
        {
            private readonly string _content;

            public StringDataSource(string content)
            {
                _content = content ?? string.Empty;
            }

            public Stream GetSource()
            {
                return new MemoryStream(Encoding.UTF8.GetBytes(_content));
            }
        }
    }
}
