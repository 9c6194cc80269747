/*
 * Reads six counters from the answer after the base part, in a fixed order: the positive, VAT
 * positive and negative amounts, then their Gt counterparts. The order of the reads must match the
 * byte layout, since each read advances the same offset.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData;

internal class GetCountersAnswerData : SimpleAnswerData
    {
        public ulong PositiveAmount { get; private set; }
        public ulong VatPositiveAmount { get; private set; }
        public ulong NegativeAmount { get; private set; }
        public ulong GtPositiveAmount { get; private set; }
        public ulong GtVatPositiveAmount { get; private set; }
        public ulong GtNegativeAmount { get; private set; }

        public override void Parse(byte[] answerBytes, ref uint offset, ConditionalParsing conditionalParsing = null)
        {
            base.Parse(answerBytes, ref offset);
            // Each value is read as a four-byte little-endian uint and widened into a ulong
            // property. The six reads therefore consume 24 bytes after the base part, and no
            // property can exceed uint.MaxValue.
            PositiveAmount = answerBytes.ToUint(ref offset);
            VatPositiveAmount = answerBytes.ToUint(ref offset);
            NegativeAmount = answerBytes.ToUint(ref offset);
            GtPositiveAmount = answerBytes.ToUint(ref offset);
            GtVatPositiveAmount = answerBytes.ToUint(ref offset);
            GtNegativeAmount = answerBytes.ToUint(ref offset);
        }
    }
