namespace NorleZo.Fiscalisation.Model.ClientStatus
{
    /// <summary>
    /// Class for status data of hardware fiscal client
    /// </summary>
    public class ClientACStatusData
    {
        /// <summary>
        /// Gets/Sets document count in queue for sending to HFP
        /// </summary>
        public int ACQueuedDocumentCount { get; set; }

        /// <summary>
        /// Gets/Sets document count sent to HFP
        /// </summary>
        public int ACSentDocumentCount { get; set; }

        /// <summary>
        /// Gets/Sets flag if last sent document had a Error
        /// </summary>
        public bool ACHasLastFinishedDocumentError { get; set; }
    }
}
