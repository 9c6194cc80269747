/*
 * Classifies an item for tax purposes as deliveries or services.
 */
namespace NorleZo.Fiscalisation.Model.Document
{
    public enum ItemTaxType
    {
        Deliveries,
        Services
    }
}
