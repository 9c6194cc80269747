/*
 * Creates FiscalLogger instances that all share this provider's 1000-entry message cache and one
 * file appender, which flushes every 5000 milliseconds into the given directory. Disposing the
 * provider stops the appender once its pending entries are written.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Entities;
using System.IO;

namespace NorleZo.Fiscalisation.Logger
{
    public class FiscalLoggerProvider : ILoggerProvider
    {
        private ILogger _logger;
        private readonly LogLevel _minLogLevel;
        private readonly bool _isService;
        private readonly LogFileAppender _fileAppender;

        internal LimitedQueue<LogMessage<string>> CachedLogMessages { get; } = new LimitedQueue<LogMessage<string>>(1000);

        public FiscalLoggerProvider(LogLevel minLogLevel, bool isService, string logfilePath)
        {
            _minLogLevel = minLogLevel;
            _isService = isService;
            _fileAppender = new LogFileAppender(logfilePath, 5000);

            Directory.CreateDirectory(logfilePath);
        }

        public ILogger CreateLogger(string categoryName)
        {
            // Each call builds a new logger; the field keeps only the latest one.
            _logger = new FiscalLogger(this, _minLogLevel, _isService);
            return _logger;
        }

        public void Dispose()
        {
            // Blocks until the appender's background loop has drained its queue.
            _fileAppender.Dispose();
            _logger = null;
        }

        internal void AddToLogFile(LogMessage<string> entry)
        {
            _fileAppender.Add(entry);
        }
    }
}
