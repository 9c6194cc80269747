/*
 * Mode-selection payload. ApplicationMode is always written. Only when it equals 1 do the start
 * address, end address, a data length and the data follow; for any other mode the remaining
 * properties are ignored.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams
{
    class SelectModeRequestParams : RequestParamsBase
    {
        public uint ApplicationMode { get; set; }
        public uint StartAddress { get; set; }
        public uint EndAddress { get; set; }
        public ushort DataLength { get; set; }
        public byte[] Data { get; set; }

        protected override void ToBytes(byte[] bytes, ref uint offset, bool calculateSizeOnly)
        {
            ByteArrayHelper.ToBytes(ApplicationMode, calculateSizeOnly, bytes, ref offset, true);

            // Only write flash memory parameters for flash operation 
            if (ApplicationMode == 1)
            {
                ByteArrayHelper.ToBytes(StartAddress, calculateSizeOnly, bytes, ref offset, true);
                ByteArrayHelper.ToBytes(EndAddress, calculateSizeOnly, bytes, ref offset, true);
                ByteArrayHelper.ToBytes(DataLength, calculateSizeOnly, bytes, ref offset, true);
                // The byte count passed is DataLength, not Data's own length. It matches the
                // length written just above only while the caller keeps the two in step.
                ByteArrayHelper.ToBytes(Data, calculateSizeOnly, DataLength, bytes, ref offset);
            }
        }
    }
}
