/*
 * Decodes the security module's reply to a signing request: a certificate serial text, a signature
 * and an info block as length-prefixed data and, for receipts only, a slip signature and a
 * document code. The document type is not in the reply, so it must be passed through
 * ConditionalParsing under DocumentType. All reads share one offset and follow the reply layout in
 * order.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData
{
    internal class SignDocumentAnswerData : SimpleAnswerData
    {
        public string SmCertificateSerialNr { get; private set; }

        public byte[] Signature { get; private set; }
        public byte[] InfoBlock { get; private set; }
        public string SlipSignature { get; private set; }
        public string DocumentCode { get; private set; }

        /// <summary>
        /// All argument checks run before base.Parse, so a bad conditionalParsing throws before
        /// offset moves.
        /// </summary>
        public override void Parse(byte[] answerBytes, ref uint offset, ConditionalParsing conditionalParsing = null)
        {
            string conditionalParsingKey = Enum.GetName(typeof(ConditionalParsingCode), ConditionalParsingCode.DocumentType) ?? "";

            if (conditionalParsing == null)
            {
                throw new ArgumentNullException($"conditionalParsing cannot be null. " +
                    $"It is needed for conditional parsing of the response to the getLastDocument security module method call");
            }

            if (!conditionalParsing.HasCondition(ConditionalParsingCode.DocumentType))
            {
                throw new ArgumentException($"{nameof(conditionalParsing)} must contain key: {conditionalParsingKey}\n\r" +
                    $"It is needed for conditional parsing of the response to the getLastDocument security module method call");
            }

            object? parsingSettingAsObject = conditionalParsing[ConditionalParsingCode.DocumentType];
            if (parsingSettingAsObject == null)
            {
                throw new ArgumentException($"{nameof(conditionalParsing)} must contain value for the key: {conditionalParsingKey}\n\r" +
                    $"It is needed for conditional parsing of the response to the getLastDocument security module method call");
            }

            // The stored object must unbox to DocumentTypeCode; only Receipt makes the two
            // trailing texts get read.
            DocumentTypeCode docType = (DocumentTypeCode)parsingSettingAsObject;
            base.Parse(answerBytes, ref offset);

            // A refused signing stops right after the error code, leaving every other property
            // null.
            if (Error != LithuaniaSecurityModuleErrorCode.OK)
            {
                return;
            }

            ushort len = ByteArrayHelper.ToUshort(answerBytes, ref offset);
            SmCertificateSerialNr = ByteArrayHelper.ToString(answerBytes, len, ref offset);

            // A ushort length precedes each block; a length of zero gives an empty array rather
            // than null.
            len = ByteArrayHelper.ToUshort(answerBytes, ref offset);
            Signature = new byte[len];
            ByteArrayHelper.ToBytes(answerBytes, ref offset, len, Signature);

            len = ByteArrayHelper.ToUshort(answerBytes, ref offset);
            InfoBlock = new byte[len];
            ByteArrayHelper.ToBytes(answerBytes, ref offset, len, InfoBlock);

            // Non-receipt replies end after the info block, so SlipSignature and DocumentCode stay
            // null.
            if (docType != DocumentTypeCode.Receipt)
            {
                return;
            }

            // Receipt text fields use the same ushort length prefix as the blocks.
            len = ByteArrayHelper.ToUshort(answerBytes, ref offset);
            SlipSignature = ByteArrayHelper.ToString(answerBytes, len, ref offset);

            len = ByteArrayHelper.ToUshort(answerBytes, ref offset);
            DocumentCode = ByteArrayHelper.ToString(answerBytes, len, ref offset);
        }
    }
}
