/*
 * Reads a length-prefixed byte array from the answer: a two-byte little-endian length, then that
 * many bytes. This body is read only when Error is zero after the optional base parse.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData;

internal class ByteArrayAnswerData : SimpleAnswerData
    {
        public ushort Length { get; private set ; }
        
        public byte[] Value { get; private set; }

        public override void Parse(byte[] answerBytes, ref uint offset, ConditionalParsing conditionalParsing = null)
        {
            // With a null conditionalParsing, the ?. expression yields null, which is not true, so
            // the base part is parsed. Only an explicit DoNotParseErrorCode flag skips it.
            if (conditionalParsing?.HasCondition(ConditionalParsingCode.DoNotParseErrorCode) != true)
            {
                base.Parse(answerBytes, ref offset);
            }

            if (Error == 0)
            {
                Length = answerBytes.ToUshort(ref offset);

                Value = new byte[Length];

                answerBytes.ToBytes(ref offset, Length, Value);
            }
        }
    }
