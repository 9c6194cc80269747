/*
 * How a country fiscalises documents; NoFiscalisation sits apart at 100.
 */
namespace NorleZo.Fiscalisation.Implementation
{
    public enum FiscalisationType
    {
        Signature = 0,
        FiscalPrinter = 1,
        Online = 2,
        SignatureWithOnline = 3,
        NoFiscalisation = 100
    }

}
