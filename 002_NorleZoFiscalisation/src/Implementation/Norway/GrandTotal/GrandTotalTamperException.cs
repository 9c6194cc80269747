using System;

namespace NorleZo.Fiscalisation.Implementation.Norway.GrandTotal
{
    /// <summary>
    /// Thrown when a stored grand total fails its signature check.
    /// </summary>
    public class GrandTotalTamperException : Exception
    {
        /// <summary>
        /// Raised on read, so any caller of the storage getters can see it, not just writers.
        /// </summary>
        public GrandTotalTamperException(string message) : base(message)
        {
        }
    }
}
