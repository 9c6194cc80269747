// Stands in for the framing of Lithuania's security module on its serial line, as the Lithuanian module's
// SecurityModule code writes requests (SmRequest) and reads answers (SmResponse, StatusData, the AnswerData classes):
//   request: 0xB1, length (u16), command, command number, timestamp (u32 seconds since 1970, the host's wall clock),
//            protocol error byte, parameters, CRC-32 (u32) over all bytes before it
//   answer:  header (2 bytes), protocol version, length (u16), command, command number, answer data (u32 error code
//            first), status block, protocol error byte, CRC-32 (u32)
// Every number is little-endian; the length counts the whole frame.
using System.Buffers.Binary;
using System.Text;

namespace LithuaniaSecurityModule;

/// <summary>
/// The command codes the module sends (the numbers of its CommandCode enum) that this stick answers.
/// </summary>
internal enum Command : byte
{
    GetStatus = 0x01,
    SignDocument = 0x02,
    GenerateSmrsaKeyPair = 0x04,
    GenerateSymmetricKey = 0x05,
    SetCertificate = 0x06,
    ActivateSmCertificate = 0x07,
    GetSettings = 0x08,
    GetSymmetricKey = 0x09,
    GetParam = 0x0B,
    GetCertificate = 0x0C,
    GetSettingsCrypto = 0x0D,
    SetSettingsCrypto = 0x0F,
    GetSerialNo = 0x11,
    SetSecurityModuleRegistrationNo = 0x15,
    SetSecurityModuleIdentificationNo = 0x16,
    SetOwnerCode = 0x17,
    SetTaxPayersId = 0x18,
    SetCashRegisterRegistrationNo = 0x19,
    SetCashRegisterRegistrationId = 0x1A,
    SetSecurityModuleIekaFirmwareVersionId = 0x1C,
    SetSecurityModuleIekaHardwareVersionId = 0x20,
    GetSecurityModuleIekaHardwareVersionId = 0x21,
    GetCustomMemory = 0x25,
    SetInitParam = 0x27,
}

/// <summary>
/// The error codes this stick answers with (the numbers of the module's LithuaniaSecurityModuleErrorCode).
/// </summary>
internal enum ErrorCode : uint
{
    OK = 0x0,
    Crc = 0x1,
    BadParameter = 0x3,
    UnknownCommand = 0xB,
    CommandFieldTooShort = 0xC,
    InternalError = 0xD,
    KeyNotGeneratedOrLoaded = 0x20,
    KeyChangeAndZConflict = 0x27,
    KeySmNotExists = 0x28,
    EncryptFailed = 0x30,
    DecryptFailed = 0x31,
    HashVerifyFailed = 0x34,
    CsrFailed = 0x36,
    UnknownParamId = 0x41,
    InvalidParamValue = 0x43,
    ParamReadOnly = 0x45,
    DerDecodeFail = 0x53,
    CertNotAvailable = 0x61,
    CertInvalidTime = 0x62,
    CertInvalidType = 0x63,
    CertInvalidBody = 0x64,
    CertVmiNotAvailable = 0x65,
    CertNotTrusted = 0x66,
    CertPubKeyDoNotMatch = 0x67,
    InvalidDocType = 0x70,
    InvalidGeneralDocNr = 0x71,
    InvalidFiscalDocNr = 0x72,
    InvalidNonFiscalDocNr = 0x73,
    InvalidZDocNr = 0x74,
    InvalidDocTime = 0x75,
    InvalidCashRegNr = 0x79,
    InvalidVatId = 0x7A,
    InvalidCashRegStatus = 0x7B,
    FirstMustBeZ = 0x7C,
    OfflineDocLimit = 0x7E,
    SmNotActive = 0x82,
}

/// <summary>
/// The stick refuses the command: the answer carries the code (and the command's answer fields empty).
/// </summary>
internal sealed class Refusal(ErrorCode code, string reason) : Exception(reason)
{
    public ErrorCode Code { get; } = code;
}

internal static class Frame
{
    public const byte RequestHeader = 0xB1;
    public const int RequestSizeWithoutParameters = 14;

