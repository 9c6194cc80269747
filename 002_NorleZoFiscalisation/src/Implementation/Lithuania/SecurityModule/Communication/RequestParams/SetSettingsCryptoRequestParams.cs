/*
 * Encrypted-settings payload: Format, then two length-prefixed blobs, the encrypted settings and
 * their signature, written in that order.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams
{
    class SetSettingsCryptoRequestParams : RequestParamsBase
    {
        public uint Format { get; set; }
        /// <summary>
        /// Length properties are set separately from their arrays. Each one is written as the
        /// prefix and is also used as the byte count for the blob that follows it.
        /// </summary>
        public ushort EncryptedSettingsLength { get; set; }
        public byte[] EncryptedSettings { get; set; }
        public ushort SettingsSignatureLength { get; set; }
        public byte[] SettingsSignature { get; set; }

        protected override void ToBytes(byte[] bytes, ref uint offset, bool calculateSizeOnly)
        {
            ByteArrayHelper.ToBytes(Format, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(EncryptedSettingsLength, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(EncryptedSettings, calculateSizeOnly, EncryptedSettingsLength, bytes, ref offset);
            ByteArrayHelper.ToBytes(SettingsSignatureLength, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(SettingsSignature, calculateSizeOnly, SettingsSignatureLength, bytes, ref offset);
        }
    }
}
