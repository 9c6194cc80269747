using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Adria;

namespace NorleZo.Fiscalisation.Implementation.Slovenia
{
    /// <summary>
    /// Slovenian configuration built on the shared Adria configuration. It fixes the country to
    /// Slovenia and adds details about the software provider.
    /// </summary>
    public class ClientConfigurationSlovenia : ClientConfigurationAdria
    {
        public override FiscalCountry FiscalCountry
        {
            get { return FiscalCountry.Slovenia; }
        }
        /// <summary>
        /// The tax number of the software provider.
        /// </summary>
        public string SoftwareCompanyTaxNumber { get; set; }
        /// <summary>
        /// The company name of the software provider in a foreign language for printing purposes.
        /// </summary>
        public string SoftwareCompanyForeignName { get; set; }
    }
}
