/*
 * An immutable log entry holding a level, a state value and the local time it was created, written
 * out as one line of text for files and listings.
 */
using Microsoft.Extensions.Logging;
using System;

namespace NorleZo.Fiscalisation.Entities
{
    public class LogMessage<T>
    {
        internal LogMessage(LogLevel level, T state)
        {
            Level = level;
            State = state;
            Timestamp = DateTime.Now;
        }

        public DateTime Timestamp { get; }

        public LogLevel Level { get; }

        public T State { get; }

        /// <summary>
        /// A null state writes nothing after the colon.
        /// </summary>
        public override string ToString()
        {
            // HH is the 24-hour clock, so 14:05 appears as 14:05.
            return Timestamp.ToString("yyyy-MM-dd HH:mm") + " [" + Level.ToString() + "]: " + State?.ToString();
        }
    }
}
