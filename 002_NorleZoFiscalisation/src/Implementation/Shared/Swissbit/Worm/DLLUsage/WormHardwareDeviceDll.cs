/*
 * Reads and writes records on a locally found WORM device through WormApi, using the status values
 * WormSize, CurrentSize, DataBlockSize and IsCardFused kept by the WormStatus base and updated by
 * RefreshStatus. Each data record is a 4-byte big-endian length followed by UTF-8 bytes and spans
 * whole blocks. A first block whose length field is zero or negative is treated as a command
 * response. Callers walk the device from a record start with ReadDataOrCommandFromDevice, feeding
 * each returned next index into the following call.
 */
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.Status;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.WormHelpers;
using System;
using System.Linq;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.DLLUsage;

public class WormHardwareDeviceDll : WormStatus, IWormHardware, IWormStatus
{
    private readonly string _aesKey;
    private readonly WormApi _wormApi;

    /// <param name="statusBytes">The operating system's cached representation of the current status (must be 65 bytes long)</param>
    /// <exception cref="System.InvalidOperationException"></exception>
    public WormHardwareDeviceDll(string? aesKey = null, byte[]? statusBytes = null) : base(statusBytes ?? new byte[65])
    {
        // A null or empty key falls back to a built-in default. The chosen key is used by both
        // Fuse and the CBC-MAC in WriteToDevice, so the two must agree.
        if(String.IsNullOrEmpty(aesKey)) 
        {
            this._aesKey = "SwissbitSwissbit";
        }
        else
        {
            this._aesKey = aesKey;
        }
        var wormDrive = WormUtilities.GetLocalWormSystem();
        // Construction fails with InvalidOperationException when no WORM drive is found, so every
        // instance has a WormApi.
        if (wormDrive == null)
        {
            throw new InvalidOperationException("No WORM device found.");
        }
        var mountPoint = WormUtilities.GetMountPoint(wormDrive);
        this._wormApi = new WormApi(mountPoint);


    }

    public bool Fuse()
    {
        var key = WormUtilities.GetKey(_aesKey);
        var policyResult = _wormApi.PolicyEnableCbcMacKeyPlain(
            WormSymKeyType.Aes128,
            key,
            doFuse: true);
        return policyResult == WormError.NoError;
    }


    #region Overrides

    public int GetRemainingBlocks()
    {
        // Example: WormSize 1000 and CurrentSize 400 give 600 blocks; the values are as of the
        // last status refresh.
        return (int)(WormSize - CurrentSize);
    }

    public long GetRemainingSpace()
    {
        // The count is widened to long before multiplying, so a large block count times
        // DataBlockSize does not overflow int.
        return (long)GetRemainingBlocks() * DataBlockSize;
    }

    public string GetVersion()
    {
        return _wormApi.GetVersion();
    }

    public string ReadDataFromDevice(int index, out int nextDataIndex) 
    {
        // A first one-block read yields the length prefix, which is needed to size the full read.
        var result = _wormApi.DataRead((uint)index, 1, out byte[] data);
        if(result != WormError.NoError || data == null || data.Length < 4)
        {
            nextDataIndex = -1;
            return null;
        }

        byte[] lengthBytes = new byte[4];
        Buffer.BlockCopy(data, 0, lengthBytes, 0, 4);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(lengthBytes);
        }
        var length = BitConverter.ToInt32(lengthBytes, 0);

        // A zero or negative length marks a command-response block, not data, so the caller gets
        // null and -1.
        if (length <= 0)
        {
            nextDataIndex = -1;
            return null;
        }

        // Calculate required blocks including the 4-byte length prefix.
        int totalSize = 4 + length;
        // Ceiling division: if DataBlockSize is 512, a 1000-byte record needs (1004 + 511) / 512 =
        // 2 blocks, and the next record starts at index + 2.
        int blocksNeeded = (totalSize + DataBlockSize - 1) / DataBlockSize;
        result = _wormApi.DataRead((uint)index, (uint)blocksNeeded, out data);
        if (result != WormError.NoError || data == null || data.Length < 4)
        {
            nextDataIndex = -1;
            return null;
        }

        nextDataIndex = index + blocksNeeded;

