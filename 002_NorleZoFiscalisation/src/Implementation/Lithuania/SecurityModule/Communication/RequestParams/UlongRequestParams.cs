/*
 * Payload of one 64-bit unsigned value, written alone with the same trailing true flag as the
 * other numeric payloads.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams
{
    class UlongRequestParams : RequestParamsBase
    {
        public ulong Value { get; set; }

        protected override void ToBytes(byte[] bytes, ref uint offset, bool calculateSizeOnly)
        {
            ByteArrayHelper.ToBytes(Value, calculateSizeOnly, bytes, ref offset, true);
        }
    }
}
