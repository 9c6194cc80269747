using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.DLLUsage;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.Status;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.WormHelpers;

namespace NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.RawFileAccess
{
    /// <summary>
    /// Container for information about a WORM data file (WORMSTOx.dat).
    /// </summary>
    public class WormDataFileInfo
    {
        public string FilePath { get; }
        public int BlockCount { get; }
        public long FileSize { get; }

        public WormDataFileInfo(string filePath, int blockCount, long fileSize)
        {
            FilePath = filePath;
            BlockCount = blockCount;
            FileSize = fileSize;
        }
    }

    /// <summary>
    /// WormHardwareFile encapsulates access to the WORM device via its communication file (WORMCOMM.DAT)
    /// and status file (WORMINFO.DAT). In addition, the contents of the WORM data files (WORMSTOx.DAT) are
    /// aggregated at initialization to determine the available blocks and a mapping between global block
    /// indices and the corresponding file locations.
    /// </summary>
    public class WormHardwareDeviceFile : WormStatus, IWormHardware
    {
        /// <summary>
        /// Raw Windows FILE_FLAG_NO_BUFFERING value, which FileOptions does not name; with it,
        /// reads and writes go to the card rather than the OS cache.
        /// </summary>
        public const FileOptions FileFlagNoBuffering = (FileOptions)0x20000000;

        private string? _aesKey;

        // Paths of the status and communication files.
        private string? _statusFilePath;
        private string? _communicationFilePath;

        // List of WORM data files, sorted in the required order.
        // (E.g. first WORMSTOR.DAT, then WORMSTO1.DAT, WORMSTO2.DAT, ...)
        private IReadOnlyList<WormDataFileInfo>? _wormDataFiles;

        /// <summary>
        /// A 65-byte zero buffer stands in when no status is given, so WormSize is 0 until a status
        /// is read from the card.
        /// </summary>
        public WormHardwareDeviceFile(string? aesKey = null, byte[]? statusBytes = null) : base(statusBytes ?? new byte[65])
        {
            // When no key is given, a built-in 16-character default is used for MAC and fuse.
            _aesKey = aesKey ?? "SwissbitSwissbit";

            // Search for a local WORM device.
            DriveInfo? wormDrive = WormUtilities.GetLocalWormSystem();
            if (wormDrive == null)
            {
                throw new InvalidOperationException("No WORM device found.");
            }

            // Set the file paths.
            _statusFilePath = WormUtilities.GetStatusFilePath(wormDrive);
            _communicationFilePath = WormUtilities.GetCommunicationFilePath(wormDrive);


            // Scan the WORM directory for data files (wormstorage).
            _wormDataFiles = GetWormDataFiles(wormDrive.RootDirectory.FullName, DataBlockSize);

            // The block count of the data files must equal WormSize from the status, or block
            // indices would point to the wrong file.
            if (!CheckWormDataFilesMatchWormSize(_wormDataFiles, WormSize))
            {
                throw new InvalidOperationException("WORM data files do not match expected WORM size.");
            }
        }

