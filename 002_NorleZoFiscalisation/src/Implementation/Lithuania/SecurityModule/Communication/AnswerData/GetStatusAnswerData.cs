using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData
{
    /// <summary>
    /// Reads the status reply body only when bytes follow the error code, so a failed reply without
    /// a body stops after the code. Per-period amounts are 32-bit, and the Gt totals are 64-bit.
    /// </summary>
    internal class GetStatusAnswerData : SimpleAnswerData
    {
        public uint PositiveAmount { get; set; }
        public uint VatPositiveAmount { get; set; }
        public uint NegativeAmount { get; set; }

        public ulong GtPositiveAmount { get; set; }
        public ulong GtVatPositiveAmount { get; set; }
        public ulong GtNegativeAmount { get; set; }

        public uint SmRegistrationNr { get; set; }

        public uint AvailableFiscalDocQuantity { get; set; }
        public uint AvailableNonFiscalDocQuantity { get; set; }
        public uint AvailableZReportDocumentQuantity { get; set; }
        public uint OfflineRemainingTime { get; set; }
        public MemoryStatusCode MemoryStatus { get; set; }

        public override void Parse(byte[] answerBytes, ref uint offset, ConditionalParsing conditionalParsing = null)
        {
            base.Parse(answerBytes, ref offset);

            // answerBytes is the whole reply: a refused reply without a body holds after its error
            // code only the status block (23 bytes), the protocol error and the CRC (28 bytes).
            if (Error != LithuaniaSecurityModuleErrorCode.OK && answerBytes.Length - offset <= 28)
                return;

            PositiveAmount      = ByteArrayHelper.ToUint(answerBytes, ref offset);
            VatPositiveAmount   = ByteArrayHelper.ToUint(answerBytes, ref offset);
            NegativeAmount      = ByteArrayHelper.ToUint(answerBytes, ref offset);

            // The Gt totals are read as ulong, eight bytes each. Reading them as uint would
            // misalign every field after them.
            GtPositiveAmount    = ByteArrayHelper.ToUlong(answerBytes, ref offset);
            GtVatPositiveAmount = ByteArrayHelper.ToUlong(answerBytes, ref offset);
            GtNegativeAmount    = ByteArrayHelper.ToUlong(answerBytes, ref offset);

            SmRegistrationNr    = ByteArrayHelper.ToUint(answerBytes, ref offset);

            AvailableFiscalDocQuantity      = ByteArrayHelper.ToUint(answerBytes, ref offset);
            AvailableNonFiscalDocQuantity   = ByteArrayHelper.ToUint(answerBytes, ref offset);
            AvailableZReportDocumentQuantity = ByteArrayHelper.ToUint(answerBytes, ref offset);

            OfflineRemainingTime = ByteArrayHelper.ToUint(answerBytes, ref offset);
            // MemoryStatus occupies a single byte, unlike the four-byte fields before it.
            MemoryStatus = (MemoryStatusCode)ByteArrayHelper.ToByte(answerBytes, ref offset);
        }
    }
}
