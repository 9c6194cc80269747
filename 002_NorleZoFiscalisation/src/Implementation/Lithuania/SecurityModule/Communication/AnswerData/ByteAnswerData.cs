/*
 * Reads a single byte from the answer buffer right after the base class has parsed its own leading
 * part, moving the shared offset forward by one.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData;

internal class ByteAnswerData : SimpleAnswerData
    {
        public byte Value { get; private set; }

        public override void Parse(byte[] answerBytes, ref uint offset, ConditionalParsing conditionalParsing = null)
        {
            base.Parse(answerBytes, ref offset);

            Value = answerBytes.ToByte(ref offset);
        }
    }
