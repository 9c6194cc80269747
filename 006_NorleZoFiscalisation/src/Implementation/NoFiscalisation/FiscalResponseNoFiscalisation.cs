using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.NoFiscalisation;

/// <summary>
/// Fiscal response for no fiscalisation
/// </summary>
public class FiscalResponseNoFiscalisation
{
    /// <summary>
    /// Gets the fiscal response without fiscalisation.
    /// </summary>
    /// <param name="norleZoReceiptId">The norlezo receipt identifier.</param>
    /// <returns>a <see cref="FiscalResponse"/></returns>
    public static FiscalResponse GetFiscalResponseNoFiscalisation(string norleZoReceiptId)
    {
        // Every fiscal field is zero, empty or null. Only the country and the caller's receipt id
        // are filled in, so the response simply links the receipt back without any signature data.
        return new FiscalResponse(FiscalCountry.NoFiscalisation,0,string.Empty, null, 0, string.Empty, string.Empty,
            string.Empty, new(), null, null, null, norleZoReceiptId, null, null);
    }
}
