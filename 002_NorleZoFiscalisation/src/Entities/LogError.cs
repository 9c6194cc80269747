/*
 * A log entry at Error level that also carries an exception, whose message goes on the line after
 * the base text; without an exception that line is empty.
 */
using Microsoft.Extensions.Logging;
using System;

namespace NorleZo.Fiscalisation.Entities
{
    public class LogError<T> : LogMessage<T>
    {
        internal LogError(T state) : this(state, null)
        { }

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
