/*
 * Wraps a 512-byte device reply and reads its header by offset: a result code at byte 4, a 16-bit
 * length at byte 5, then a payload whose final two bytes hold the status code. Null or wrongly
 * sized input is rejected at construction.
 */
using System;
using System.Linq;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands;

public class TseCommandResponse : ByteArrayConverterBase, ITseCommandResponse
{
    public TseCommandResponse(byte[] responseBytes) : base(responseBytes)
    {
        if (responseBytes == null)
            throw new ArgumentNullException(nameof(responseBytes));
        if (responseBytes.Length != 0x200)
            throw new ArgumentException("Command response must be of 512 bytes.");
    }

    public TseCommandResultCode ResultCode => (TseCommandResultCode)ByteArray.Skip(4).First();

    /// <summary>
    /// CommandLength counts the payload plus the two-byte status, hence the "- 2" below; with
    /// length 6 the payload is bytes 7 to 10 and the status sits at 11 and 12.
    /// </summary>
    public int CommandLength => Convert.ToInt32(GetShortFromByteArray(5));

    public TseCommandStatusResponse CommandResponse
    {
        get
        {
            try
            {
                return (TseCommandStatusResponse)GetShortFromByteArray(7 + CommandLength - 2);
            }
            catch (InvalidCastException)
            {
                return TseCommandStatusResponse.NotSupported;
            }
        }
    }

    public byte[] Payload => ByteArray.Skip(7).Take(CommandLength - 2).ToArray();

    public byte[] ResponseBytes => ByteArray;

    public override string ToString()
    {
        return $"CommandResponse: {CommandResponse}; ResultCode: {ResultCode}";
    }
}