        /// <summary>
        /// Performs the fuse of the WORM device by sending a constructed fuse block to the device.
        /// </summary>
        public bool Fuse()
        {
            if (_aesKey == null)
                throw new InvalidOperationException("AES key is not set.");

            // Convert the AES key into a byte array (must be 16 bytes).
            byte[] aesKeyBuffer = WormUtilities.GetKey(_aesKey);

            // Create a blank block (512 bytes)
            byte[] fuseBlock = new byte[DataBlockSize];

            // Define the fuse command header
            fuseBlock[0] = 0x00;
            fuseBlock[1] = 0x00;
            fuseBlock[2] = 0x00;
            // Header is followed by the 16-byte key at bytes 7 to 22 and the confirmation byte at
            // 23; the rest of the block stays zero.
            fuseBlock[3] = 0x14; // Total length 20 bytes
            fuseBlock[4] = 0x03; // Command code for fuse
            fuseBlock[5] = 0x00; // Subcode
            fuseBlock[6] = 0x01; // Additional parameter

            // Place the 16-byte AES key from byte position 7 onward.
            Buffer.BlockCopy(aesKeyBuffer, 0, fuseBlock, 7, 16);

            // Last byte 0x01 confirms the fuse.
            fuseBlock[23] = 0x01;

            // Send the fuse block to the device.
            this.Write(fuseBlock);

            // Receive the confirmation response (expected: FF 00 02 00).
            byte[] response = this._ReadResponseFromDevice();
            if (response != null && response.Length >= 4 &&
                response[0] == 0xFF && response[1] == 0x00 &&
                response[2] == 0x02 && response[3] == 0x00)
            {
                // Successful fuse: update the WORM device state.
                this.RefreshStatus();

                // Confirm the fuse via IsCardFused.
                if (this.IsCardFused)
                {
                    return true;
                }

                // The device acknowledged, but the status still does not show the card as fused.
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the number of available WORM blocks.
        /// </summary>
        public int GetRemainingBlocks()
        {
            // A CurrentSize above WormSize wraps in uint and the cast to int can yield a negative
            // value.
            return (int)(this.WormSize - this.CurrentSize);
        }

        /// <summary>
        /// Returns the remaining WORM space in bytes (512 bytes per block).
        /// </summary>
        public long GetRemainingSpace()
        {
            int blocks = this.GetRemainingBlocks();
            // Computed in long, so more than 4194303 remaining blocks do not overflow.
            return (long)blocks * DataBlockSize;
        }

        public string GetVersion()
        {
            return $"0x{this.FirmwareVersion:X8}";
        }

        /// <summary>
        /// Reads data from the WORM device at the specified block index and returns it as a string.
        /// </summary>
        /// <param name="index">The block index at which to read the data.</param>
        /// <param name="nextFileIndex">Output: Index of the next file or block.</param>
        /// <returns>String representation of the block data.</returns>
        public string ReadDataFromDevice(int index, out int nextFileIndex)
        {
            // Read the raw block as a byte array.
            byte[] blockData = this._ReadFromDevice(index, out nextFileIndex);
            // _ReadFromDevice never returns null and throws instead, so this branch only guards
            // the contract.
            if (blockData == null)
                return null;

            // Convert the byte array to a string using UTF-8 encoding.
            string blockString = Encoding.UTF8.GetString(blockData);

            // Trim padding (null characters).
            return blockString.TrimEnd('\0');
        }

        /// <summary>
        /// Updates the WORM status by reading 512 bytes from the WORMINFO.DAT file.
        /// </summary>
        public bool RefreshStatus()
        {
            if (string.IsNullOrEmpty(_statusFilePath) || !File.Exists(_statusFilePath))
            {
                throw new FileNotFoundException("Status file not found.", _statusFilePath);
            }

            // Reads one full block, since unbuffered Windows I/O needs sector-sized transfers; the
            // 512 bytes cover all status offsets.
            var buffer = new byte[DataBlockSize];
            int bytesRead;

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                var fileOptions = FileOptions.WriteThrough | FileFlagNoBuffering;
                using var fs = new FileStream(_statusFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, fileOptions);
                // bytesRead is not checked; a short read leaves zeros in the tail of the buffer.
                bytesRead = fs.Read(buffer, 0, DataBlockSize);
                fs.Flush();
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                using var fs = new FileStream(_statusFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.None);
                bytesRead = fs.Read(buffer, 0, DataBlockSize);
                fs.Flush();
            }
            else
            {
                throw new NotSupportedException("Os not supported.");
            }

            this.RefreshStatus(buffer);

            return true;
        }

        /// <summary>
        /// Writes a UTF-8 string as one WORM record and returns true only when the device answers
        /// with NoError.
        /// </summary>
        public bool WriteToDevice(string data)
        {
            // An empty string is rejected as well as null, with the same exception.
            if (string.IsNullOrEmpty(data))
                throw new ArgumentNullException(nameof(data));

            // Refresh the device status to ensure we know whether the card is fused.
            if (!this.RefreshStatus())
                throw new InvalidOperationException("Unable to read WORM status.");

            // Convert the input string to a UTF8 byte array.
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(data);

            // Define payload protection parameters.
            // payloadLengthFieldSize: 2 or 4 bytes for storing the data length
            int payloadLengthFieldSize = 4;

            // If the card is fused, compute the CBC-MAC; otherwise, null.
            byte[]? cbcMac = null;
            // The MAC is computed only for a fused card, because the fuse step is what places the
            // key on it.
            if (this.IsCardFused)
            {
                byte[] dataLengthByte = BitConverter.GetBytes((uint)dataBytes.Length);
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(dataLengthByte);

                // The MAC covers the big-endian length field followed by the payload, the same
                // bytes as the start of the record.
                byte[] toMac = new byte[payloadLengthFieldSize + dataBytes.Length];
                Array.Copy(dataLengthByte, 0, toMac, 0, payloadLengthFieldSize);
                Array.Copy(dataBytes, 0, toMac, payloadLengthFieldSize, dataBytes.Length);
                cbcMac = WormUtilities.CalculateAesCbcMac(toMac, _aesKey);
            }

            // Generate WORM payload blocks.
            var blocks = WormUtilities.GenerateWormPayloadBlocks(dataBytes, cbcMac, payloadLengthFieldSize);

            // Write each block to the device.
            foreach (var block in blocks)
            {
                // Blocks must go in order; a failure partway through leaves the earlier blocks
                // already written to write-once storage.
                this._WriteSingleBlockToDevice(block);
            }

            // Finally, read the response.
            var response = this._ReadResponseFromDevice();

            // The response is read as a big-endian 32-bit code; e.g. FF 00 02 00 becomes
            // 0xFF000200.
            return ConvertBytesToWormError(response) == WormError.NoError;
        }

        private void _WriteSingleBlockToDevice(byte[] fileOrCommand)
        {
            if (fileOrCommand == null)
                throw new ArgumentNullException(nameof(fileOrCommand));

            if (fileOrCommand.Length != DataBlockSize)
                throw new ArgumentException($"Data block must be exactly {DataBlockSize} bytes.", nameof(fileOrCommand));


            if (!IsOsSupported())
            {
                throw new NotSupportedException("OS not supported.");
            }

            const int delay = 100;
            const int maxAttemps = 4;
            // Up to four attempts, with waits of 0, 100 and 200 ms before the second, third and
            // fourth; the last failure is rethrown.
            for (int attempt = 0; attempt < maxAttemps; attempt++)
            {
                try
                {

                    this.Write(fileOrCommand);
                    break;
                }
                catch (Exception)
                {
                    if (attempt >= maxAttemps - 1)
                        throw;
                    else
                        Thread.Sleep(attempt * delay);
                }
            }
        }

        private byte[] _ReadResponseFromDevice()
        {
            // Check OS support.
            if (!IsOsSupported())
            {
                throw new NotSupportedException("OS not supported.");
            }


            // Refresh the device status to ensure we have updated status.
            if (!this.RefreshStatus())
            {
                throw new InvalidOperationException("Unable to read WORM status.");
            }

            for (int attempt = 0; attempt < 4; attempt++)
            {
                try
                {
                    return this.ReadWormCommResponse();
                }
                catch (Exception)
                {
                    if (attempt >= 3)
                        throw;
                    else
                        Thread.Sleep(attempt * 100);
                }
            }

            // Not reached, because the last attempt either returns or rethrows.
            throw new IOException("Failed to read from device after multiple attempts.");
        }

        /// <summary>
        /// Reads the first 4 bytes of the communication file, where the device puts its answer to
        /// the last command.
        /// </summary>
        private byte[] ReadWormCommResponse()
        {
            var fileOption = FileOptions.WriteThrough;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                fileOption |= FileFlagNoBuffering;
            }

            var buffer = new byte[DataBlockSize];
            // A new stream on each read, unbuffered on Windows, so the answer comes from the
            // device and not from a cache.
            using (var fs = new FileStream(_communicationFilePath!, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, fileOption))
            {
                fs.Seek(0, SeekOrigin.Begin);
                int bytesRead = fs.Read(buffer, 0, DataBlockSize);
                if (bytesRead < 4)
                {
                    throw new IOException($"Expected at least 4 bytes, but read {bytesRead} bytes from WORMCOMM.DAT.");
                }
                fs.Flush();
            }

            // Take the first 4 bytes of the 512-byte block as the response.
            var response = new byte[4];
            Array.Copy(buffer, 0, response, 0, 4);

            return response;
        }

