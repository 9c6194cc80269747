/*
 * Stores Document references and reports, as a bool, whether one exists for a given document Guid.
 */
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Canada.TransactionStore
{
    public interface IDocumentReferenceStoreCanada
    {
        void StoreDocumentReference(Document document);

        bool FindDocumentReference(System.Guid documentGuid);
    }
}
