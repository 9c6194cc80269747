/*
 * Keeps a single string as a storage record's data, exchanged with the base record through SetData
 * and GetData.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Storage
{
    /// <summary>
    /// A storage record holding one text.
    /// </summary>
    public class StringStorageRecord : StorageRecord
    {
        [JsonProperty]
        public string Value { get; set; }

        public StringStorageRecord()
        {
        }

        public StringStorageRecord(string value, DateTime? recordDateTime = null)
        {
            Value = value;
            // Without an explicit time, the record is stamped with local DateTime.Now.
            RecordDateTime = recordDateTime ?? DateTime.Now;
        }

        protected override void SetData(string data)
        {
            Value = data;
        }

        protected override string GetData()
        {
            return Value;
        }
    }
}
