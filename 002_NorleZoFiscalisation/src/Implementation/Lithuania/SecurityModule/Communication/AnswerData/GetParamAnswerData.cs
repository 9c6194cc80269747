/*
 * Decodes a parameter reply that announces its own value type: a uint type code is read first and
 * selects how the rest is read, so Value ends up as a boxed uint, a boxed ulong, a string or a
 * byte array.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData
{
    internal class GetParamAnswerData : SimpleAnswerData
    {
        public ushort Length { get; private set; }
        public object? Value { get; private set; }

        public override void Parse(byte[] answerBytes, ref uint offset, ConditionalParsing conditionalParsing = null)
        {
            // A null conditionalParsing makes this test null != true, so the error code is read;
            // only an explicit DoNotParseErrorCode condition skips it, and the type code is then
            // the first field at offset.
            if (conditionalParsing?.HasCondition(ConditionalParsingCode.DoNotParseErrorCode) != true)
            {
                base.Parse(answerBytes, ref offset);
            }

            // Length is set only for string and byte-array values and stays 0 for numeric ones.
            ParamTypeCode paramTypeCode = (ParamTypeCode)ByteArrayHelper.ToUint(answerBytes, ref offset);
            switch (paramTypeCode)
            {
                case ParamTypeCode.Uint:
                    Value = ByteArrayHelper.ToUint(answerBytes, ref offset);
                    break;
                case ParamTypeCode.Ulong:
                    Value = ByteArrayHelper.ToUlong(answerBytes, ref offset);
                    break;
                case ParamTypeCode.String:
                    Length = ByteArrayHelper.ToUshort(answerBytes, ref offset);
                    Value = ByteArrayHelper.ToString(answerBytes, Length, ref offset);
                    break;
                case ParamTypeCode.ByteArray:
                    Length = ByteArrayHelper.ToUshort(answerBytes, ref offset);
                    byte[] buffer = new byte[Length];
                    ByteArrayHelper.ToBytes(answerBytes, ref offset, Length, buffer);
                    Value = buffer;
                    break;
                // Any other type code throws, with offset already past the type code.
                default:
                    throw new NotImplementedException($"GetParam return datatype value {paramTypeCode} not implemented");

            }
        }
    }
}
