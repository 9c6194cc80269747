/*
 * A base class giving derived types critical, error and warning helpers that prefix every message
 * with a source name and forward it, with its template arguments, to the supplied logger.
 */
using Microsoft.Extensions.Logging;
using System;

namespace NorleZo.Fiscalisation
{
    public class LoggingBase
    {
        protected ILogger _logger;
        protected string _logSource;

        public LoggingBase(ILogger logger, string logSource)
        {
            // Both a non-empty source and a logger are required; if either is missing, an
            // ArgumentNullException is thrown.
            if (string.IsNullOrEmpty(logSource)) throw new ArgumentNullException(logSource);
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logSource = logSource;
        }

        protected void LogCritical(string message, params object[] args)
        {
            // The prefix becomes part of the message template: source "Sign" and message "failed
            // {Code}" log "Sign - failed {Code}", with args filling the placeholder.
            _logger.LogCritical(_logSource + " - " + message, args);
        }

        protected void LogCritical(Exception exception, string message, params object[] args)
        {
            _logger.LogCritical(exception, _logSource + " - " + message, args);
        }

        protected void LogError(string message, params object[] args)
        {
            _logger.LogError(_logSource + " - " + message, args);
        }

        protected void LogError(Exception exception, string message, params object[] args)
        {
            _logger.LogError(exception, _logSource + " - " + message, args);
        }

        protected void LogWarning(string message, params object[] args)
        {
            _logger.LogWarning(_logSource + " - " + message, args);
        }
    }
}
