using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Provider
{
    /// <summary>
    /// Additional storage written in the same transaction as a stored document (begin, store,
    /// commit or roll back, keyed by the document guid).
    /// </summary>
    public interface IStorageProvider
    {
        void BeginTransaction(Guid? transactionId);

        void CommitTransaction(Guid? transactionId);

        void RollbackTransaction(Guid? transactionId);

        void StoreDocument(Guid? transactionId, Document document);
    }
}
