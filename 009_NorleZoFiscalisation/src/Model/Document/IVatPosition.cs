/*
 * Tax data of a position: VAT identifier and rates, plus net, gross and tax amounts; VatPercent2
 * is nullable to allow an optional second rate.
 */
namespace NorleZo.Fiscalisation.Model.Document
{
    public interface IVatPosition
    {
        int PositionNumber { get; set; }
        int VatIdentification { get; set; }
        decimal VatPercent { get; set; }
        decimal? VatPercent2 { get; set; }

        decimal NetValue { get; set; }
        decimal GrossValue { get; set; }
        decimal TaxValue { get; set; }
        string AccountingIdentifier { get; set; }
    }
}
