namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Model
{
    /// <summary>
    /// Contains raw data which will be used as the blob in the blob storage service
    /// </summary>
    public class AuthorityCommunicationTransferData
    {
        /// <summary>
        /// The raw blob data - this will be saved 
        /// </summary>
        public string RawData { get; set; }

        /// <summary>
        /// Initializes an instance of <see cref="AuthorityCommunicationTransferData"/>
        /// </summary>
        /// <param name="rawData">The raw data to save</param>
        public AuthorityCommunicationTransferData(string rawData)
        {
            RawData = rawData;
        }
    }
}
