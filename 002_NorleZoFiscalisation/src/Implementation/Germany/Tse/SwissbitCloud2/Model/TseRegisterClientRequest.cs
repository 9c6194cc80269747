/*
 * Body of the Swissbit Cloud 2 call that registers a client; it carries only the client id,
 * written as the required member clientId.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model
{
    /// <summary>
    /// TseRegisterClientRequest
    /// </summary>
    [DataContract(Name = "TseRegisterClientRequest")]
    public class TseRegisterClientRequest
    {
        public TseRegisterClientRequest(string clientId)
        {
            ClientId = clientId;
        }

        [DataMember(Name = "clientId", IsRequired = true, EmitDefaultValue = true)]
        public string ClientId { get; set; }
    }
}
