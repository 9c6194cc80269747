using System;
using Microsoft.Extensions.Logging;

namespace NorleZo.Common.Logging
{
    /// <summary>
    /// LoggingBase is a base class for simple logging by using ILogger
    /// </summary>
    public class LoggingBase
    {
        /// <summary>
        /// The ILogger interface.
        /// </summary>
        protected ILogger _logger;

        /// <summary>
        /// The source of logged information.
        /// </summary>
        protected string _logSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoggingBase"/> class.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/> object.</param>
        /// <param name="logSource">The log source.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the required argument is missing.</exception>
        public LoggingBase(ILogger logger, string logSource)
        {
            // An empty source is rejected like null, because every message is prefixed with it.
            if (string.IsNullOrEmpty(logSource))
            {
                throw new ArgumentNullException(nameof(logSource));
            }

            // The exception names "logger" as a literal string, so renaming the parameter will not
            // update it.
            _logger = logger ?? throw new ArgumentNullException("logger");
            _logSource = logSource;
        }

        /// <summary>
        /// Logs a message at <see cref="LogLevel.Critical"/> level.
        /// </summary>
        /// <param name="message">The log message text.</param>
        /// <param name="args">Message arguments.</param>
        protected void LogCritical(string message, params object[] args)
        {
            // The source is joined into the template itself, so braces in _logSource would be read
            // as placeholders alongside args.
            _logger.LogCritical($"{_logSource} - {message}", args);
        }

        /// <summary>
        /// Logs a message at <see cref="LogLevel.Critical"/> level.
        /// </summary>
        /// <param name="exception">The exception to log</param>
        /// <param name="message">The log message text.</param>
        /// <param name="args">Message arguments.</param>
        protected void LogCritical(Exception exception, string message, params object[] args)
        {
            // Same prefixing as above; the exception is passed separately so the logger keeps its
            // stack trace.
            _logger.LogCritical(exception, $"{_logSource} - {message}", args);
        }

        /// <summary>
        /// Logs a message at <see cref="LogLevel.Error"/> level.
        /// </summary>
        /// <param name="message">The log message text.</param>
        /// <param name="args">Message arguments.</param>
        protected void LogError(string message, params object[] args)
        {
            // The prefix "source - message" matches the other helpers so log lines from one source
            // can be filtered together.
            _logger.LogError($"{_logSource} - {message}", args);
        }

        /// <summary>
        /// Logs a message at <see cref="LogLevel.Error"/> level.
        /// </summary>
        /// <param name="exception">The exception to log</param>
        /// <param name="message">The log message text.</param>
        /// <param name="args">Message arguments.</param>
        protected void LogError(Exception exception, string message, params object[] args)
        {
            _logger.LogError(exception, $"{_logSource} - {message}", args);
        }

        /// <summary>
        /// Logs a message at <see cref="LogLevel.Warning"/> level.
        /// </summary>
        /// <param name="message">The log message text.</param>
        /// <param name="args">Message arguments.</param>
        protected void LogWarning(string message, params object[] args)
        {
            // Only Critical, Error and Warning helpers exist; lower levels must go through _logger
            // directly.
            _logger.LogWarning($"{_logSource} - {message}", args);
        }
    }
}
