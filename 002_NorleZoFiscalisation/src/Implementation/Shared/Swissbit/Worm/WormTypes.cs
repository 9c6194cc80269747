namespace NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm
{
    // Types of the Swissbit WORM storage (PS-WORM SDK) that the WORM classes use. Only the members the
    // code names are declared; the SDK's numeric codes are not available here, so only NoError (0)
    // carries a known value.

    /// <summary>
    /// Result code of a WORM SDK call.
    /// </summary>
    public enum WormError
    {
        NoError = 0,
        WORM_UNKNOWN_RESULT_CODE = -1
    }

    /// <summary>
    /// Type of a symmetric (CBC-MAC) key.
    /// </summary>
    public enum WormSymKeyType
    {
        Aes128
    }

    /// <summary>
    /// Type of the public key that encrypts a key activation.
    /// </summary>
    public enum WormPubKeyType
    {
    }

    /// <summary>
    /// Type of the signature of stored transactions.
    /// </summary>
    public enum WormSignatureType
    {
    }

    /// <summary>
    /// Card blocking state in the status block (byte 57).
    /// </summary>
    public enum CardStateProtectionFlag : byte
    {
        None = 0,
        Mandatory = 1
    }

    /// <summary>
    /// Status block of a WORM device.
    /// </summary>
    public interface IWormStatus
    {
    }

    /// <summary>
    /// A WORM device: its size, reading and writing its blocks, fusing.
    /// </summary>
    public interface IWormHardware
    {
        uint WormSize { get; }

        uint CurrentSize { get; }

        bool IsCardFused { get; }

        bool Fuse();

        bool RefreshStatus();

        bool WriteToDevice(string data);

        string ReadDataFromDevice(int index, out int nextDataIndex);

        (byte[]? commandResponse, string? dataResponse) ReadDataOrCommandFromDevice(int startIndex, out int nextIndex);
    }
}

namespace NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.WormHelpers
{
    /// <summary>
    /// Kind of a block on the WORM device.
    /// </summary>
    public enum BlockType
    {
        Unknown,
        DataBlock,
        CommandResponseBlock
    }
}

namespace NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.DLLUsage
{
    /// <summary>
    /// Calls of the WORM SDK (see <see cref="WormApi"/>).
    /// </summary>
    public interface IWormApi
    {
    }
}
