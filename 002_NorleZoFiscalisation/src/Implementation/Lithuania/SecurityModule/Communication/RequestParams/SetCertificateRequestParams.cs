/*
 * Certificate payload: a type byte, a 16-bit length, then the certificate string.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams
{
    class SetCertificateRequestParams : RequestParamsBase
    {
        public byte CertificateType { get; set; }
        /// <summary>
        /// Counts string characters, not encoded bytes. A null Certificate gives 0, and lengths
        /// above 65535 wrap in the cast.
        /// </summary>
        public ushort CertificateLength => (ushort)(Certificate?.Length ?? 0);
        public string Certificate { get; set; }

        protected override void ToBytes(byte[] bytes, ref uint offset, bool calculateSizeOnly)
        {
            ByteArrayHelper.ToBytes(CertificateType, calculateSizeOnly, bytes, ref offset);
            ByteArrayHelper.ToBytes(CertificateLength, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(Certificate, calculateSizeOnly, bytes, ref offset);
        }
    }
}
