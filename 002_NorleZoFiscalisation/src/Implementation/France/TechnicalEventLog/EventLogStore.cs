/*
 * Stores JetEntry records through the base data storage with no algorithm requirement and no URL
 * encoding, requiring signatures only when the store is not purgeable.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Implementation.France.TechnicalEventLog
{
    public class EventLogStore : DataStorage<JetEntry>
    {
        public bool Purgable { get; }

        public override bool AlgorithmMandatory { get { return false; } }
        /// <summary>
        /// Purgable is set once in the constructor, so this requirement is fixed for each store
        /// instance.
        /// </summary>
        public override bool SignatureMandatory { get { return !Purgable; } }
        public override bool UrlEncode { get { return false; } }

        public EventLogStore(IStreamProvider streamProvider, ILogger logger, bool purgable) :
                base(streamProvider, logger)
        {
            Purgable = purgable;
        }
    }
}
