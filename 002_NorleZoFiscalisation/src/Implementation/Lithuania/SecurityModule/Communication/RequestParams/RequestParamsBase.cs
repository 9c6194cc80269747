/*
 * Base for request payloads. Each subclass has one ToBytes routine that measures the size, by
 * running with a null buffer and only advancing a counter, and also writes into a real buffer.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams
{
    abstract class RequestParamsBase : IRequestParamsBase
    {
        protected abstract void ToBytes(byte[] bytes, ref uint offset, bool calculateSizeOnly);

        public uint TotalDataSizeInBytes
        {
            get
            {
                uint size = 0;

                ToBytes(null, ref size, calculateSizeOnly: true);

                return size;
            }
        }

        public uint ToBytes(byte[] bytes, ref uint offset)
        {
            var startOffset = offset;

            ToBytes(bytes, ref offset, calculateSizeOnly: false);

            // The number of bytes written is the distance the offset moved.
            return offset - startOffset;
        }
    }
}
