/*
 * Sends log entries at or above a minimum level to the console when not running as a service, and
 * always to its provider. The provider both queues each entry and writes it to the log file.
 */
using Microsoft.Extensions.Logging;

namespace NorleZo.Common.Logging;

public class BasicLogger : ILogger
{
    private readonly BasicLoggerProvider _loggerProvider;
    private readonly LogLevel _minLogLevel;
    private readonly bool _isService;

    public BasicLogger(BasicLoggerProvider loggerProvider, LogLevel minLogLevel, bool isService)
    {
        _loggerProvider = loggerProvider;
        _minLogLevel = minLogLevel;
        _isService = isService;
    }

    public IDisposable BeginScope<TState>(TState state) => null;

    /// <summary>
    /// The comparison uses the numeric level, so with a minimum of Warning (3), Information (2) is
    /// dropped.
    /// </summary>
    public bool IsEnabled(LogLevel logLevel) => (int)_minLogLevel <= (int)logLevel;

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
    {
        if (!IsEnabled(logLevel))
            return;

        if (!_isService)
            Console.WriteLine(formatter(state, exception) ?? "");

        // Only Error entries keep the exception; every other level, Critical included, stores just
        // the state's text. The console line uses the formatter instead.
        var log = logLevel == LogLevel.Error ? new LogError<string>(state?.ToString(), exception) : new LogMessage<string>(logLevel, state?.ToString());
        _loggerProvider.CachedLogMessages.Enqueue(log);
        _loggerProvider.AddToLogFile(log);
    }
}
