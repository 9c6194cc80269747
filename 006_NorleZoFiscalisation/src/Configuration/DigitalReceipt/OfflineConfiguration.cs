/*
 * Holds one string setting, CloudBaseUrl, with nullable checks turned off.
 */
#nullable disable

namespace NorleZo.Fiscalisation.Configuration.DigitalReceipt
{
    public class OfflineConfiguration
    {
        public string CloudBaseUrl { get; set; }
    }
}
#nullable restore
