/*
 * Document-signing payload with a fixed field order: a length-prefixed registration number, VAT
 * id, module id, general document number, type, timestamp, a length-prefixed hash, the document
 * number and three amounts. Both length prefixes are derived from the data itself, so callers set
 * only the string and the array.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;
using System;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams
{
    class SignDocumentRequestParams : RequestParamsBase
    {
        public string CashRegisterRegistrationNr { get; set; }
        public ulong OwnerVatId { get; set; }
        public uint SmIdentificationNr { get; set; }
        public uint GeneralDocumentNr { get; set; }
        public uint DocumentType { get; set; }
        public DateTime DocumentDateTime { get; set; }
        public byte[] Hash { get; set; }
        public uint DocumentNr { get; set; }
        public uint PositiveAmount { get; set; }
        public uint VatPositiveAmount { get; set; }
        public uint NegativeAmount { get; set; }

        protected override void ToBytes(byte[] bytes, ref uint offset, bool calculateSizeOnly)
        {
            // A null CashRegisterRegistrationNr throws NullReferenceException here.
            // TotalDataSizeInBytes runs this same method, so it throws too. The prefix is the
            // character count cast to ushort.
            ByteArrayHelper.ToBytes((ushort)CashRegisterRegistrationNr.Length, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(CashRegisterRegistrationNr, calculateSizeOnly, bytes, ref offset);
            ByteArrayHelper.ToBytes(OwnerVatId, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(SmIdentificationNr, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(GeneralDocumentNr, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(DocumentType, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(DocumentDateTime, calculateSizeOnly, bytes, ref offset, true);
            // Hash must be non-null for the same reason. The computed length is written as the
            // prefix and reused as the byte count, so the prefix and the count agree.
            ushort hashLength = (ushort)Hash.Length;
            ByteArrayHelper.ToBytes(hashLength, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(Hash, calculateSizeOnly, hashLength, bytes, ref offset);
            ByteArrayHelper.ToBytes(DocumentNr, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(PositiveAmount, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(VatPositiveAmount, calculateSizeOnly, bytes, ref offset, true);
            ByteArrayHelper.ToBytes(NegativeAmount, calculateSizeOnly, bytes, ref offset, true);
        }
    }
}
