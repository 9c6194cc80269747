/*
 * Static helpers for reaching a WORM card through its files: finding the drive that holds both the
 * communication and the info file, building those file paths, turning a key string into 16 key
 * bytes, computing an AES CBC-MAC, and splitting a payload into 512-byte blocks with a big-endian
 * length prefix and an optional 16-byte MAC. The helpers keep no shared state, so they can be
 * called in any order. For a fused card, WriteToDevice MACs the 4-byte length plus the data,
 * passes the MAC here to build the blocks, and writes them one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm
{
    internal class WormUtilities
    {
        /// <summary>
        /// The data is zero-padded to a multiple of 16, the whole buffer is encrypted in CBC mode,
        /// and the last ciphertext block is returned as the MAC. For example, 20 bytes become two
        /// blocks (32 bytes), and the MAC is ciphertext bytes 16 to 31.
        /// </summary>
        public static byte[] CalculateAesCbcMac(byte[] data, string aesKey)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            var key = GetKey(aesKey);

            using var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            // Padding is turned off because the zero padding is done by hand below; built-in
            // padding would add bytes and change the last block.
            aes.Padding = PaddingMode.None;
            aes.Key = key;
            // A fixed zero IV makes the MAC depend only on the key and the data, as CBC-MAC needs.
            aes.IV = new byte[16];

            const int BlockSize = 16;
            int totalBlocks = (data.Length + BlockSize - 1) / BlockSize;
            int totalDataLength = totalBlocks * BlockSize;
            var paddedData = new byte[totalDataLength];
            Array.Copy(data, paddedData, data.Length);

            using var cTransform = aes.CreateEncryptor();
            var encryptedData = cTransform.TransformFinalBlock(paddedData, 0, paddedData.Length);

            // Take the last 16 bytes for CBC-MAC
            var cbcMac = new byte[BlockSize];
            Array.Copy(encryptedData, encryptedData.Length - BlockSize, cbcMac, 0, BlockSize);
            return cbcMac;
        }

        /// <summary>
        /// ASCII gives one byte per character, so the key must be exactly 16 characters. Any
        /// non-ASCII character is replaced by a single '?' byte, so the length check still passes.
        /// </summary>
        public static byte[] GetKey(string aesKey)
        {
            var keyBytes = System.Text.Encoding.ASCII.GetBytes(aesKey);
            if (keyBytes.Length != 16)
            {
                throw new ArgumentException("Key must be 16 bytes long.");
            }

            return keyBytes;
        }


        /// <summary>
        /// Locates the local WORM storage system as the first removable, fixed or unknown drive
        /// on which WORMCOMM.DAT and WORMINFO.DAT exist.
        /// </summary>
        public static DriveInfo? GetLocalWormSystem()
        {
            var drives = DriveInfo.GetDrives();
            // Drives are checked in the order GetDrives returns them, and the first drive holding
            // both files wins.
            foreach (var drive in drives.Where(w => w.DriveType == DriveType.Removable || w.DriveType == DriveType.Fixed || w.DriveType == DriveType.Unknown))
            {
                var commFile = Path.Combine(drive.RootDirectory.FullName, WormConstants.WormCommFileName);
                var statusFile = Path.Combine(drive.RootDirectory.FullName, WormConstants.WormInfoFileName);

                if (File.Exists(commFile) && File.Exists(statusFile))
                {
                    return drive;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the path at which the card is mounted in the file system.
        /// </summary>
        public static string? GetMountPoint(DriveInfo drive)
        {
            if (drive == null)
                throw new ArgumentNullException(nameof(drive));

            var rootDir = drive.RootDirectory.FullName;

            // On Windows only the drive letter is returned, so "E:\" becomes "E". A root shorter
            // than two characters is returned unchanged.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                if (string.IsNullOrEmpty(rootDir) || rootDir.Length < 2)
                    return rootDir;
                return rootDir.Substring(0, 1);
            }
            else
            {
                // On other systems the trailing separator is trimmed, so "/media/card/" becomes
                // "/media/card".
                return rootDir?.TrimEnd(Path.DirectorySeparatorChar);
            }
        }

        /// <summary>
        /// Returns the path of the communication file on the specified drive.
        /// </summary>
        public static string? GetCommunicationFilePath(DriveInfo drive)
        {
            if (drive == null)
                throw new ArgumentNullException(nameof(drive));

            return Path.Combine(drive.RootDirectory.FullName, WormConstants.WormCommFileName);
        }

        /// <summary>
        /// Returns the path of the status file on the specified drive.
        /// </summary>
        public static string? GetStatusFilePath(DriveInfo drive)
        {
            if (drive == null)
                throw new ArgumentNullException(nameof(drive));

            return Path.Combine(drive.RootDirectory.FullName, WormConstants.WormInfoFileName);
        }

        public static List<byte[]> GenerateWormPayloadBlocks(
            byte[] payload,
            byte[]? cbcMac,
            int payloadLengthFieldSize)
        {
            if (payload == null) throw new ArgumentNullException(nameof(payload));
            if (payloadLengthFieldSize != 2 && payloadLengthFieldSize != 4)
                throw new ArgumentOutOfRangeException(
                    nameof(payloadLengthFieldSize),
                    "Length field must be 2 or 4 bytes.");

            // A MAC of any length other than 16 is ignored, and the blocks are then built without
            // protection.
            bool isProtected = cbcMac != null && cbcMac.Length == 16;
            int lenFieldSize = payloadLengthFieldSize;
            // With a 4-byte length field and a MAC, one block holds 512 - 4 - 16 = 492 payload
            // bytes.
            int firstBlockCapacity = WormConstants.DataBlockSize - lenFieldSize - (isProtected ? 16 : 0);

            var blocks = new List<byte[]>();

            if (payload.Length <= firstBlockCapacity)
            {
                var singleBlock = new byte[WormConstants.DataBlockSize];
                // The length is written big-endian. The 2-byte form keeps only the low 16 bits of
                // the length.
                byte[] lengthBytes = payloadLengthFieldSize == 2
                    ? BitConverter.GetBytes((ushort)payload.Length)
                    : BitConverter.GetBytes((uint)payload.Length);
                if (BitConverter.IsLittleEndian) Array.Reverse(lengthBytes);
                Array.Copy(lengthBytes, 0, singleBlock, 0, payloadLengthFieldSize);
                Array.Copy(payload, 0, singleBlock, lenFieldSize, payload.Length);
                if (isProtected)
                    Array.Copy(cbcMac!, 0, singleBlock, lenFieldSize + payload.Length, 16);
                blocks.Add(singleBlock);
                return blocks;
            }

            int remainingData = payload.Length;
            int offset = 0;
            // In the multi-block case the first block carries no MAC, so it takes up to 508
            // payload bytes after a 4-byte length field.
            int available = WormConstants.DataBlockSize - lenFieldSize;
            var firstBlock = new byte[WormConstants.DataBlockSize];
            byte[] lenBytes = payloadLengthFieldSize == 2
                ? BitConverter.GetBytes((ushort)payload.Length)
                : BitConverter.GetBytes((uint)payload.Length);
            if (BitConverter.IsLittleEndian) Array.Reverse(lenBytes);
            Array.Copy(lenBytes, 0, firstBlock, 0, payloadLengthFieldSize);
            int chunk = Math.Min(available, remainingData);
            Array.Copy(payload, offset, firstBlock, lenFieldSize, chunk);
            blocks.Add(firstBlock);
            offset += chunk;
            remainingData -= chunk;
            // The MAC space is reserved only in the last block. For example, with a 1000-byte
            // protected payload, the first block takes 508 bytes, leaving 492. Since 492 is not
            // greater than 496, there are no continuation blocks, and the last block holds the 492
            // bytes followed by the MAC.
            int availablePerBlock = WormConstants.DataBlockSize - (isProtected ? 16 : 0);
            while (remainingData > availablePerBlock)
            {
                var continuationBlock = new byte[WormConstants.DataBlockSize];
                chunk = Math.Min(WormConstants.DataBlockSize, remainingData);
                Array.Copy(payload, offset, continuationBlock, 0, chunk);
                blocks.Add(continuationBlock);
                offset += chunk;
                remainingData -= chunk;
            }

            var lastBlock = new byte[WormConstants.DataBlockSize];
            chunk = Math.Min(availablePerBlock, remainingData);
            Array.Copy(payload, offset, lastBlock, 0, chunk);
            if (isProtected)
                Array.Copy(cbcMac!, 0, lastBlock, chunk, 16);
            blocks.Add(lastBlock);

            return blocks;
        }

        /// <summary>
        /// Pads the data up to the next multiple of blockSize. For example, 20 bytes with a block
        /// size of 16 become 32 bytes. An exact multiple keeps its length, and empty data stays
        /// empty.
        /// </summary>
        public static byte[] PadDataWithZeroes(byte[] data, int blockSize)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (blockSize <= 0) throw new ArgumentOutOfRangeException(nameof(blockSize), "Block size must be positive.");

            int paddedLength = ((data.Length + blockSize - 1) / blockSize) * blockSize;
            var paddedData = new byte[paddedLength];
            Array.Copy(data, paddedData, data.Length);
            return paddedData;
        }
    }
}
