/*
 * Italian fiscalisation modes; only a printer mode, valued 0, exists.
 */
namespace NorleZo.Fiscalisation.Implementation.Italy
{
    public enum FiscalisationTypeItaly
    {
        Printer = 0,       
    }
}
