using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Implementation.Shared.GrandTotalStorage;
using System;

namespace NorleZo.Fiscalisation.Implementation.Norway.GrandTotal
{
    /// <summary>
    /// Typed <see cref="ILogger{TCategory}"/> wrapper: the generic storage code is
    /// constrained to <c>ILogger&lt;GrandTotalStorageBase&gt;</c>, so this forwards
    /// to any other logger.
    /// </summary>
    internal sealed class GrandTotalStorageLogger : ILogger<GrandTotalStorageBase>
    {
        /// <summary>
        /// All three members forward unchanged, so filtering and scopes follow the wrapped logger.
        /// </summary>
        private readonly ILogger _inner;

        internal GrandTotalStorageLogger(ILogger inner)
        {
            _inner = inner ?? throw new ArgumentNullException(nameof(inner));
        }

        public IDisposable BeginScope<TState>(TState state) => _inner.BeginScope(state);
        public bool IsEnabled(LogLevel logLevel) => _inner.IsEnabled(logLevel);

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            => _inner.Log(logLevel, eventId, state, exception, formatter);
    }
}
