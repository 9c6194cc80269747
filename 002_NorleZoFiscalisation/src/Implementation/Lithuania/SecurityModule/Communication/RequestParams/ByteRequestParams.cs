/*
 * Parameter block carrying a single byte, written with no length prefix.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams
{
    class ByteRequestParams : RequestParamsBase
    {
        public byte Value { get; set; }

        /// <summary>
        /// The same call either counts or writes the byte, depending on calculateSizeOnly.
        /// </summary>
        protected override void ToBytes(byte[] bytes, ref uint offset, bool calculateSizeOnly)
        {
            ByteArrayHelper.ToBytes(Value, calculateSizeOnly, bytes, ref offset);
        }
    }
}
