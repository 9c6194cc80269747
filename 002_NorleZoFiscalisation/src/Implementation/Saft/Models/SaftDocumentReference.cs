/*
 * Reference from a line to another document, and a subtype used for references to a single
 * position.
 */
namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    public class SaftDocumentPositionReference : SaftDocumentReference
    {

    }

    public class SaftDocumentReference
    {
        public SaftReferenceType ReferenceType { get; set; }
        public string DocumentId { get; set; }
        public string ReturnReasonText { get; set; }
    }
}
