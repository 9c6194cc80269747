/*
 * How a document is handed out: on paper, digitally, both, or not at all, with implicit values 0
 * to 3.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model.Document
{
    [DataContract]
    public enum DocumentIssueType
    {
        [EnumMember]
        Paper,
        [EnumMember]
        DigitalReceipt,
        [EnumMember]
        PaperAndDigitalReceipt,
        [EnumMember]
        NotIssued
    }
}
