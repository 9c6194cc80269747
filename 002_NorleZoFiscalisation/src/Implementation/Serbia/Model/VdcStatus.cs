/*
 * Status holder whose only data here is the current tax rate set.
 */
namespace NorleZo.Fiscalisation.Implementation.Serbia.Model
{
    public class VdcStatus
    {
        public StatusTaxRates CurrentTaxRates { get; set; }
    }
}