    /// <summary>
    /// The module's CRC-32: reflected polynomial 0xEDB88320, register started at ~0x5A5A5A5A, result inverted.
    /// </summary>
    public static uint Crc32(ReadOnlySpan<byte> data)
    {
        var crc = ~0x5A5A5A5Au;
        foreach (var b in data)
        {
            crc ^= b;
            for (var bit = 0; bit < 8; bit++)
            {
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
        }

        return ~crc;
    }

    /// <summary>
    /// The whole answer frame around the answer data (error code first) and the status block.
    /// </summary>
    public static byte[] Answer(byte command, byte commandNumber, byte[] answerData, byte[] status, ErrorCode protocolError)
    {
        var frame = new byte[7 + answerData.Length + status.Length + 1 + 4];
        frame[0] = RequestHeader;
        frame[1] = 0x01; // answer direction
        frame[2] = 0x01; // protocol version
        BinaryPrimitives.WriteUInt16LittleEndian(frame.AsSpan(3), (ushort)frame.Length);
        frame[5] = command;
        frame[6] = commandNumber;
        answerData.CopyTo(frame, 7);
        status.CopyTo(frame, 7 + answerData.Length);
        frame[^5] = (byte)protocolError;
        BinaryPrimitives.WriteUInt32LittleEndian(frame.AsSpan(frame.Length - 4), Crc32(frame.AsSpan(0, frame.Length - 4)));
        return frame;
    }
}

/// <summary>
/// Reads a request's parameters in order; running past their end refuses the command.
/// </summary>
internal sealed class Parameters(byte[] frame)
{
    private int _offset = Frame.RequestSizeWithoutParameters - 4;
    private readonly int _end = frame.Length - 4;

    private ReadOnlySpan<byte> Take(int count)
    {
        if (_offset + count > _end)
        {
            throw new Refusal(ErrorCode.CommandFieldTooShort, "parameters shorter than the command needs");
        }

        var span = frame.AsSpan(_offset, count);
        _offset += count;
        return span;
    }

    public byte U8() => Take(1)[0];

    public ushort U16() => BinaryPrimitives.ReadUInt16LittleEndian(Take(2));

    public uint U32() => BinaryPrimitives.ReadUInt32LittleEndian(Take(4));

    public ulong U64() => BinaryPrimitives.ReadUInt64LittleEndian(Take(8));

    public byte[] Bytes(int count) => Take(count).ToArray();

    /// <summary>
    /// A u16 length and that many bytes.
    /// </summary>
    public byte[] Block() => Bytes(U16());

    /// <summary>
    /// A u16 length and that many ASCII characters.
    /// </summary>
    public string Text() => Encoding.ASCII.GetString(Block());
}

/// <summary>
/// Writes answer data in order.
/// </summary>
internal sealed class AnswerWriter
{
    private readonly MemoryStream _stream = new();

    public AnswerWriter U8(byte value)
    {
        _stream.WriteByte(value);
        return this;
    }

    public AnswerWriter U16(ushort value)
    {
        Span<byte> bytes = stackalloc byte[2];
        BinaryPrimitives.WriteUInt16LittleEndian(bytes, value);
        _stream.Write(bytes);
        return this;
    }

    public AnswerWriter U32(uint value)
    {
        Span<byte> bytes = stackalloc byte[4];
        BinaryPrimitives.WriteUInt32LittleEndian(bytes, value);
        _stream.Write(bytes);
        return this;
    }

    public AnswerWriter U64(ulong value)
    {
        Span<byte> bytes = stackalloc byte[8];
        BinaryPrimitives.WriteUInt64LittleEndian(bytes, value);
        _stream.Write(bytes);
        return this;
    }

    /// <summary>
    /// A u16 length and the bytes (none for null).
    /// </summary>
    public AnswerWriter Block(byte[] value)
    {
        value ??= Array.Empty<byte>();
        U16((ushort)value.Length);
        _stream.Write(value);
        return this;
    }

    /// <summary>
    /// A u16 length and the ASCII characters (none for null).
    /// </summary>
    public AnswerWriter Text(string value) => Block(value == null ? null : Encoding.ASCII.GetBytes(value));

    public byte[] ToArray() => _stream.ToArray();
}
