/*
 * Croatian configuration that reuses the shared Adria settings and methods, changing only the
 * reported fiscal country.
 */
using NorleZo.Fiscalisation.Implementation.Shared.Adria;

namespace NorleZo.Fiscalisation.Implementation.Croatia
{
    public class ClientConfiguration : NorleZo.Fiscalisation.Implementation.Shared.Adria.ClientConfiguration
    {
        public override Configuration.FiscalCountry FiscalCountry => Configuration.FiscalCountry.Croatia;
    }
}
