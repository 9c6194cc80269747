using System;
using Microsoft.Extensions.Logging;

namespace NorleZo.Common.Logging
{
    /// <summary>
    /// LogMessage contains logging information.
    /// </summary>
    public class LogMessage<T>
    {
        #region Constructor

        /// <summary>
        /// The timestamp is taken when the message is built, not when it is written, so queued
        /// messages keep their real time.
        /// </summary>
        internal LogMessage(LogLevel level, T state)
        {
            Level = level;
            State = state;
            Timestamp = DateTime.Now;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the timestamp.
        /// </summary>
        /// <value>The timestamp.</value>
        public DateTime Timestamp { get; }

        /// <summary>
        /// Gets the log level.
        /// </summary>
        /// <value>The log level.</value>
        public LogLevel Level { get; }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>The state.</value>
        public T State { get; }

        #endregion

        /// <summary>
        /// Returns a <see cref="string"/> that represents the current <see cref="T:NorleZo.Common.Logging.LogMessage`1"/>.
        /// </summary>
        /// <returns>A <see cref="string"/> that represents the current <see cref="T:NorleZo.Common.Logging.LogMessage`1"/>.</returns>
        public override string ToString()
        {
            // Minutes are the finest unit shown, so messages within the same minute cannot be
            // ordered from the text alone.
            return $"{Timestamp.ToString("yyyy-MM-dd HH:mm")} [{Level.ToString()}]: {State?.ToString()}";
        }
    }
}
