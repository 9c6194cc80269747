/*
 * Wraps the offline settings of digital receipts in one container, with nullable checks off.
 */
#nullable disable

namespace NorleZo.Fiscalisation.Configuration.DigitalReceipt
{
    public class DigitalReceipt
    {
        public OfflineConfiguration OfflineConfiguration { get; set; }
    }
}
#nullable restore
