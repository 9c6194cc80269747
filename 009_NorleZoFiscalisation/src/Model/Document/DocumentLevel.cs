/*
 * Three levels of a document: header, position and payment.
 */
namespace NorleZo.Fiscalisation.Model.Document
{
    public enum DocumentLevel
    {
        Header,
        Position,
        Payment
    }
}