        // A short read resets the next index that was just set, so every failure reports null with
        // -1.
        if (data.Length < 4 + length)
        {
            nextDataIndex = -1;
            return null;
        }

        // Copy only the actual data bytes (skipping the 4-byte prefix).
        byte[] result_data = new byte[length];
        Buffer.BlockCopy(data, 4, result_data, 0, length);

        // Convert the bytes to a UTF8 string.
        return Encoding.UTF8.GetString(result_data);
    }

    public bool RefreshStatus() 
    {
        var result = this._wormApi.DataReadStatus(out var currentStatus);
        if(result == WormError.NoError && currentStatus != null)
        {
            RefreshStatus(currentStatus);
            return true;
        }
        return false;
    }


    public bool WriteToDevice(string data)
    {
        // Refreshing first makes IsCardFused current; if the status read fails, nothing is
        // written.
        if(!RefreshStatus())
        {
            return false;
        }

        var bytes = Encoding.UTF8.GetBytes(data);
        var length = bytes.Length;
        var lengthBytes = BitConverter.GetBytes(length);
        // The bytes are reversed on little-endian hosts to give big-endian order, e.g. length 300
        // becomes 00 00 01 2C, which is what ReadDataFromDevice and GetBlockType decode.
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(lengthBytes);
        }

        // Create the block data: 4-byte length prefix + data
        var blockData = new byte[4 + bytes.Length];
        Buffer.BlockCopy(lengthBytes, 0, blockData, 0, 4);
        Buffer.BlockCopy(bytes, 0, blockData, 4, bytes.Length);

        // calculate CBC-MAC if the device is fused
        byte[] cbcMac = null;
        // The MAC is computed over the length-prefixed buffer with the key given to Fuse; unfused
        // devices get a null MAC.
        if (IsCardFused)
        {
            cbcMac = WormUtilities.CalculateAesCbcMac(blockData, this._aesKey);
        }


        // Send data to device
        var result = _wormApi.DataTransact(bytes, out var receipt, cbcMac);
        
        return result == WormError.NoError;
    }

    public BlockType GetBlockType(int index)
    {
        // Indices at or past CurrentSize, as of the last status refresh, throw instead of being
        // read.
        if (index >= CurrentSize)
        {
            throw new ArgumentOutOfRangeException(nameof(index), "Index is out of range of current size.");
        }

        // Read the block.
        var result = this._wormApi.DataRead((uint)index, 1, out byte[]? data);
        if (result != WormError.NoError || data == null || data.Length < 4)
        {
            return BlockType.Unknown;
        }

        // Extract 4-byte length prefix (big-endian).
        byte[] lengthBytes = new byte[4];
        Buffer.BlockCopy(data, 0, lengthBytes, 0, 4);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(lengthBytes);
        }
        int length = BitConverter.ToInt32(lengthBytes, 0);

        // Only the first block of a record carries a length, so on a later block of a data record
        // this decides the type from whatever bytes that block holds.
        if(length <= 0)
        {
            return BlockType.CommandResponseBlock;
        }

        return BlockType.DataBlock;
    }

    public byte[]? ReadCommandResponseFromDevice(int index)
    {
        // Check if the index is within the current size.
        if (index >= CurrentSize)
        {
            throw new ArgumentOutOfRangeException(nameof(index), "Index is out of range of current size.");
        }

        // Read the block.
        var result = this._wormApi.DataRead((uint)index, 1, out byte[]? data);
        if (result != WormError.NoError || data == null || data.Length < 4)
        {
            return null;
        }
        return data;
    }

    public (byte[]? commandResponse, string? dataResponse) ReadDataOrCommandFromDevice(int startIndex, out int nextIndex)
    {
        var blockType = GetBlockType(startIndex);
        if (blockType == BlockType.DataBlock)
        {
            var dataResponse = ReadDataFromDevice(startIndex, out nextIndex);
            return (null, dataResponse);
        }
        else if (blockType == BlockType.CommandResponseBlock)
        {
            var commandResponse = ReadCommandResponseFromDevice(startIndex);
            nextIndex = startIndex + 1;
            return (commandResponse, null);
        }
        // An Unknown block, which comes from a failed read, gives (null, null) and -1, which ends
        // a walk; command responses always advance by exactly one block.
        nextIndex = -1;
        return (null, null);
    }

    #endregion
}
