/*
 * Body of the Swissbit Cloud 2 call that starts a transaction: the constructor sets the client id,
 * process data and process type, and the data contract writes them as the required JSON members
 * clientId, processData and processType.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model
{
    /// <summary>
    /// StartTransactionRequest
    /// </summary>
    [DataContract(Name = "StartTransactionRequest")]
    public class StartTransactionRequest
    {
        /// <summary>
        /// Stores each argument as given, with no check or encoding.
        /// </summary>
        public StartTransactionRequest(string clientId, string processData, string processType)
        {
            ClientId = clientId;
            ProcessData = processData;
            ProcessType = processType;
        }

        [DataMember(Name = "clientId", IsRequired = true, EmitDefaultValue = true)]
        public string ClientId { get; set; }

        /// <summary>
        /// Base64 of the process data.
        /// </summary>
        [DataMember(Name = "processData", IsRequired = true, EmitDefaultValue = true)]
        public string ProcessData { get; set; }

        [DataMember(Name = "processType", IsRequired = true, EmitDefaultValue = true)]
        public string ProcessType { get; set; }
    }
}
