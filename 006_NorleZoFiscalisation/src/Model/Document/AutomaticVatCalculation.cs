/*
 * Three VAT calculation modes; the default value 0 is NoCalculation.
 */
namespace NorleZo.Fiscalisation.Model.Document;

public enum AutomaticVatCalculation
{
    NoCalculation = 0,
    NetValueCalculation = 1,
    GrossValueCalculation = 2,
}
