/*
 * Names the three document levels: header, position and payment.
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
