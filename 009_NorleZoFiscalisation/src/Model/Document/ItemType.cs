/*
 * Whether an item is an article (0) or a service (1), with "[n] = Name" labels.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model.Document
{
    [DataContract]
    public enum ItemType
    {
        [EnumMember(Value = "[0] = " + nameof(Article))]
        Article = 0,
        [EnumMember(Value = "[1] = " + nameof(Service))]
        Service = 1
    }
}
