/*
 * Parses the device's 512-byte status block. Each property reads its field on demand at a fixed
 * offset through ByteArrayConverterBase helpers, so nothing is cached and every access decodes
 * again. Flag properties test single bits of the bytes at 28 and 32, and ToString combines serial,
 * initialization state and form factor.
 */
using System;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Status
{
    public class SwissbitStatus : ByteArrayConverterBase, ISwissbitStatus
    {
        #region Constructor
        public SwissbitStatus(byte[] statusBytes) : base(statusBytes)
        {
            // Enforces the size that every fixed offset below relies on; the furthest read, the
            // description, ends at byte 415.
            if (statusBytes.Length != 512)
                throw new ArgumentException("Command response must be of 512 bytes.");
        }
        #endregion

        #region Public properties
        public string FirmwareType { get => DecodeAscii(4, 4); }

        public uint FirmwareId { get => GetIntFromByteArray(4, true); }

        public uint TseCapacity { get => GetIntFromByteArray(20, false); }

        public uint TseCurrentSize { get => GetIntFromByteArray(24, false); }

        public byte TseSecurity { get => ByteArray.Skip(28).First(); }

        /// <summary>
        /// Byte 28 is tested by the masks 1, 2, 4 and 8, one for each of these four properties; for
        /// example, 0x06 makes only the 2 and 4 properties true.
        /// </summary>
        public bool TseSecurityValidTimeSet { get => (TseSecurity & 1) == 1; }

        public bool TseSecuritySelfTestPassed { get => (TseSecurity & 2) == 2; }

        public bool TseSecurityCtssInterfaceActive { get => (TseSecurity & 4) == 4; }

        public bool TseTsecurityExportAllowedIfCspTestFails { get => (TseSecurity & 8) == 8; }

        public TseInitializationState TseInitializationState { get => (TseInitializationState)ByteArray.Skip(29).First(); }

        /// <summary>
        /// True when byte 30 is zero; any other value reads as false.
        /// </summary>
        public bool DataImportInitialized { get => ByteArray.Skip(30).First() == 0; }

        public bool InitialPukChanged { get => (ByteArray.Skip(32).First() & 1) == 1; }

        public bool InitialAdminPinChanged { get => (ByteArray.Skip(32).First() & 2) == 2; }

        public bool InitialTimeAdminPinChanged { get => (ByteArray.Skip(32).First() & 4) == 4; }

        public uint TimeUntilNextSelftest { get => GetIntFromByteArray(36, false); }

        public uint StartedTransactions { get => GetIntFromByteArray(40, false); }

        public uint MaxStartedTransactions { get => GetIntFromByteArray(44, false); }

        public uint CreatedSignatures { get => GetIntFromByteArray(48, false); }

        public uint MaxSignatures { get => GetIntFromByteArray(52, false); }

        public uint RegisteredClients { get => GetIntFromByteArray(56, false); }

        public uint MaxRegisteredClients { get => GetIntFromByteArray(60, false); }

        public ulong CertificateExpirationDate { get => GetLongFromByteArray(64, false); }

        public DateTimeOffset CertificateExpirationDateTimeOffset { get => DateTimeOffset.FromUnixTimeSeconds(Convert.ToInt64(CertificateExpirationDate)); }

        public ulong TseExportSize { get => GetLongFromByteArray(72, false); }

        public Version TseHardwareVersion
        {
            // The major number comes from a two-byte field at 80, and minor and build from the
            // single bytes at 82 and 83.
            get => new Version(Convert.ToInt32(GetShortFromByteArray(80, false)), Convert.ToInt32(ByteArray.Skip(82).First()),
                Convert.ToInt32(ByteArray.Skip(83).First()));
        }

        public Version TseSoftwareVersion
        {
            get => new Version(Convert.ToInt32(GetShortFromByteArray(84, false)), Convert.ToInt32(ByteArray.Skip(86).First()),
                Convert.ToInt32(ByteArray.Skip(87).First()));
        }

        public string TseFormFactor { get => DecodeAscii(88, 4); }

        public uint MaxTimeSynchronizationDelay { get => GetIntFromByteArray(94, false); }

        public uint MaxUpdateDelay { get => GetIntFromByteArray(98, false); }

        public uint LastHeaderBlockIndex { get => GetIntFromByteArray(102, false); }

        /// <summary>
        /// Capped at 100, so the key read from offset 108 ends by byte 207.
        /// </summary>
        public ushort TsePublicKeyLength { get => GetShortFromByteArray(106, true) <= 100 ? GetShortFromByteArray(106, true) : (ushort)100; }

        public byte[] TsePublicKey
        {
            // Trailing zero bytes are stripped by reversing, skipping the leading zeros and
            // reversing back, so key bytes 04 AB 00 00 become 04 AB.
            get =>
                ByteArray.Skip(108).Take(TsePublicKeyLength).Reverse().SkipWhile(x => x == 0x00).Reverse().ToArray();
        }

        /// <summary>
        /// Lowercase hex with the dashes removed, so bytes 04 AB give the text 04ab.
        /// </summary>
        public string TsePublicKeyString { get => BitConverter.ToString(TsePublicKey, 0).Replace("-", string.Empty).ToLower(); }

        public string TseSerial
        {
            // The 32 serial bytes give a 64-character lowercase hex string. Code that compares
            // serials, such as the exception list in SwissbitHardwareDevice, must use that form.
            get => BitConverter.ToString(ByteArray.Skip(256).Take(32).ToArray()).Replace("-", string.Empty).ToLower();
        }

        public string TseDescription { get => DecodeAscii(288, 128); }

        /// <summary>
        /// Read from bytes 212 to 219, which lie after byte 207, where the capped public key ends.
        /// </summary>
        public string CspKeyReference { get => DecodeAscii(212, 8); }
        #endregion

        #region Override methods
        public override string ToString()
        {
            return $"{TseSerial}: {TseInitializationState} ({TseFormFactor})";
        }
        #endregion
    }
}
