/*
 * Pairs the queued file names with a free-form key/value bag for a polling request.
 */
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication
{
    public class PollingRequestData
    {
        /// <summary>
        /// All queued files
        /// </summary>
        public IEnumerable<string> AffectedFiles { get; set; }

        public IDictionary<string, object> RequestData { get; set; }
    }
}
