/*
 * Payload of two 32-bit values, ValueOne then ValueTwo, with no prefix or separator; swapping the
 * two calls would swap their meaning on the wire.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams
{
    class UintUintRequestParams : RequestParamsBase
    {
        public uint ValueOne { get; set; }
        public uint ValueTwo { get; set; }

        protected override void ToBytes(byte[] bytes, ref uint offset, bool calculateSizeOnly)
        {
            ByteArrayHelper.ToBytes(ValueOne, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(ValueTwo, calculateSizeOnly, bytes, ref offset, true);
        }
    }
}
