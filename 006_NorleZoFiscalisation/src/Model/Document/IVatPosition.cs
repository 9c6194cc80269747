namespace NorleZo.Fiscalisation.Model.Document;

/// <summary>
/// The second rate and tax fields are nullable and stay null when only one rate applies.
/// </summary>
public interface IVatPosition
{
    int PositionNumber { get; set; }

    /// <summary>
    /// VAT identificator of the merchant (if present)
    /// </summary>
    int VatIdentification { get; set; }

    decimal VatPercent { get; set; }

    /// <summary>
    /// Will be set in Germany if used.
    /// </summary>
    decimal? VatPercent2 { get; set; }

    /// <summary>
    /// The net, gross and tax values are stored independently; nothing in this interface keeps them
    /// consistent with each other.
    /// </summary>
    decimal NetValue { get; set; }

    decimal GrossValue { get; set; }

    decimal TaxValue { get; set; }

    /// <summary>
    /// Will be set in Germany if used.
    /// </summary>
    decimal? TaxValue2 { get; set; }

    string AccountingIdentifier { get; set; }
}
