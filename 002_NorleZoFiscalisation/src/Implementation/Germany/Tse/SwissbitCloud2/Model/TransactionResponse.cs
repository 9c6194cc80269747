using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model
{
    /// <summary>
    /// Signature of a start, update or finish of a transaction; the creation time is unix seconds.
    /// </summary>
    [DataContract(Name = "TransactionResponse")]
    public class TransactionResponse
    {
        [DataMember(Name = "transactionNumber", EmitDefaultValue = true)]
        public int TransactionNumber { get; set; }

        [DataMember(Name = "signatureValue", EmitDefaultValue = true)]
        public string SignatureValue { get; set; }

        [DataMember(Name = "signatureCounter", EmitDefaultValue = true)]
        public long SignatureCounter { get; set; }

        [DataMember(Name = "signatureCreationTime", EmitDefaultValue = true)]
        public long SignatureCreationTime { get; set; }
    }
}
