/*
 * Hands out loggers for Microsoft.Extensions.Logging and passes their string messages to a file
 * appender built with the shared write interval. It also keeps a bounded cache of recent messages.
 * Each CreateLogger call builds a new BasicLogger that points back to this provider, and only the
 * latest one is kept in the field.
 */
using Microsoft.Extensions.Logging;

namespace NorleZo.Common.Logging;

[Obsolete]
public class BasicLoggerProvider : ILoggerProvider
{
    private ILogger _logger;
    private readonly LogLevel _minLogLevel;
    private readonly bool _isService;
    private readonly LogFileAppender _fileAppender;

    internal LimitedQueue<LogMessage<string>> CachedLogMessages { get; } = new(CommonConstants.LOG_CACHE_SIZE);

    public BasicLoggerProvider(LogLevel minLogLevel, bool isService, string logfilePath)
    {
        _minLogLevel = minLogLevel;
        _isService = isService;

        // The same path is created as a directory below, so logfilePath names a folder.
        _fileAppender = new LogFileAppender(logfilePath, CommonConstants.LOG_WRITE_INTERVAL);

        // make sure the Logs folder exists
        Directory.CreateDirectory(logfilePath);
    }

    public ILogger CreateLogger(string categoryName)
    {
        _logger = new BasicLogger(this, _minLogLevel, _isService);
        return _logger;
    }

    public void Dispose()
    {
        _fileAppender.Dispose();
        _logger = null;
    }

    internal void AddToLogFile(LogMessage<string> entry)
    {
        _fileAppender.Add(entry);
    }
}
