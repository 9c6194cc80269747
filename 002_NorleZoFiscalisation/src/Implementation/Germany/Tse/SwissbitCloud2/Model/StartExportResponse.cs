using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model
{
    /// <summary>
    /// Id of a started export, polled with the export status.
    /// </summary>
    [DataContract(Name = "StartExportResponse")]
    public class StartExportResponse
    {
        [DataMember(Name = "id", IsRequired = true, EmitDefaultValue = true)]
        public string Id { get; set; }
    }
}
