using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams
{
    /// <summary>
    /// Three little-endian uints, then for writes a length and data block.
    /// </summary>
    class MemoryDumpRequestParams : RequestParamsBase
    {
        /// <summary>
        /// Реализация лит блока t1449-2019 v093
        /// </summary>
        public uint MemoryDirection { get; set; }
        /// <summary>
        /// Реализация лит блока t1449-2019 v093
        /// </summary>
        public uint MemoryType { get; set; }
        /// <summary>
        /// Реализация лит блока t1449-2019 v093
        /// </summary>
        public uint MemorySegment { get; set; }
        /// <summary>
        /// Реализация лит блока t1449-2019 v093
        /// </summary>
        public ushort DataLength { get; set; }
        public byte[] Data { get; set; }

        protected override void ToBytes(byte[] bytes, ref uint offset, bool calculateSizeOnly)
        {
            ByteArrayHelper.ToBytes(MemoryDirection, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(MemoryType, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(MemorySegment, calculateSizeOnly, bytes, ref offset, true);

            // Only write Length+Data for write operation
            if (MemoryDirection == 1)
            {
                ByteArrayHelper.ToBytes(DataLength, calculateSizeOnly, bytes, ref offset, true);
                // DataLength, not Data.Length, controls how many bytes are counted and written, so
                // the two must agree.
                ByteArrayHelper.ToBytes(Data, calculateSizeOnly, DataLength, bytes, ref offset);
            }
        }
    }
}
