/*
 * A VAT position that also records its position type, business transaction, reference and
 * cancellation flag; Type is read-only.
 */
namespace NorleZo.Fiscalisation.Model.Document
{
    public interface IBusinessTransactionTypePosition : IVatPosition
    {
        DocumentPositionType Type { get; }
        BusinessTransactionType BusinessTransactionType { get; set; }
        DocumentPositionReference PositionReference { get; set; }
        bool CancellationPosition { get; set; }
    }
}
