/*
 * Defines the two automatic VAT calculation modes a document can carry.
 */
namespace NorleZo.Fiscalisation.Model.Document
{
    public enum AutomaticVatCalculation
    {
        /// <summary>
        /// Value zero, so a new Document defaults to this mode.
        /// </summary>
        NoCalculation = 0,
        CalculateDocumentNetTaxAndGross = 1,
    }
}
