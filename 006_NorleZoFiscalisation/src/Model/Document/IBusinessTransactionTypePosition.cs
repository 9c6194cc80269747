namespace NorleZo.Fiscalisation.Model.Document;

/// <summary>
/// Positions that carry VAT data and also a business transaction kind, so that cancellations and
/// references can be tracked per line.
/// </summary>
public interface IBusinessTransactionTypePosition : IVatPosition
{
    DocumentPositionType Type { get; }

    BusinessTransactionType BusinessTransactionType { get; set; }

    DocumentPositionReference PositionReference { get; set; }

    /// <summary>
    ///  Indicates that this is a cancellation position
    /// </summary>
    bool CancellationPosition { get; set; }
}
