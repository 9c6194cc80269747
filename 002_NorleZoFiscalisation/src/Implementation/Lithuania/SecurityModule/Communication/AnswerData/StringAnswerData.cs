/*
 * Reads a text with a ushort length prefix after the error code, but only when the code is OK.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData
{
    internal class StringAnswerData : SimpleAnswerData
    {
        public ushort Length { get; private set; }
        public string? Value { get; private set; }

        public override void Parse(byte[] answerBytes, ref uint offset, ConditionalParsing conditionalParsing = null)
        {
            base.Parse(answerBytes, ref offset);

            // On a failed reply nothing after the error code is read, so Value stays null and
            // Length stays 0.
            if (Error == LithuaniaSecurityModuleErrorCode.OK)
            {
                Length = ByteArrayHelper.ToUshort(answerBytes, ref offset);
                Value = ByteArrayHelper.ToString(answerBytes, Length, ref offset);
            }
        }
    }
}