        /// <summary>
        /// Reads a complete data block from the WORM device at the specified block index.
        /// The 4-byte length at the beginning is interpreted; the total data is the length plus the length field size
        /// and is rounded up to a multiple of 512 bytes. The subsequent blocks are read and then assembled.
        /// </summary>
        /// <param name="blockIndex">The block index (0-based) at which to read the data.</param>
        /// <returns>The complete data block as a byte array, containing the data after the 4-byte length field.</returns>
        /// <exception cref="NotSupportedException">Thrown if the operating system is not supported.</exception>
        /// <exception cref="InvalidOperationException">Thrown if the WORM status cannot be read.</exception>
        /// <exception cref="IOException">Thrown if reading the first block or a subsequent block fails.</exception>
        private byte[] _ReadFromDevice(int blockIndex, out int nextFileIndex)
        {
            nextFileIndex = -1;
            // Check if the OS is supported.
            if (!IsOsSupported())
            {
                throw new NotSupportedException("OS not supported.");
            }

            // Refresh WORM status.
            if (!this.RefreshStatus())
            {
                throw new InvalidOperationException("Unable to read WORM status.");
            }

            // Read the first block.
            byte[] firstBlock = this.Read(blockIndex);
            if (firstBlock == null || firstBlock.Length < 4)
            {
                throw new IOException("Failed to read the first block or block too small.");
            }

            // Interpret the first 4 bytes as the payload length (big endian).
            byte[] lengthBytes = new byte[4];
            Array.Copy(firstBlock, 0, lengthBytes, 0, 4);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(lengthBytes);
            }
            // The record length is read as big-endian with a 4-byte field, whatever
            // PayloadLengthFieldSize is.
            int totalDataLength = BitConverter.ToInt32(lengthBytes, 0);

