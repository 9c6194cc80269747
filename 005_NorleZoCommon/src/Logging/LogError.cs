/*
 * Error-level log message that may carry an exception. Its text is the base text, then a new line,
 * then the exception's message when there is one.
 */
using Microsoft.Extensions.Logging;

namespace NorleZo.Common.Logging
{
    public class LogError<T> : LogMessage<T>
    {
        internal LogError(T state) : this(state, null)
        {
        }

        internal LogError(T state, Exception ex) : base(LogLevel.Error, state)
        {
            Exception = ex;
        }

        public Exception Exception { get; }

        public override string ToString()
        {
            return base.ToString() + Environment.NewLine + Exception?.Message;
        }
    }
}
