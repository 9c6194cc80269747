using System;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.DLLUsage;

namespace NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.Status
{
    /// <summary>
    /// WormStatus holds the status and security information of a WORM device.
    /// </summary>
    public class WormStatus : ByteArrayConverterBase, IWormStatus
    {
        /// <summary>
        /// Size of one WORM block in bytes; the same 512 is also written directly in several
        /// calculations.
        /// </summary>
        public const int DataBlockSize = 512;

        /// <summary>
        /// Constructor: Receives at least 56 bytes of status data, i.e., the contents of WORMINFO.DAT.
        /// </summary>
        public WormStatus(byte[] statusBytes) : base(statusBytes)
        {
            // Ensure that the expected number of bytes has been read.
            ValidateStatusBytes(statusBytes);
        }

        /// <summary>
        /// WORM size of the card:
        /// <para>0 ... 0xFFFFFFFF</para>
        /// </summary>
        public uint WormSize
        {
            // Status fields are read at fixed offsets; the false flag is passed the same way for
            // every 32-bit field here.
            get { return GetIntFromByteArray(20, false); }
        }

        /// <summary>
        /// Number of WORM blocks already in use on the card with WORM:
        /// <para>0 ... WormSize</para>
        /// </summary>
        public uint CurrentSize
        {
            get { return GetIntFromByteArray(24, false); }
        }

        /// <summary>
        /// Security settings of the card's WORM.
        /// </summary>
        public byte WormSecurity
        {
            // Security bit field; the Is... properties below test single bits of this byte.
            get { return ByteArray[28]; }
        }

        /// <summary>
        /// Number of usable (readable) WORM blocks.
        /// </summary>
        public uint ReadableWormBlocks
        {
            get { return GetIntFromByteArray(32, false); }
        }

        /// <summary>
        /// Version information of the firmware on the card.
        /// </summary>
        public uint FirmwareVersion
        {
            get { return GetIntFromByteArray(36, false); }
        }

        /// <summary>
        /// Byte 55 is the last byte that the 56-byte minimum guarantees.
        /// </summary>
        public byte CustomizationState
        {
            get { return ByteArray[55]; }
        }

        /// <summary>
        /// Indicates whether WORM storage is open for use.
        /// </summary>
        public bool IsWormStoreOpen
        {
            get { return (WormSecurity & 0x01) != 0; }
        }

        /// <summary>
        /// Indicates whether CBC-AES-MAC protection is enabled on the card.
        /// </summary>
        public bool IsCbcMacTransactionProtected
        {
            get { return (WormSecurity & 0x02) != 0; }
        }

        /// <summary>
        /// Indicates whether RFU bit is set on the card.
        /// </summary>
        public bool IsRfuBitSet
        {
            get { return (WormSecurity & 0x04) != 0; }
        }

        /// <summary>
        /// Indicates whether transaction hashing protection is enabled on the card.
        /// </summary>
        public bool IsTransactionHashingProtected
        {
            get { return (WormSecurity & 0x08) != 0; }
        }

        /// <summary>
        /// Indicates whether transaction signing is enabled on the card.
        /// </summary>
        public bool IsTransactionSigningEnabled
        {
            get { return (WormSecurity & 0x10) != 0; }
        }

        /// <summary>
        /// Indicates whether the card is fused.
        /// </summary>
        public bool IsCardFused
        {
            get { return (WormSecurity & 0x80) != 0; }
        }

        /// <summary>
        /// Card blocking status.
        /// </summary>
        public CardStateProtectionFlag CardStateProtection
        {
            // Byte 57 lies past the 56-byte minimum, so a 56- or 57-byte status reads as the
            // default flag; RefreshStatus() with no arguments always supplies 512 bytes.
            get { return ByteArray.Length > 57 ? (CardStateProtectionFlag)ByteArray[57] : default(CardStateProtectionFlag); }
        }

        /// <summary>
        /// Indicates whether the card is hard locked.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                // Only the Mandatory state counts as locked; every other value of this flag reads
                // as not locked.
                return CardStateProtection == CardStateProtectionFlag.Mandatory;
            }
        }

        /// <summary>
        /// PIN retry counter.
        /// </summary>
        public byte PinRetryCount
        {
            get { return ByteArray[46]; }
        }

        /// <summary>
        /// Calculates the number of remaining WORM blocks.
        /// </summary>
        public uint RemainingBlocks
        {
            // Unsigned subtraction: a CurrentSize above WormSize wraps round to a huge value and
            // does not throw.
            get { return WormSize - CurrentSize; }
        }

        /// <summary>
        /// Calculates the remaining space in bytes (512 bytes per block).
        /// </summary>
        public ulong RemainingSpaceInBytes
        {
            // Computed in 64 bits, so every 32-bit block count fits.
            get { return (ulong)RemainingBlocks * DataBlockSize; }
        }

        /// <summary>
        /// Returns the length field size (2 or 4 bytes) for storing payload length.
        /// </summary>
        public int PayloadLengthFieldSize
        {
            // Any non-zero byte 29 selects a 4-byte length field; only zero selects 2 bytes.
            get { return (ByteArray[29] != 0) ? 4 : 2; }
        }

        /// <summary>
        /// Refreshes the status of the WORM device with a new set of at least 56 bytes.
        /// </summary>
        /// <param name="statusBytes">New array of at least 56 bytes representing the WORMINFO.DAT content.</param>
        /// <exception cref="ArgumentNullException">Thrown if statusBytes is null.</exception>
        /// <exception cref="ArgumentException">Thrown if statusBytes is shorter than 56 bytes.</exception>
        public void RefreshStatus(byte[] statusBytes)
        {
            ValidateStatusBytes(statusBytes);

            // Create a new internal buffer to keep the encapsulation of the byte array.
            ByteArray = new byte[statusBytes.Length];
            Buffer.BlockCopy(statusBytes, 0, ByteArray, 0, statusBytes.Length);
        }

        /// <summary>
        /// Returns a string representation of the WORM device status.
        /// </summary>
        public override string ToString()
        {
            return
                $"WORM Size: {WormSize} blocks, Current Size: {CurrentSize} blocks, " +
                $"WORM Security: 0x{WormSecurity:X2} [Open:{IsWormStoreOpen}, CBC-MAC:{IsCbcMacTransactionProtected}, RFU:{IsRfuBitSet}, Hashing:{IsTransactionHashingProtected}, Signing:{IsTransactionSigningEnabled}, Fused:{IsCardFused}], " +
                $"Readable WORM Blocks: {ReadableWormBlocks}, FW Version: 0x{FirmwareVersion:X8}, Customization State: {CustomizationState}";
        }

        /// <summary>
        /// Only null and length are checked; the byte contents are not validated.
        /// </summary>
        private void ValidateStatusBytes(byte[] statusBytes)
        {
            if (statusBytes == null)
            {
                throw new ArgumentNullException(nameof(statusBytes));
            }

            if (statusBytes.Length < 56)
            {
                throw new ArgumentException("WORMINFO.DAT must be at least 56 bytes.");
            }
        }
    }
}
