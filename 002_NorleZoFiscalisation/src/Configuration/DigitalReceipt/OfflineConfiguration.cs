/*
 * Carries the cloud base URL for the offline digital receipt settings.
 */
namespace NorleZo.Fiscalisation.Configuration.DigitalReceipt
{
    public class OfflineConfiguration
    {
        public string CloudBaseUrl { get; set; }
    }
}
