/*
 * Sends text commands to an f-link service over HTTP and returns selected lines of the reply. Post
 * and PostCommandList turn HttpFlinkCommand objects into one string, with one command per line for
 * lists, and pass it to _PostCommandString. That method picks the byte encoding, records command,
 * bytes, encoding and response through the debug-info writer, posts, throws on an error marker and
 * filters lines by a leading J. PostSimple skips all of that and posts UTF-8 text to a given url.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NorleZo.Cloud.Shared.DebugInfoWriter;
using NorleZo.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using static NorleZo.Cloud.Shared.DebugInfoWriter.DebugInfoTypes;
using Encoding = System.Text.Encoding;

namespace NorleZo.Fiscalisation.Implementation.Shared.Flink;

public class FlinkHttpClient : GenericServiceClient
{
    private const string NO_DOC_IDENTIFIER = "NoDoc";

    private readonly IDebugInfoWriter _debugInfoWriter;
    private readonly ILogger _logger;

    public FlinkHttpClient(string baseUrl, ILogger logger, IDebugInfoWriter debugInfoWriter) : base(baseUrl)
    {
        BodyContentType = "Content-Type: text/plain; charset=windows-1251";
        _debugInfoWriter = debugInfoWriter;
        _logger = logger ?? NullLogger.Instance;
    }

    public string Post(HttpFlinkCommand command, int? encoding, bool removeJEntries = false)
    {
        string flinkCommand = command.ToString();

        // Guid.Empty files the debug info under NoDoc; with removeJEntries left false, only lines
        // starting with J are returned.
        return _PostCommandString(flinkCommand, Guid.Empty, encoding, removeJEntries);
    }

    public string PostCommandList(List<HttpFlinkCommand> commands, Guid documentGuid, int? encoding)
    {
        StringBuilder builder = new StringBuilder();
        commands.ForEach(f => builder.AppendLine(f.ToString()));

        // No removeJEntries argument is passed, so this always returns only the J lines.
        return _PostCommandString(builder.ToString(), documentGuid, encoding);
    }

    public string PostSimple(string url, string body)
    {
        // There is no encoding choice, debug info, ERROR_CODE check or line filtering here: the
        // body is always UTF-8 and the raw result is returned.
        return DoByteRequest(url, "POST", Encoding.UTF8.GetBytes(body));
    }


    private string _PostCommandString(string flinkCommand, Guid documentGuid, int? encoding, bool removeJEntries = false)
    {
        string serialID = documentGuid == Guid.Empty ? NO_DOC_IDENTIFIER : documentGuid.ToString();

        // required for .NET Core to use CP-866
        System.Text.Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

        Encoding transmissionEncoding = Encoding.UTF8;
        try
        {
            if (encoding.HasValue)
            {
                _logger.LogDebug($"Setting encoding for transmission to flink to: {encoding.Value}.");
                // If GetEncoding throws for an unsupported code page, the assignment never happens
                // and the catch leaves UTF-8 in place; 866 yields CP-866 bytes because of the
                // provider registered above.
                transmissionEncoding = Encoding.GetEncoding(encoding.Value);
            }
        }
        catch (Exception)
        {
            _logger.LogWarning("Encoding for transmission cannot be set, UTF8 used instead.");
        }

        // These are written before the request, so command, bytes and encoding are recorded even
        // if DoByteRequest throws.
        _debugInfoWriter.WriteDebugInfo(serialID, flinkCommand, DebugInfoTypes.FlinkCommand);
        _debugInfoWriter.WriteDebugInfo(serialID, transmissionEncoding.GetBytes(flinkCommand), DebugInfoTypes.RawOutputBytes);
        _debugInfoWriter.WriteDebugInfo(serialID, transmissionEncoding.WebName, DebugInfoTypes.RawOutputTransmissionEncoding);
        var response = DoByteRequest("", "POST", transmissionEncoding.GetBytes(flinkCommand));
        _debugInfoWriter.WriteDebugInfo(serialID, response, DebugInfoTypes.RawResponse);
        _debugInfoWriter.ClearDebugInfo(15);

        // The marker may appear anywhere in the text, and the whole response becomes the exception
        // message.
        if (response.Contains("ERROR_CODE"))
        {
            _logger.LogError($"Error sending request '{flinkCommand}' with encoding '{transmissionEncoding.WebName}' to f-link. See error message in invalidOperationException.");
            throw new InvalidOperationException(response);
        }

        StringBuilder resp = new StringBuilder();
        // The response is split only on CRLF and empty lines are dropped: for 'J1\r\nX\r\nJ2',
        // false returns J1 and J2 and true returns X; when nothing matches, the result is an empty
        // string.
        if (removeJEntries)
        {
            // remove J entries before processing
            response.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Where(w => !w.StartsWith("J")).ToList()
                .ForEach(f => resp.AppendLine(f));
        }
        else
        {
            response.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Where(w => w.StartsWith("J")).ToList()
                .ForEach(f => resp.AppendLine(f));
        }

        return resp.ToString();

    }
}
