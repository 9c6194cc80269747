/*
 * Sends f-link commands as one HTTP POST body and returns the filtered response lines. Post sends
 * one command and PostCommandList sends many, one per line. Both go through _PostCommandString.
 * That method picks an encoding, writes debug copies of the request and response into the debug
 * directory, and prunes old copies. It throws when the response reports an error, then keeps or
 * drops the lines that start with "J". Every call writes to the debug directory, so that directory
 * must exist.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NorleZo.Common;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Flink
{
    public class FlinkHttpClient : GenericServiceClient
    {
        private readonly string _flinkDebugDirectory;
        private readonly ILogger _logger;

        public FlinkHttpClient(string baseUrl, string flinkDebugDirectory, ILogger logger) : base(baseUrl)
        {
            BodyContentType = "Content-Type: text/plain; charset=windows-1251";
            _flinkDebugDirectory = flinkDebugDirectory;
            // A null logger is replaced by NullLogger, so the logging calls below never need a
            // null check.
            _logger = logger ?? NullLogger.Instance;
        }

        /// <summary>
        /// Passes Guid.Empty, so the debug file names of a single command carry only the timestamp.
        /// </summary>
        public string Post(HttpFlinkCommand command, int? encoding, bool removeJEntries = false)
        {
            var commandString = command.ToString();
            return _PostCommandString(commandString, Guid.Empty, encoding, removeJEntries);
        }

        /// <summary>
        /// Joins the commands with AppendLine, one command per line, and sends them in one request.
        /// The document guid is used only to tag the debug file names.
        /// </summary>
        public string PostCommandList(System.Collections.Generic.List<HttpFlinkCommand> commands, Guid documentGuid, int? encoding)
        {
            var builder = new StringBuilder();
            commands.ForEach(f => builder.AppendLine(f.ToString()));
            return _PostCommandString(builder.ToString(), documentGuid, encoding);
        }

        private string _PostCommandString(string flinkCommand, Guid documentGuid, int? encoding, bool removeJEntries = false)
        {
            // For a non-empty guid the debug names get a suffix like
            // "20240101120000_<guid>.debug". Post passes Guid.Empty, which leaves the suffix out.
            string identifier = (documentGuid != Guid.Empty) ? $"_{documentGuid}" : string.Empty;

            // Registers the code-page provider so that Encoding.GetEncoding can resolve Windows
            // code pages such as 1251 on .NET Core, not just the built-in encodings.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Encoding currentEncoding = Encoding.UTF8;
            // An unknown code page makes GetEncoding throw; the catch logs a warning and the
            // request is sent as UTF-8.
            try
            {
                if (encoding.HasValue)
                {
                    _logger.LogDebug($"Setting encoding for transmission to flink to: {encoding.Value}.");
                    currentEncoding = Encoding.GetEncoding(encoding.Value);
                }
            }
            catch (Exception)
            {
                _logger.LogWarning("Encoding for transmission cannot be set, UTF8 used instead.");
            }

            // Stores the text, the exact bytes sent and the encoding name side by side, so a
            // transmission can be checked after the fact.
            File.WriteAllText(Path.Combine(_flinkDebugDirectory, $"{DateTime.Now:yyyyMMddHHmmss}{identifier}.debug"), flinkCommand);
            File.WriteAllBytes(Path.Combine(_flinkDebugDirectory, $"{DateTime.Now:yyyyMMddHHmmss}{identifier}.bytedebug"), currentEncoding.GetBytes(flinkCommand));
            File.WriteAllText(Path.Combine(_flinkDebugDirectory, $"{DateTime.Now:yyyyMMddHHmmss}{identifier}.encoding"), currentEncoding.WebName);
            // Each file kind is pruned on its own, so only the newest 15 of each remain.
            _cleanDebugFiles(_flinkDebugDirectory, "*.debug");
            _cleanDebugFiles(_flinkDebugDirectory, "*.bytedebug");
            _cleanDebugFiles(_flinkDebugDirectory, "*.encoding");

            var result = DoByteRequest("", "POST", currentEncoding.GetBytes(flinkCommand));

            File.WriteAllText(Path.Combine(_flinkDebugDirectory, $"{DateTime.Now:yyyyMMddHHmmss}{identifier}.responseDebug"), result);
            _cleanDebugFiles(_flinkDebugDirectory, "*.responseDebug");

            // Any response containing "ERROR_CODE" counts as a failure, and the whole response
            // text becomes the exception message.
            if (result.Contains("ERROR_CODE"))
            {
                _logger.LogError($"Error sending request '{flinkCommand}' with encoding '{currentEncoding.WebName}' to f-link. See error message in invalidOperationException.");
                throw new InvalidOperationException(result);
            }

            StringBuilder builder = new StringBuilder();
            // With removeJEntries the lines starting with "J" are dropped; without it, only those
            // lines are kept. Empty lines are removed in both cases.
            if (removeJEntries)
            {
                foreach (var entry in result.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Where(w => !w.StartsWith("J")))
                    builder.AppendLine(entry);
            }
            else
            {
                foreach (var entry in result.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Where(w => w.StartsWith("J")))
                    builder.AppendLine(entry);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Sorts the file names in descending order, keeps the first bufferSize and deletes the
        /// rest. Names begin with a yyyyMMddHHmmss stamp, so the descending order puts the newest
        /// first. With the default of 15 and 20 matching files, the 5 oldest are deleted.
        /// </summary>
        private void _cleanDebugFiles(string directory, string searchpattern, int bufferSize = 15)
        {
            var files = Directory.GetFiles(directory, searchpattern);
            var filesToClean = files.OrderByDescending(o => o).Skip(bufferSize);
            foreach (string file in filesToClean)
                File.Delete(file);
        }
    }
}
