using System;

namespace NorleZo.Fiscalisation.Model.ClientStatus
{
    /// <summary>
    /// Class for status data of local storage of hardware fiscal client
    /// </summary>
    public class ClientStorageStatusData
    {
        /// <summary>
        /// Gets/Sets fiscal date time of last document.
        /// Null if there are no documents in the local storage
        /// </summary>
        public DateTime? LastDocumentDate { get; set; }

        /// <summary>
        /// Gets/Sets document guid of last document.
        /// Null if there are no documents in the local storage
        /// </summary>
        public Guid? LastDocumentGuid { get; set; }

        /// <summary>
        /// Gets/Sets fiscal date time of last eod document.
        /// Null if there are no documents in the local storage
        /// </summary>
        public DateTime? LastEoDDocumentDate { get; set; }
    }
}