            // Each block is 512 bytes.
            const int blockSize = DataBlockSize;
            // Negative lengths and those too large for one array are rejected before any buffer is
            // allocated.
            if (totalDataLength < 0 || totalDataLength > Array.MaxLength - blockSize - 4)
            {
                throw new IOException($"Invalid payload length {totalDataLength} in block {blockIndex}.");
            }

            // Calculate how many blocks are needed, including the 4-byte header.
            int blocksNeeded = (totalDataLength + 4 + blockSize - 1) / blockSize;
            // The long cast keeps the subtraction from wrapping.
            if (blocksNeeded > this.WormSize - (long)blockIndex)
            {
                throw new IOException("Attempt to read beyond WORM size.");
            }

            // Build a buffer to hold the complete data block (multiple of 512 bytes).
            byte[] fullData = new byte[blocksNeeded * blockSize];

            // Copy the first block.
            Array.Copy(firstBlock, 0, fullData, 0, blockSize);

            // Read the remaining blocks.
            for (int i = 1; i < blocksNeeded; i++)
            {
                int currentIndex = blockIndex + i;
                if (currentIndex >= this.WormSize)
                {
                    throw new IOException("Attempt to read beyond WORM size.");
                }
                byte[] blockData = this.Read(currentIndex);
                if (blockData == null || blockData.Length != blockSize)
                {
                    throw new IOException($"Failed to read block {currentIndex}.");
                }
                Array.Copy(blockData, 0, fullData, i * blockSize, blockSize);
            }

            // Index of the block right after this record, or -1 when the record reaches the end of
            // the WORM.
            nextFileIndex = blockIndex + blocksNeeded;
            if (nextFileIndex >= this.WormSize)
            {
                // If we've reached the end of the WORM device, set nextFileIndex to -1.
                nextFileIndex = -1;
            }

            // The data follows the 4-byte header.
            byte[] resultData = new byte[totalDataLength];
            // Any MAC stored after the payload stays in fullData and is not returned.
            Array.Copy(fullData, 4, resultData, 0, totalDataLength);

            return resultData;
        }

