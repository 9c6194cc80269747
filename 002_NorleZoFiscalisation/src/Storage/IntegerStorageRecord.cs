/*
 * A storage record whose data is one integer written as decimal text. SetData parses it back and
 * GetData prints it.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Storage
{
    public class IntegerStorageRecord : StorageRecord
    {
        #region public properties
        
        /// <summary>
        /// With a private setter, JsonProperty is what lets Json.NET fill Value during
        /// deserialization.
        /// </summary>
        [JsonProperty]
        public int Value { get; private set; }

        #endregion

        #region constructor

        /// <summary>
        /// Needed for the new() constraint of DataStorage, which creates records while parsing.
        /// </summary>
        public IntegerStorageRecord()
        {
        }

        public IntegerStorageRecord(int value, DateTime? recordDateTime = null)
        {
            Value = value;
            // When no time is given, local DateTime.Now is used.
            RecordDateTime = recordDateTime ?? DateTime.Now;
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Text that is not an Int32 throws. For example, "12a" fails, and "2147483648" fails
        /// because it overflows.
        /// </summary>
        protected override void SetData(string data)
        {
            if (!Int32.TryParse(data, out var value))
            {
                throw new InvalidOperationException($"Not able to parse value '{data}'.");
            }

            Value = value;
        }

        /// <summary>
        /// Value 42 gives "42".
        /// </summary>
        protected override string GetData()
        {
            return $"{Value}";
        }

        #endregion
    }
}
