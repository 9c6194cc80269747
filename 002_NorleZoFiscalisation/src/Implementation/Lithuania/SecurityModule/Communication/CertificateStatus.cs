/*
 * Decodes one little-endian 16-bit status word from a response buffer into flags for each
 * certificate. Parse reads the word and advances the caller's offset. It then walks one bit index
 * through the word: DecodeStatusFromBits takes three bits per certificate, and GetBinaryFlag tests
 * a single bit. Bits 0-2 give IekaSmRoot, 3-5 Partner, 6-8 SecurityModule, 9-11 IEkaDataRoot,
 * 12-14 IEkaSignature and bit 15 IsActive.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;
using System;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication
{
    class CertificateStatus
    {
        public CertificateStatusCode IekaSmRoot { get; set; }
        public CertificateStatusCode Partner { get; set; }
        public CertificateStatusCode SecurityModule { get; set; }
        public CertificateStatusCode IEkaDataRoot { get; set; }
        public CertificateStatusCode IEkaSignature { get; set; }
        public bool IsActive { get; set; }

        public static CertificateStatus Parse(byte[] certStatusBytes, ref uint offset)
        {
            var statusFlags = ByteArrayHelper.ToUshort(certStatusBytes, ref offset, useLittleEndian: true);

            var result = new CertificateStatus();

            // Shared cursor: each decode call advances it by three, so the order of the
            // assignments below fixes which bits belong to which certificate. By the IsActive read
            // it has reached 15.
            byte index = 0;
            result.IekaSmRoot = DecodeStatusFromBits(statusFlags, ref index);
            result.Partner = DecodeStatusFromBits(statusFlags, ref index);
            result.SecurityModule = DecodeStatusFromBits(statusFlags, ref index);
            result.IEkaDataRoot = DecodeStatusFromBits(statusFlags, ref index);
            result.IEkaSignature = DecodeStatusFromBits(statusFlags, ref index);
            result.IsActive = GetBinaryFlag(statusFlags, index);

            return result;
        }

        /// <summary>
        /// Within each triple the lowest bit is WillExpireSoon, the next is Exists and the top is
        /// Valid. For example, with bits 4 and 5 set (0x0030), the second call returns Partner =
        /// Exists | Valid.
        /// </summary>
        private static CertificateStatusCode DecodeStatusFromBits(ushort statusFlags, ref byte startBitIndex)
        {
            var resultStatus = CertificateStatusCode.Unknown;

            if (GetBinaryFlag(statusFlags, startBitIndex++))
            {
                //expires soon
                resultStatus |= CertificateStatusCode.WillExpireSoon;
            }
            if (GetBinaryFlag(statusFlags, startBitIndex++))
            {
                //exists
                resultStatus |= CertificateStatusCode.Exists;
            }
            if (GetBinaryFlag(statusFlags, startBitIndex++))
            {
                //valid
                resultStatus |= CertificateStatusCode.Valid;
            }

            return resultStatus;
        }

        private static bool GetBinaryFlag(ushort flagHolder, byte index)
        {
            // Indexes above 15 throw, because a ushort holds only bits 0-15.
            if (index < 0 || index > 15)
            {
                throw new ArgumentOutOfRangeException(nameof(index), "must be 0-15");
            }

            var mask = 1 << index;

            return (flagHolder & mask) != 0;
        }
    }
}
