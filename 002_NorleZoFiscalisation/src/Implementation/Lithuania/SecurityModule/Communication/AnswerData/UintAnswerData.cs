/*
 * Reads the error code and then one uint into Value; the uint is read whether or not the error
 * code is OK, so Error must be checked first.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData
{
    internal class UintAnswerData : SimpleAnswerData
    {
        public uint Value { get; private set; }

        public override void Parse(byte[] answerBytes, ref uint offset, ConditionalParsing conditionalParsing = null)
        {
            base.Parse(answerBytes, ref offset);

            Value = ByteArrayHelper.ToUint(answerBytes, ref offset);
        }
    }
}
