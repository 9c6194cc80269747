/*
 * Wraps the offline settings used for digital receipts.
 */
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Configuration.DigitalReceipt
{
    public class DigitalReceipt
    {
        public OfflineConfiguration OfflineConfiguration { get; set; }
    }
}
