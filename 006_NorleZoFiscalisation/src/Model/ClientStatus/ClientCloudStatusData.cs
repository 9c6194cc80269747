namespace NorleZo.Fiscalisation.Model.ClientStatus
{
    /// <summary>
    /// Class for status data of cloud client
    /// </summary>
    public class ClientCloudStatusData
    {
        /// <summary>
        /// Gets/Sets document count in queue for sending to cloud
        /// </summary>
        public int DocumentsQueueCount { get; set; }

        /// <summary>
        /// Gets/Sets document guid which is currently cosed.
        /// null only if once was no closing.
        /// </summary>
        public string HangingDocument { get; set; }
    }
}
