/*
 * Length-prefixed string payload: a 16-bit prefix taken from Value's character count, followed by
 * Value.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams
{
    class StringRequestParams : RequestParamsBase
    {
        /// <summary>
        /// A null Value gives a prefix of 0; the count is characters, not encoded bytes.
        /// </summary>
        public ushort Length => (ushort)(Value?.Length ?? 0);
        public string Value { get; set; }

        protected override void ToBytes(byte[] bytes, ref uint offset, bool calculateSizeOnly)
        {
            ByteArrayHelper.ToBytes(Length, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(Value, calculateSizeOnly, bytes, ref offset);
        }
    }
}