        /// <summary>
        /// Commands and data go to the communication file; the file is held exclusively and exactly
        /// one 512-byte block is written.
        /// </summary>
        private void Write(byte[] bytes)
        {
            var fileOptions = FileOptions.WriteThrough;
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                fileOptions |= FileFlagNoBuffering;
            }

            using var fs = new FileStream(_communicationFilePath!, FileMode.Open, FileAccess.Write, FileShare.None, 4096, fileOptions);
            // Always writes DataBlockSize bytes, so bytes must be at least 512 long.
            fs.Write(bytes, 0, DataBlockSize);
            fs.Flush();
        }

        /// <summary>
        /// Reads a block with the specified index from the WORM.
        /// </summary>
        private byte[] Read(int blockIndex)
        {
            // Only indices below WormSize from the last status read are accepted.
            if (blockIndex < 0 || blockIndex >= this.WormSize)
            {
                throw new ArgumentOutOfRangeException(nameof(blockIndex), "Block index is out of range.");
            }

            var (fileInfo, localBlockIndex) = GetWormDataFileForBlock(_wormDataFiles!, blockIndex);

            // E.g. local block 3 starts at byte 1536 of its file.
            long offset = localBlockIndex * 512L;
            var buffer = new byte[DataBlockSize];

            var fileOption = FileOptions.WriteThrough;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                fileOption |= FileFlagNoBuffering;
            }

            using (var fs = new FileStream(fileInfo.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, fileOption))
            {
                fs.Seek(offset, SeekOrigin.Begin);
                var bytesRead = fs.Read(buffer, 0, DataBlockSize);
                // A short read, such as at the end of a file, throws; a partly filled block is
                // never returned.
                if (bytesRead != DataBlockSize)
                {
                    throw new IOException($"Expected {DataBlockSize} bytes, but read {bytesRead} bytes.");
                }
                fs.Flush();
            }

            return buffer;
        }

        /// <summary>
        /// Scans the WORM drive directory for data files (WORMSTOR.DAT, WORMSTO1.DAT, WORMSTO2.DAT, WORMSTO3.DAT)
        /// and returns them in the required order with information about their block count and file size.
        /// </summary>
        /// <param name="wormDriveRoot">Root directory of the WORM device.</param>
        /// <param name="blockSize">Size of each block in bytes (typically 512).</param>
        /// <returns>Ordered list with information about the WORM data files.</returns>
        private static IReadOnlyList<WormDataFileInfo> GetWormDataFiles(string wormDriveRoot, int blockSize)
        {
            // Search for all files matching the pattern.
            var files = Directory.GetFiles(wormDriveRoot, WormConstants.WormDataFilePattern, SearchOption.TopDirectoryOnly);

            // Define an order key:
            // "WORMSTOR.DAT" => 0 (first)
            // "WORMSTO1.DAT" => 1, "WORMSTO2.DAT" => 2, etc.
            var ordered = files.OrderBy(f =>
            {
                string filename = Path.GetFileNameWithoutExtension(f);
                if (filename == "WORMSTOR")
                    return 0;
                if (filename.StartsWith("WORMSTO") && int.TryParse(filename.Substring(7), out int num))
                    return num;
                return int.MaxValue;
            }).ToList();

            var wormDataFiles = new List<WormDataFileInfo>();
            foreach (var file in ordered)
            {
                var fi = new FileInfo(file);
                // Calculate the number of blocks (512 bytes per block).
                int blockCount = (int)(fi.Length / blockSize);
                wormDataFiles.Add(new WormDataFileInfo(file, blockCount, fi.Length));
            }
            return wormDataFiles.AsReadOnly();
        }

        /// <summary>
        /// Checks whether the sum of the blocks of all found WORM data files exactly matches the
        /// expected WORM size from the status file.
        /// </summary>
        /// <param name="files">List of found WORM data files.</param>
        /// <param name="expectedWormSize">Expected WORM size (from WORMINFO.DAT).</param>
        /// <returns>true if the sum matches, otherwise false.</returns>
        private static bool CheckWormDataFilesMatchWormSize(IReadOnlyList<WormDataFileInfo> files, long expectedWormSize)
        {
            long totalBlocks = files.Sum(f => (long)f.BlockCount);
            return totalBlocks == expectedWormSize;
        }

        /// <summary>
        /// Determines the corresponding WORM data file and the local block index within that file
        /// for a given global block index.
        /// </summary>
        /// <param name="files">Ordered list of WORM data files.</param>
        /// <param name="blockIndex">Global block index.</param>
        /// <returns>Tuple: (WormDataFileInfo, local block index in the file).</returns>
        private static (WormDataFileInfo file, int localBlockIndex) GetWormDataFileForBlock(IReadOnlyList<WormDataFileInfo> files, int blockIndex)
        {
            int blocksSoFar = 0;
            foreach (var file in files)
            {
                if (blockIndex < blocksSoFar + file.BlockCount)
                {
                    int localIndex = blockIndex - blocksSoFar;
                    return (file, localIndex);
                }
                blocksSoFar += file.BlockCount;
            }
            throw new ArgumentOutOfRangeException(nameof(blockIndex), "Block index exceeds available WORM data blocks.");
        }

        /// <summary>
        /// Extracts the first 4 bytes of the given buffer, converts them into an integer (handling endianness)
        /// and interprets this as a WormError.
        /// </summary>
        /// <param name="buffer">The input buffer containing error code bytes.</param>
        /// <returns>
        /// A WormError value derived from the first 4 bytes of the buffer.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Thrown if the buffer is null or shorter than 4 bytes.
        /// </exception>
        private static WormError ConvertBytesToWormError(byte[] buffer)
        {
            if (buffer == null || buffer.Length < 4)
            {
                throw new ArgumentException("Buffer must be at least 4 bytes.", nameof(buffer));
            }

            // Extract the first 4 bytes.
            byte[] errorBytes = new byte[4];
            Array.Copy(buffer, 0, errorBytes, 0, 4);

            // Adjust for endianness.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(errorBytes);
            }

            // Convert the byte array into a 32-bit integer.
            int errorCode = BitConverter.ToInt32(errorBytes, 0);

            // Cast the integer to WormError.
            return (WormError)errorCode;
        }

        /// <summary>
        /// Helper method to check if the current OS is supported (Windows or Linux).
        /// </summary>
        private static bool IsOsSupported()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ||
                   RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
        }

        /// <summary>
        /// Tells command/response blocks, which start with two zero bytes, from data blocks.
        /// </summary>
        public BlockType GetBlockType(int index)
        {
            // Read the block.
            byte[] blockData = this.Read(index);
            if (blockData == null || blockData.Length < 2)
                return BlockType.Unknown;

            // If the first two bytes are 0x00, 0x00, we assume the block is a command block.
            if (blockData[0] == 0x00 && blockData[1] == 0x00)
                return BlockType.CommandResponseBlock;

            // Otherwise, it's a data block.
            return BlockType.DataBlock;
        }

        public byte[]? ReadCommandResponseFromDevice(int index)
        {
            // Read the raw block as a byte array.
            byte[] blockData = this.Read(index);
            // A block that does not start with two zero bytes gives null.
            if (blockData == null || blockData.Length < 7)
                return null;

            // Check if the first two bytes are 0x00, 0x00.
            if (!(blockData[0] == 0x00 && blockData[1] == 0x00))
                return null;

            return blockData;
        }

        /// <summary>
        /// Returns either the raw command block or the decoded data string, together with the index
        /// of the next record.
        /// </summary>
        public (byte[]? commandResponse, string? dataResponse) ReadDataOrCommandFromDevice(int startIndex, out int nextIndex)
        {
            // Read the raw block.
            var block = this.Read(startIndex);
            if (block == null || block.Length < 2)
            {
                nextIndex = -1;
                return (null, null); // neither command nor data
            }

            // Check if the first two bytes are 0x00, 0x00 => command block
            if (block[0] == 0x00 && block[1] == 0x00)
            {
                // It's a command block only contains 1 block
                nextIndex = startIndex + 1;
                return (block, null);
            }

            // Otherwise, it's presumably a data block
            var str = this.ReadDataFromDevice(startIndex, out nextIndex);
            return (null, str);
        }
    }
}
