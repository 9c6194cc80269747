using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Romania
{
    /// <summary>
    /// Configuration for romania
    /// </summary>
    public class ClientConfiguration : Flink.ClientConfiguration
    {
        /// <summary>
        /// Country for property checking and offer download
        /// </summary>
        public override FiscalCountry FiscalCountry { get { return FiscalCountry.Romania; } }
    }
}
