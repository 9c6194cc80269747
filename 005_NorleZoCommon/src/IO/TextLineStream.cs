using System;
using System.IO;
using System.Text;

namespace NorleZo.Common.IO
{
    public abstract class TextLineStream
    {
        /// <summary>
        /// Reads the first line of a FileStream
        /// </summary>
        /// <param name="stream">the stream to read from</param>
        /// <returns>the first line of the filestream</returns>
        /// <exception cref="ArgumentNullException">thrown if <paramref name="stream"/> is null</exception>
        public static string ReadFirstLine(Stream stream)
        {

            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            // "\n" is one byte in UTF-8, so the scan checks one byte at a time.
            var bytesForNewLine = Encoding.UTF8.GetByteCount("\n");
            var newLineBytes = Encoding.UTF8.GetBytes("\n");
            long maxPosition = stream.Length / bytesForNewLine;
            long position = 0;

            while (position < maxPosition)
            {

                stream.Seek(position, SeekOrigin.Begin);
                stream.Read(newLineBytes, 0, newLineBytes.Length);
                
                if (Encoding.UTF8.GetString(newLineBytes) == "\n")
                {

                    // After the read, Position is just past the newline, so the buffer covers the
                    // line including its terminator, which is stripped below.
                    newLineBytes = new byte[stream.Position]; // Exclusive last \r\n
                    
                    // Position for reading the contents of nextLine
                    stream.Seek(0, SeekOrigin.Begin);

                    // Read contents of first line
                    stream.Read(newLineBytes, 0, newLineBytes.Length);

                    return Encoding.UTF8.GetString(newLineBytes)
                        .Replace("\n", "")
                        .Replace("\r", "");
                }

                position += bytesForNewLine;
            }

            // if no breaks at all present 
            stream.Seek(0, SeekOrigin.Begin);
            newLineBytes = new byte[stream.Length];
            stream.Read(newLineBytes, 0, newLineBytes.Length);
            return Encoding.UTF8.GetString(newLineBytes)
                .Replace("\n", "")
                .Replace("\r", "");
        }

        /// <summary>
        /// Reads a specific line of a <see cref="Stream"/>
        /// </summary>
        /// <param name="stream">the stream to read from</param>
        /// <param name="lineNumber">the line to search for</param>
        /// <returns>string if a line is found</returns>
        /// <exception cref="ArgumentNullException">thrown if <paramref name="stream"/> is null</exception>
        /// <exception cref="ArgumentOutOfRangeException">thrown if <paramref name="lineNumber"/> is less than 0</exception>
        /// <exception cref="ArgumentOutOfRangeException">thrown if <paramref name="lineNumber"/> is greater than present lines in <see cref="Stream"/></exception>
        public static string ReadLastLine(Stream stream, int lineNumber = 0)
        {

            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            if (lineNumber < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(lineNumber), "lineNumber must be greater 0.");
            }

            // lineNumber 0 is the last line, 1 the one before it, and so on, counting backwards
            // from the end.
            int bytesForNewLine = Encoding.UTF8.GetByteCount("\n");
            var newLineBytes = Encoding.UTF8.GetBytes("\n");
            long maxPosition = stream.Length / bytesForNewLine;
            long hasToStopAt = stream.Length; //Used for end of next line
            int currentLineNumber = 0;
            // The scan starts two bytes before the end, so a single trailing newline does not
            // count as an empty last line.
            long position = bytesForNewLine * 2;

            while (position <= maxPosition)
            {

                stream.Seek(-position, SeekOrigin.End);
                stream.Read(newLineBytes, 0, newLineBytes.Length);

                if (Encoding.UTF8.GetString(newLineBytes) == "\n")
                {
                    if (lineNumber == currentLineNumber)
                    {
                        // The line runs from just after the newline found up to the start of the
                        // previously found line.
                        newLineBytes = new byte[hasToStopAt - stream.Position]; // Exclusive last \r\n
                        stream.Read(newLineBytes, 0, newLineBytes.Length);
                        return Encoding.UTF8.GetString(newLineBytes)
                            .Replace("\n", "")
                            .Replace("\r", "");
                    }

                    // The next line up ends where this newline sits, after the byte just read.
                    hasToStopAt = stream.Position;
                    currentLineNumber++;
                }

                position += bytesForNewLine;
            }

            // When the start is reached with too few newlines, the first line of the stream is
            // returned unless the check below throws.
            if (lineNumber > currentLineNumber)
            {
                if (stream.Position == 1 || stream.Position == 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(lineNumber), "There are less lines than given.");
                }
            }

            // if no breaks at all present 
            stream.Seek(0, SeekOrigin.Begin);
            newLineBytes = new byte[hasToStopAt];
            stream.Read(newLineBytes, 0, newLineBytes.Length);
            return Encoding.UTF8.GetString(newLineBytes)
                .Replace("\n", "")
                .Replace("\r", "");
        }

        /// <summary>
        /// Reads a stream from the end to the beginning.
        /// </summary>
        /// <param name="stream">An opened <see cref="Stream"/>.</param>
        /// <param name="lineAction">Action to process a new line; <code>true</code> to break loop, <code>false</code> to continue.</param>
        /// <exception cref="ArgumentNullException">thrown if <paramref name="stream"/> is null</exception>
        /// <exception cref="ArgumentNullException">thrown if <paramref name="lineAction"/> is null</exception>
        public static void ReadLinesBackwards(Stream stream, Func<string, bool> lineAction)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            if (lineAction == null)
            {
                throw new ArgumentNullException(nameof(lineAction));
            }
            int bytesForNewLine = Encoding.UTF8.GetByteCount("\n");
            var newLineBytes = Encoding.UTF8.GetBytes("\n");
            int newLineBytesLength = newLineBytes.Length;
            long maxPosition = stream.Length / bytesForNewLine;
            long hasToStopAt = stream.Length;
            long position = bytesForNewLine * 2;

            while (position <= maxPosition)
            {

                stream.Seek(-position, SeekOrigin.End);
                stream.Read(newLineBytes, 0, newLineBytesLength);

                if (Encoding.UTF8.GetString(newLineBytes) == "\n")
                {

                    // Position is just past the newline, which is the end boundary for the next
                    // line up.
                    long nextHasToStopAt = stream.Position; // just before the next \n
                    newLineBytes = new byte[hasToStopAt - stream.Position]; // Exclusive last \n
                    stream.Read(newLineBytes, 0, newLineBytes.Length);


                    // Lines are passed from last to first without CR/LF; returning true stops the
                    // scan early.
                    if (lineAction(Encoding.UTF8.GetString(newLineBytes)
                        .Replace("\n", "")
                        .Replace("\r", "")))
                    {
                        return;
                    }

                    hasToStopAt = nextHasToStopAt;
                    // The one-byte probe buffer is reallocated because the line buffer replaced
                    // it.
                    newLineBytes = Encoding.UTF8.GetBytes("\n");
                }

                position += bytesForNewLine;
            }

            // process last entry of the stream
            if (hasToStopAt != stream.Position)
            {
                stream.Seek(0, SeekOrigin.Begin);
                newLineBytes = new byte[hasToStopAt];
                stream.Read(newLineBytes, 0, newLineBytes.Length);
                lineAction.Invoke(Encoding.UTF8.GetString(newLineBytes)
                    .Replace("\n", "")
                    .Replace("\r", ""));
            }
        }
    }
}
