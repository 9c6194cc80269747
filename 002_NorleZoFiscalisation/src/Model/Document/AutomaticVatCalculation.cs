/*
 * Chooses no VAT calculation, or calculation from the net or the gross value.
 */
namespace NorleZo.Fiscalisation.Model.Document
{
    public enum AutomaticVatCalculation
    {
        NoCalculation,
        NetValueCalculation,
        GrossValueCalculation
    }
}
