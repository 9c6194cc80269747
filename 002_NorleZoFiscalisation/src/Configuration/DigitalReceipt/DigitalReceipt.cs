/*
 * Groups the digital receipt settings; only an offline part is held.
 */
namespace NorleZo.Fiscalisation.Configuration.DigitalReceipt
{
    public class DigitalReceipt
    {
        public OfflineConfiguration OfflineConfiguration { get; set; }
    }
}
