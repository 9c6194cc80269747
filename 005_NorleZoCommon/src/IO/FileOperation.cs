/*
 * Writes a whole string to a file, replacing any earlier content, with write-through file options
 * so data is not held in buffers on the way to disk.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace NorleZo.Common.IO
{
    public static class FileOperation
    {
        /// <summary>
        /// Writes important file content without buffering.
        /// </summary>
        public static void WriteAllTextWithoutBuffering(string path, string contents)
        {
            FileOperation.WriteAllTextWithoutBuffering(path, contents, Encoding.UTF8);
        }

        /// <summary>
        /// Writes important file content without buffering.
        /// </summary>
        public static void WriteAllTextWithoutBuffering(
            string path,
            string contents,
            Encoding encoding)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));
            if (encoding == null)
                throw new ArgumentNullException(nameof(encoding));

            // -1 asks StreamWriter for its default buffer size; when the runtime description
            // contains "Framework" the size becomes 1 instead.
            int bufferSize = -1;

            if (RuntimeInformation.FrameworkDescription.Contains("Framework"))
                bufferSize = 1;

            // FileMode.Create creates or truncates the file before anything is written;
            // FileShare.Read lets other readers open it meanwhile.
            using (Stream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read, 1, FileOptions.WriteThrough))
            {
                using (StreamWriter streamWriter = new StreamWriter(stream, encoding, bufferSize, false))
                {
                    // By this point the file is already created or truncated, so null contents
                    // leaves it with no text rather than keeping the old content.
                    if (contents == null)
                        return;

                    streamWriter.Write(contents);
                }
            }
        }
    }
}
