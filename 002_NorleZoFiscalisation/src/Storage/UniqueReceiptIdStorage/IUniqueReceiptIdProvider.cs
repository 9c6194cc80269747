namespace NorleZo.Fiscalisation.Storage.UniqueReceiptIdStorage
{
    /// <summary>
    /// Hands out the client's running NorleZo receipt ids.
    /// </summary>
    public interface IUniqueReceiptIdProvider
    {
        string GetNextUniqueReceiptId(string globalClientShortId, out string receiptIdBase62);

        string GetNextUniqueReceiptIdFromLastId(string globalClientShortId, uint lastId, out string receiptIdBase62);

        void InitializeReceiptId(out string receiptIdBase62);
    }
}
