/*
 * Parameter-setting payload: a type byte, the 32-bit id, a length for types other than 0 and 1,
 * then the value. Type 2 writes type, id, length and value; type 0 writes type, id and value.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;
using System;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams
{
    class SetParamRequestParams : RequestParamsBase
    {
        public byte ParamType { get; set; }
        public uint ParamId { get; set; } // S32/U32
        public ushort ParamLength { get; set; } // only when ParamType is not 0 or 1 (String or Segment)
        public byte[] Value { get; set; }

        protected override void ToBytes(byte[] bytes, ref uint offset, bool calculateSizeOnly)
        {
            ByteArrayHelper.ToBytes(ParamType, calculateSizeOnly, bytes, ref offset);
            ByteArrayHelper.ToBytes(ParamId, calculateSizeOnly, bytes, ref offset, true);
            if (ParamType != 0 && ParamType != 1)
            {
                ByteArrayHelper.ToBytes(ParamLength, calculateSizeOnly, bytes, ref offset, true);
            }
            // The byte count comes from ParamLength for every type, including 0 and 1, where the
            // length itself is not sent.
            ByteArrayHelper.ToBytes(Value, calculateSizeOnly, ParamLength, bytes, ref offset);
        }
    }
}
