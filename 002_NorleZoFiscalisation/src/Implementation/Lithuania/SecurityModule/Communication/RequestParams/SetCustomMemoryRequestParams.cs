using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams
{
    /// <summary>
    /// Реализация лит блока t1449-2019 v093
    /// </summary>
    class SetCustomMemoryRequestParams : RequestParamsBase
    {
        /// <summary>
        /// Режим работы Сегмент в блоке t1451-2019 v155 сделан константным. 
        /// Всегда 1 - сегмент записи XML , т.е 1.1.
        /// </summary>
        public uint Segment { get; private set; } = 1;
        /// <summary>
        /// Sent as given and used to size the data write, so it must match Data.
        /// </summary>
        public ushort DataLength { get; set; }
        public byte[] Data { get; set; }

        protected override void ToBytes(byte[] bytes, ref uint offset, bool calculateSizeOnly)
        {
            // Always 1, fixed by the private setter.
            ByteArrayHelper.ToBytes(Segment, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(DataLength, calculateSizeOnly, bytes, ref offset, true);
            // Segment, length and data are written unconditionally, in this order.
            ByteArrayHelper.ToBytes(Data, calculateSizeOnly, DataLength, bytes, ref offset);
        }
    }
}
