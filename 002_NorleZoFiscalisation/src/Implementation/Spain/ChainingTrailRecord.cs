/*
 * A Spanish chaining-trail entry (document series, number and book date) built on StorageRecord;
 * GetData turns the whole object into compact JSON and SetData reads such JSON back into this
 * instance field by field.
 */
namespace NorleZo.Fiscalisation.Implementation.Spain
{
    using Newtonsoft.Json;
    using NorleZo.Fiscalisation.Storage;
    using System;

    public class ChainingTrailRecord : StorageRecord
    {
        public ChainingTrailRecord() : base()
        {
            // The constructor sets local time, so a new record passes the RecordDateTime check in
            // CloudChainingTrail.Push unless a caller resets it to DateTime.MinValue.
            RecordDateTime = DateTime.Now;
        }

        public string DocumentNumberSeries { get; set; }

        public string DocumentNumber { get; set; }

        public DateTime BookDate { get; set; }

        protected override string GetData()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }

        protected override void SetData(string data)
        {
            var toReturn = JsonConvert.DeserializeObject<ChainingTrailRecord>(data);
            // When the text is the JSON literal null, nothing is copied and the current values
            // stay as they are.
            if (toReturn != null)
            {
                RecordDateTime = toReturn.RecordDateTime;
                DocumentNumberSeries = toReturn.DocumentNumberSeries;
                DocumentNumber = toReturn.DocumentNumber;
                Signature = toReturn.Signature;
                BookDate = toReturn.BookDate;
            }
        }
    }
}
