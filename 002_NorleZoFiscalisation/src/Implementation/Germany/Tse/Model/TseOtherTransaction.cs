/*
 * Carries free-form process data for the other-process type. The given text is returned unchanged
 * by ToString, and therefore as ProcessData, so the empty separator is never used.
 */
using System;
using Newtonsoft.Json;


namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Model
{
    public class TseOtherTransaction : TseRequest
    {
        public TseOtherTransaction(int transactionNumber, int transactionRevision, string data) : base(transactionNumber, transactionRevision)
        {
            // Null or empty data throws, so ProcessData is never empty here.
            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentNullException("data");
            }

            Data = data;
        }

        public string Data { get; private set; }

        public override string ProcessType
        {
            get { return PROCESSTYPE_OTHERPROCESS; }
        }

        public override string ToString()
        {
            return this.Data;
        }

        protected override string Separator
        {
            get { return ""; }
        }
    }
}
