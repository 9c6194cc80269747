/*
 * An ILogger that filters by a minimum level and prints enabled messages to the console in a
 * colour for each level, unless running as a service. It then passes each message to its provider,
 * which keeps a shared in-memory cache with a size limit and a file appender. GetLogMessages reads
 * that cache back, optionally only the entries after a given tick count.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleZo.Fiscalisation.Logger
{
    public class FiscalLogger : ILogger
    {
        private readonly FiscalLoggerProvider _loggerProvider;
        private readonly LogLevel _minLogLevel;
        private readonly string _logFilePath;
        private readonly bool _isService = false;

        private readonly Dictionary<LogLevel, ConsoleColor> _colorMapping = new Dictionary<LogLevel, ConsoleColor>
        {
            { LogLevel.Debug, ConsoleColor.DarkGray },
            { LogLevel.Critical, ConsoleColor.DarkRed },
            { LogLevel.Error, ConsoleColor.Red },
            { LogLevel.Information, ConsoleColor.Gray },
            { LogLevel.Warning, ConsoleColor.DarkYellow },
            { LogLevel.Trace, ConsoleColor.Cyan },
            { LogLevel.None, ConsoleColor.White },
        };

        public FiscalLogger(FiscalLoggerProvider loggerProvider, LogLevel minLogLevel, bool isService)
        {
            _minLogLevel = minLogLevel;
            _isService = isService;
            _loggerProvider = loggerProvider;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            return null;
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            // Compares enum values, which rise from Trace to Critical and then None; with minimum
            // Warning, Information is rejected and Error is accepted.
            return (int)_minLogLevel <= (int)logLevel;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (!IsEnabled(logLevel))
            {
                return;
            }

            if (!_isService)
            {
                var previousColor = Console.ForegroundColor;
                // The previous colour is restored afterwards, so later console output keeps its
                // own colour.
                Console.ForegroundColor = _colorMapping[logLevel];
                Console.WriteLine(formatter(state, exception) ?? "");
                Console.ForegroundColor = previousColor;
            }

            // Only Error becomes a LogError that holds the exception; Critical and the other
            // levels store just the state's text, not the formatter's output.
            var log = logLevel == LogLevel.Error ? new LogError<string>(state?.ToString(), exception) : new LogMessage<string>(logLevel, state?.ToString());

            _loggerProvider.CachedLogMessages.Enqueue(log);
            _loggerProvider.AddToLogFile(log);
        }

        public List<LogMessage<string>> GetLogMessages(long? fromTimestamp)
        {
            var logMessages = _loggerProvider.CachedLogMessages.GetAll();

            // An entry counts only if it is more than 500 ticks newer than fromTimestamp: from T,
            // an entry at T+400 ticks is skipped and one at T+600 is kept. Without a value, the
            // copy of the cache is returned unsorted, in queue order.
            var extract = fromTimestamp.HasValue ?
                            logMessages.Where(el => el.Timestamp.Ticks - 500L > fromTimestamp.Value).OrderBy(el => el.Timestamp).ToList() :
                            logMessages;

            return extract;
        }
    }
}
