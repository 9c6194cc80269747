/*
 * Payload of one 32-bit unsigned value with no prefix; the size pass and the write pass share the
 * same helper call.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams
{
    class UintRequestParams : RequestParamsBase
    {
        public uint Value { get; set; }

        protected override void ToBytes(byte[] bytes, ref uint offset, bool calculateSizeOnly)
        {
            ByteArrayHelper.ToBytes(Value, calculateSizeOnly, bytes, ref offset, true);
        }
    }
}
