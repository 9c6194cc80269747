using System;

namespace NorleZo.Fiscalisation.Model.ClientStatus
{
    /// <summary>
    /// Class for status data of (integrated) fiscal client
    /// </summary>
    public class ClientStatusData
    {
        /// <summary>
        /// Gets/Sets identifier of terminal (store/POS combination)
        /// </summary>
        public Guid TerminalId { get; set; }

        /// <summary>
        /// Gets/Sets DateTime of client
        /// </summary>
        public DateTime ClientDateTime { get; set; }

        /// <summary>
        /// Gets/Sets client storage status
        /// </summary>
        public ClientStorageStatusData ClientStorageStatus { get; set; }

        /// <summary>
        /// Gets/Sets client cloud status
        /// </summary>
        public ClientCloudStatusData ClientCloudStatus { get; set; }

        /// <summary>
        /// Gets/Sets client ac status
        /// </summary>
        public ClientACStatusData ClientACStatus { get; set; }
    }
}
