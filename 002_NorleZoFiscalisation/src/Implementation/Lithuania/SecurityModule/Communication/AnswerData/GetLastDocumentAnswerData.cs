/*
 * Decodes the security module's reply to a last-document query into document numbers, time, three
 * amounts, three length-prefixed byte blocks and, for receipts only, two strings. The reply does
 * not say whether the receipt fields follow, so the caller must pass the document type in
 * ConditionalParsing under DocumentType. Every read shares one offset, so fields must be read in
 * exactly the reply's order.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData
{
    internal class GetLastDocumentAnswerData : SimpleAnswerData
    {
        public uint GeneralDocumentNr { get; private set; }
        public uint DocumentNumber { get; private set; }
        public DateTime DateTime { get; private set; }

        public uint PositiveAmount { get; private set; }
        public uint VatPositiveAmount { get; private set; }
        public uint NegativeAmount { get; private set; }

        public byte[] Hash { get; private set; }
        public byte[] Signature { get; private set; }
        public byte[] InfoBlock { get; private set; }

        public string SlipSignature { get; private set; }
        public string DocumentCode { get; private set; }

        /// <summary>
        /// All argument checks run before base.Parse, so a bad conditionalParsing throws while
        /// offset is still unmoved; the body is then read without looking at Error.
        /// </summary>
        public override void Parse(byte[] answerBytes, ref uint offset, ConditionalParsing conditionalParsing = null)
        {
            // This is only used to name the key in the exception messages.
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

            // The key can be present with a null value, so presence and value are checked
            // separately.
            object? parsingSettingAsObject = conditionalParsing[ConditionalParsingCode.DocumentType];
            if (parsingSettingAsObject == null)
            {
                throw new ArgumentException($"{nameof(conditionalParsing)} must contain value for the key: {conditionalParsingKey}\n\r" +
                    $"It is needed for conditional parsing of the response to the getLastDocument security module method call");
            }

            // The stored object must unbox to DocumentTypeCode; it decides at the end whether the
            // two receipt strings are read.
            DocumentTypeCode docType = (DocumentTypeCode)parsingSettingAsObject;
            base.Parse(answerBytes, ref offset);

            GeneralDocumentNr   = ByteArrayHelper.ToUint(answerBytes, ref offset);
            DocumentNumber      = ByteArrayHelper.ToUint(answerBytes, ref offset);
            DateTime            = ByteArrayHelper.ToDateTime(answerBytes, ref offset);

            PositiveAmount      = ByteArrayHelper.ToUint(answerBytes, ref offset);
            VatPositiveAmount   = ByteArrayHelper.ToUint(answerBytes, ref offset);
            NegativeAmount      = ByteArrayHelper.ToUint(answerBytes, ref offset);

            // Each block is a ushort length followed by that many bytes: a length of 32 makes Hash
            // a 32-byte array, and the next length is read right after those bytes; a length of
            // zero gives an empty array, not null.
            ushort len = ByteArrayHelper.ToUshort(answerBytes, ref offset);
            Hash = new byte[len];
            ByteArrayHelper.ToBytes(answerBytes, ref offset, len ,Hash);

            len = ByteArrayHelper.ToUshort(answerBytes, ref offset);
            Signature = new byte[len];
            ByteArrayHelper.ToBytes(answerBytes, ref offset, len, Signature);

            len = ByteArrayHelper.ToUshort(answerBytes, ref offset);
            InfoBlock = new byte[len];
            ByteArrayHelper.ToBytes(answerBytes, ref offset, len, InfoBlock);

            // For any type other than Receipt the reply ends here, and SlipSignature and
            // DocumentCode stay null.
            if (docType != DocumentTypeCode.Receipt)
            {
                return;
            }

            // Receipt replies add two texts, each a ushort length then the text bytes.
            len = ByteArrayHelper.ToUshort(answerBytes, ref offset);
            SlipSignature = ByteArrayHelper.ToString(answerBytes, len, ref offset);

            len = ByteArrayHelper.ToUshort(answerBytes, ref offset);
            DocumentCode = ByteArrayHelper.ToString(answerBytes, len, ref offset);
        }
    }
}
