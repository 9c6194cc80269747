/*
 * Gives DataStorage one file on disk as its read and write stream. The constructor makes sure the
 * file exists, creating it and its folder when asked. Each Get call opens the file again,
 * exclusively, at offset 0.
 */
using System.IO;
using NorleZo.Common.IO;

using Path = System.IO.Path;
namespace NorleZo.Fiscalisation.Storage
{
    public class FileStreamProvider : IStreamProvider
    {
        #region private fields

        private readonly string _filename;

        #endregion

        #region constructor

        /// <summary>
        /// Without create, a missing file throws FileNotFoundException. With create, the parent
        /// folders and an empty file are made first.
        /// </summary>
        public FileStreamProvider(string filename, bool create = false)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("filename");
            }

            if (!File.Exists(filename))
            {
                if (!create)
                {
                    throw new FileNotFoundException($"File '{filename}' does not exist.", filename);
                }

                var directory = Path.GetDirectoryName(filename);
                // A bare file name has no directory part, so nothing is created and the file goes
                // in the current directory.
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                using (var stream = File.Create(filename))
                {
                    stream.Close();
                }
            }

            _filename = filename;
        }

        #endregion

        #region public methods
        
        public Stream GetReadStream()
        {
            // FileShare.None denies every other open of the file, in this process or another,
            // until the stream is disposed.
            return File.Open(_filename, FileMode.Open, FileAccess.Read, FileShare.None);
        }

        public Stream GetWriteStream()
        {
            // FileMode.Open leaves the position at 0, which is why DataStorage.Push seeks to the
            // end before writing.
            return File.Open(_filename, FileMode.Open, FileAccess.Write, FileShare.None);
        }

        public string ReadAllText()
        {
            return File.ReadAllText(_filename);
        }

        public void WriteAllText(string text)
        {
            FileOperation.WriteAllTextWithoutBuffering(_filename, text);
        }

        #endregion
    }
}
