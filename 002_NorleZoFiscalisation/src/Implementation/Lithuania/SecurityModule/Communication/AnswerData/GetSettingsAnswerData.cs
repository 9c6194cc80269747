/*
 * Reads the module's settings in fixed order: registration number, identification text, 64-bit
 * owner VAT id, series text, cash register registration text and hardware version id.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData
{
    internal class GetSettingsAnswerData : SimpleAnswerData
    {
        public UInt32 SmRegistrationNo { get; private set; }
        public string SmIdentificationNr { get; private set; }
        public UInt64 OwnerVatId { get; private set; }
        public string SmSeriesNr { get; private set; }
        public string CashRegisterRegistrationNo { get; private set; }
        public UInt32 SmHardwareVersionId { get; private set; }

        public override void Parse(byte[] answerBytes, ref uint offset, ConditionalParsing conditionalParsing = null)
        {
            // The fields are read without looking at Error.
            base.Parse(answerBytes, ref offset);
            SmRegistrationNo = ByteArrayHelper.ToUint(answerBytes, ref offset);

            // Each text field is a ushort length then that many bytes, so a wrong length shifts
            // every later read.
            ushort len = ByteArrayHelper.ToUshort(answerBytes, ref offset);
            this.SmIdentificationNr = ByteArrayHelper.ToString(answerBytes, len, ref offset);

            OwnerVatId = ByteArrayHelper.ToUlong(answerBytes, ref offset);


            len = ByteArrayHelper.ToUshort(answerBytes, ref offset);
            this.SmSeriesNr = ByteArrayHelper.ToString(answerBytes, len, ref offset);

            len = ByteArrayHelper.ToUshort(answerBytes, ref offset);
            this.CashRegisterRegistrationNo = ByteArrayHelper.ToString(answerBytes, len, ref offset);

            SmHardwareVersionId = ByteArrayHelper.ToUint(answerBytes, ref offset);
        }
    }
}
