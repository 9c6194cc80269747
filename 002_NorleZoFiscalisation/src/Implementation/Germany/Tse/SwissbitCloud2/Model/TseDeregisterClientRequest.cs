/*
 * Body of the Swissbit Cloud 2 call that deregisters a client; it carries only the client id,
 * which the data contract writes as the required member clientId.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model
{
    /// <summary>
    /// TseDeregisterClientRequest
    /// </summary>
    [DataContract(Name = "TseDeregisterClientRequest")]
    public class TseDeregisterClientRequest
    {
        public TseDeregisterClientRequest(string clientId)
        {
            ClientId = clientId;
        }

        [DataMember(Name = "clientId", IsRequired = true, EmitDefaultValue = true)]
        public string ClientId { get; set; }
    }
}
