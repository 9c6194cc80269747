namespace NorleZo.Fiscalisation.Configuration.DigitalReceipt
{
    /// <summary>
    /// Settings for digital receipts used while the client is offline.
    /// </summary>
    public class OfflineConfiguration
    {        
        /// <summary>
        /// Address into which the digital receipt will be redirected to.
        /// If not set, the address of Cloud is used in offline mode.
        /// </summary>
        public string CloudBaseUrl { get; set; }
    }
}
