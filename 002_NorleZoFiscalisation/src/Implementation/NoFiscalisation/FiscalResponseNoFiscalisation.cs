/*
 * Builds the response for a receipt that is not fiscalised. It uses document number 0, an empty
 * number string, no tax positions or additional fields, and a zero start time, and passes the
 * caller's receipt id through.
 */
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.NoFiscalisation
{
    public class FiscalResponseNoFiscalisation
    {
        public  static FiscalResponse GetFiscalResponseNoFiscalisation(string norleZoReceiptId)
        {
            return new FiscalResponse(FiscalCountry.NoFiscalisation,0,"", null, 0, string.Empty, string.Empty, string.Empty, null, null, null, norleZoReceiptId);
        }
    }
}
