using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData
{
    /// <summary>
    /// The answer part of a security-module reply; SmResponse creates it and lets it read its
    /// fields from the reply bytes, advancing offset.
    /// </summary>
    internal interface IAnswerData
    {
        void Parse(byte[] answerBytes, ref uint offset, ConditionalParsing conditionalParsing = null);
    }
}
