/*
 * Requests flash-health data from the device with a parameterless command (code 0x1200) and
 * decodes the fixed-layout reply. GetResponseType wraps the raw reply in the nested Response. Each
 * of its properties reads one field at a fixed offset of the 512-byte buffer checked by the base
 * class, using the inherited helpers for 16- and 32-bit values.
 */
using System;
using System.Linq;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands;

public class TseCmdTseFlashInformation : TseCmdBase
{
    public TseCmdTseFlashInformation() : base(0x1200)
    {
    }

    public override TseCommandStatusResponse[] PossibleErrorCodes => new[]
    {
        TseCommandStatusResponse.UnspecifiedInternalProcessError, TseCommandStatusResponse.InvalidCommandSyntax,
        TseCommandStatusResponse.WrongStateSelfTestMustBeRunFirst
    };

    /// <summary>
    /// Overriding this hook lets callers get the typed Response; the payload still has to pass the
    /// base constructor's null and size checks.
    /// </summary>
    public override TseCommandResponse GetResponseType(byte[] payload)
    {
        return new Response(payload);
    }

    public class Response : TseCommandResponse
    {
        public Response(byte[] payload) : base(payload)
        {
        }

        public ushort DefectBlocks => GetShortFromByteArray(26);
        public ushort InitialSpareBlocksWorst => GetShortFromByteArray(28);
        public ushort InitialSpareBlocksSum => GetShortFromByteArray(30);
        /// <summary>
        /// Single-byte fields are read straight from the buffer, without a helper.
        /// </summary>
        public byte PercentageRemainingSpareBlocksWorst => ByteArray.Skip(32).First();
        public byte PercentageRemainingSpareBlocksAll => ByteArray.Skip(33).First();
        public ushort UncorrectableEccErrors => GetShortFromByteArray(34);
        public uint CorrectableEccErrors => GetIntFromByteArray(36);
        public ushort LowestWearLevelClass => GetShortFromByteArray(40);
        public ushort HighestWearLevelClass => GetShortFromByteArray(42);
        public ushort WearLevelThreshold => GetShortFromByteArray(44);

        /// <summary>
        /// Reads a 48-bit big-endian counter from offsets 46 to 51, padded with two leading zero
        /// bytes to fit a ulong; bytes 00 00 00 01 00 00 give 65536.
        /// </summary>
        public ulong BlockErases
        {
            get
            {
                var blockEraseBytes = ByteArray.Skip(46).Take(6).ToList();
                blockEraseBytes.Insert(0, 0x00);
                blockEraseBytes.Insert(0, 0x00);

                // BitConverter reads in host order, so on little-endian hosts the big-endian bytes
                // are reversed first; without this the value would come out byte-swapped.
                if (BitConverter.IsLittleEndian)
                    return BitConverter.ToUInt64(blockEraseBytes.ToArray().Reverse().ToArray(), 0);

                return BitConverter.ToUInt64(blockEraseBytes.ToArray(), 0);
            }
        }

        public ushort FlashBlockCount => GetShortFromByteArray(52);
        public ushort EraseCountTarget => GetShortFromByteArray(54);
        public uint PowerOnCount => GetIntFromByteArray(56);
    }
}
