using System;

namespace NorleZo.Cloud.Shared.DebugInfoWriter
{
    /// <summary>
    /// Information of debug information of devices
    /// </summary>
    public class DebugInfoModel
    {
        /// <summary>
        /// Device identification (IP or ClientID). The system guarantees the uniqueness of the recorded
        /// identifiers
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// First attempt recorded
        /// </summary>
        public DateTime BeginDate { get; set; } = DateTime.MaxValue;

        /// <summary>
        /// Last attempt recorded
        /// </summary>
        public DateTime EndDate { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Number of entries in storage container
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Adds a new debugInfo entry for dates
        /// </summary>
        /// <param name="dateTime">DateTime to compare</param>
        internal void AddDebugInfo(DateTime dateTime)
        {
            // Begin starts at MaxValue and End at MinValue, so the first date sets both.
            if (dateTime < BeginDate)
            {
                BeginDate = dateTime;
            }

            if (dateTime > EndDate)
            {
                EndDate = dateTime;
            }

            // Count is the number of entries added for this identifier.
            Count++;
        }
    }
}
