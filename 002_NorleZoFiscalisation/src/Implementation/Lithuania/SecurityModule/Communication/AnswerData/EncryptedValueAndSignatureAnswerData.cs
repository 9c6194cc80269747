/*
 * Reads two length-prefixed byte arrays after the base part, first EncryptedValue and then
 * ValueSignature. Each has a two-byte little-endian length followed by that many bytes, and each
 * read moves the shared offset forward.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData;

internal class EncryptedValueAndSignatureAnswerData : SimpleAnswerData
    {
        public byte[] EncryptedValue { get; private set; }
        
        public byte[] ValueSignature { get; private set; }

        public override void Parse(byte[] answerBytes, ref uint offset, ConditionalParsing conditionalParsing = null)
        {
            base.Parse(answerBytes, ref offset);
            
           ushort length = answerBytes.ToUshort(ref offset);

            EncryptedValue = new byte[length];
            
            answerBytes.ToBytes(ref offset, length, EncryptedValue);
            
            // By this point offset already sits past the first array, so this prefix is the
            // signature length. For example, a first length of 3 puts this read 5 bytes after the
            // first prefix began.
            length = answerBytes.ToUshort(ref offset);

            ValueSignature = new byte[length];
            
            answerBytes.ToBytes(ref offset, length, ValueSignature);
        }
    }
