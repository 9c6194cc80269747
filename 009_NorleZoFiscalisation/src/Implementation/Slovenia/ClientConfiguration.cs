/*
 * Slovenian configuration that adds SoftwareCompanyTaxNumber and SoftwareCompanyForeignName to the
 * shared Adria settings and its empty interface methods.
 */
using NorleZo.Fiscalisation.Implementation.Shared.Adria;

namespace NorleZo.Fiscalisation.Implementation.Slovenia
{
    public class ClientConfiguration : NorleZo.Fiscalisation.Implementation.Shared.Adria.ClientConfiguration
    {
        public override Configuration.FiscalCountry FiscalCountry => Configuration.FiscalCountry.Slovenia;

        public string SoftwareCompanyTaxNumber { get; set; }
        public string SoftwareCompanyForeignName { get; set; }
    }
}
