/*
 * Keeps stream data in memory. Writes go to a separate buffer that is appended to a shared
 * MemoryStream when the write stream is closed, and reads return a copy of the shared data.
 */
using System.IO;

namespace NorleZo.Fiscalisation.Storage
{
    public class MemoryStreamProvider : IStreamProvider
    {
        private MemoryStream _memoryStream = new MemoryStream();

        /// <summary>
        /// Returns a new copy positioned at the start, so the caller can read or dispose it without
        /// touching the shared buffer.
        /// </summary>
        public Stream GetReadStream()
        {
            MemoryStream outputStream = new MemoryStream();
            _memoryStream.Seek(0, SeekOrigin.Begin);
            _memoryStream.CopyTo(outputStream);
            outputStream.Seek(0, SeekOrigin.Begin);
            // Do not release memory stream here to allow the usage of .ToArray() in calling function 
            return outputStream;
        }

        /// <summary>
        /// Data written to the returned stream is not visible to readers until that stream is
        /// closed.
        /// </summary>
        public Stream GetWriteStream()
        {
            _memoryStream.Seek(0, SeekOrigin.End);
            return new MemoryStreamInternal(_memoryStream);
        }

        public string ReadAllText()
        {
            _memoryStream.Seek(0, SeekOrigin.Begin);
            using (var reader = new StreamReader(_memoryStream, leaveOpen: true))
            {
                return reader.ReadToEnd();
            }
        }

        public void WriteAllText(string text)
        {
            // Disposing the writer flushes and closes the stream, and the close triggers the
            // append to the shared buffer.
            using (var writer = new StreamWriter(GetWriteStream()))
            {
                writer.Write(text);
            }
        }
    }

    /// <summary>
    /// Collects writes and copies all of them into the destination on Close. CanRead is false after
    /// the first close, so a second Close does not append again.
    /// </summary>
    public class MemoryStreamInternal : MemoryStream
    {
        private MemoryStream _destinationStream;

        public MemoryStreamInternal(MemoryStream destinationStream)
        {
            _destinationStream = destinationStream;
        }

        public override void Close()
        {
            if (CanRead)
            {
                Seek(0, SeekOrigin.Begin);
                CopyTo(_destinationStream);
            }

            base.Close();
        }

    }
}
