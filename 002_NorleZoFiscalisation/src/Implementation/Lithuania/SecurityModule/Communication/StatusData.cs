/*
 * Reads the status block found in each response. It reads a length, the certificate status word
 * via CertificateStatus.Parse, a 16-bit general status, a cash-register status byte and four
 * 32-bit document counters, all multi-byte fields little-endian, advancing the caller's offset.
 * The setters are private, so Parse is the only way to fill these properties.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication
{
    class StatusData
    {
        public ushort Length { get; private set; }
        public CertificateStatus CertificateStatus { get; private set; }
        public GeneralStatusCode GeneralStatus { get; private set; }
        public CashRegisterStatusCode CashRegisterStatus { get; private set; }

        public uint GeneralDocumentsCount { get; private set; }
        public uint FiscalDocumentsCount { get; private set; }
        public uint NonFiscalDocumentsCount { get; private set; }
        public uint ZDocumentsCount { get; private set; }

        public static StatusData Parse(byte[] responseBytes, ref uint offset)
        {
            var data = new StatusData();

            // Stored only; the fields that follow are read at their fixed widths without
            // consulting it.
            data.Length = ByteArrayHelper.ToUshort(responseBytes, ref offset, useLittleEndian: true);
            data.CertificateStatus = CertificateStatus.Parse(responseBytes, ref offset);
            // Raw values are cast to the enums without range checks, so codes the enum does not
            // name are kept as plain numbers.
            data.GeneralStatus = (GeneralStatusCode)ByteArrayHelper.ToUshort(responseBytes, ref offset, useLittleEndian: true);
            data.CashRegisterStatus = (CashRegisterStatusCode)ByteArrayHelper.ToByte(responseBytes, ref offset);
            data.GeneralDocumentsCount = ByteArrayHelper.ToUint(responseBytes, ref offset, useLittleEndian: true);
            data.FiscalDocumentsCount = ByteArrayHelper.ToUint(responseBytes, ref offset, useLittleEndian: true);
            data.NonFiscalDocumentsCount = ByteArrayHelper.ToUint(responseBytes, ref offset, useLittleEndian: true);
            data.ZDocumentsCount = ByteArrayHelper.ToUint(responseBytes, ref offset, useLittleEndian: true);

            return data;
        }
    }
}
