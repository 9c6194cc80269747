using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Flink;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Bulgaria
{
    /// <summary>
    ///     Client configuration container, which will distinguish what type of configuration is it and what implementation
    ///     should be used.
    /// </summary>
    public class ClientConfiguration : NorleZo.Fiscalisation.Implementation.Shared.Flink.ClientConfiguration
    {
        /// <summary>
        /// Bulgaria uses the shared FLink settings unchanged.
        /// </summary>
        public override FiscalCountry FiscalCountry => FiscalCountry.Bulgaria;
    }
}
