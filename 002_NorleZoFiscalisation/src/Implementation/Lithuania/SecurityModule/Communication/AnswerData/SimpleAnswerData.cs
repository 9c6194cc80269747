/*
 * Reads the uint error code at offset into Error; derived parsers call it before their own fields,
 * so those start right after the code.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData
{
    internal class SimpleAnswerData : IAnswerData
    {
        public LithuaniaSecurityModuleErrorCode Error { get; set; }

        public virtual void Parse(byte[] answerBytes, ref uint offset, ConditionalParsing conditionalParsing = null)
        {
            Error = (LithuaniaSecurityModuleErrorCode)ByteArrayHelper.ToUint(answerBytes, ref offset);
        }
    }
}
