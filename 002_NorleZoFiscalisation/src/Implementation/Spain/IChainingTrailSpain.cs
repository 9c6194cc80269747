using System;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    /// <summary>
    /// Trail of the chained Spanish records: the last record is the predecessor of the next one
    /// (LocalChainingTrail on files, CloudChainingTrail on the database and blob store).
    /// </summary>
    public interface IChainingTrailSpain
    {
        ChainingTrailRecord FetchLast();

        void Push(ChainingTrailRecord newRecord);

        void UpdateCloudCredentials(string cloudApiKey, string cloudApiSecret);
    }

    /// <summary>
    /// Database index of the cloud chaining trail (SqlSpainStoreDataProvider).
    /// </summary>
    public interface ISpainStoreDataProvider
    {
        ChainingTrailModel GetLastChainTrailRecord(Guid uniqueClientId);

        void InsertChainTrailRecord(ChainingTrailModel item);
    }
}
