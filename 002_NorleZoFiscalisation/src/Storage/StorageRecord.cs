using System.Globalization;
using System.Text;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Storage
{
    /// <summary>
    /// One line of a <see cref="DataStorage{TData}"/>: timestamp.[algorithm.]base64data[.signature].
    /// Derived records turn their fields into the data text and back.
    /// </summary>
    public abstract class StorageRecord
    {
        private string _algorithm;

        public DateTime RecordDateTime { get; set; }

        public string Signature { get; set; }

        [JsonIgnore]
        public string Data
        {
            get => GetData();
            set => SetData(value);
        }

        /// <summary>
        /// The algorithm written with the record; null unless read from a storage line or set by a
        /// derived record.
        /// </summary>
        public virtual string Algorithm()
        {
            return _algorithm;
        }

        protected abstract string GetData();

        protected abstract void SetData(string data);

        /// <summary>
        /// Reads a storage line written by DataStorage.Push with the same flags.
        /// </summary>
        public static TData ResolveDataStorageRecord<TData>(string line, bool algorithmMandatory, bool signatureMandatory, bool urlEncode) where TData : StorageRecord, new()
        {
            if (string.IsNullOrEmpty(line))
            {
                throw new ArgumentNullException(nameof(line));
            }

            var parts = line.Split('.');
            var expected = 2 + (algorithmMandatory ? 1 : 0) + (signatureMandatory ? 1 : 0);
            if (parts.Length != expected)
            {
                throw new InvalidDataException($"Storage line has {parts.Length} parts, {expected} expected.");
            }

            var record = new TData();
            var index = 0;
            record.RecordDateTime = DateTime.ParseExact(parts[index++], "yyyyMMddHHmmssfff", CultureInfo.InvariantCulture);
            if (algorithmMandatory)
            {
                record._algorithm = parts[index++];
            }

            var data = parts[index++];
            record.Data = Encoding.UTF8.GetString(urlEncode ? Common.Base64UrlEncode.FromBase64UrlString(data) : Convert.FromBase64String(data));
            if (signatureMandatory)
            {
                record.Signature = parts[index];
            }

            return record;
        }
    }
}
