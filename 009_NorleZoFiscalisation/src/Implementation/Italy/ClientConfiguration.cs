using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Italy.Printer;

namespace NorleZo.Fiscalisation.Implementation.Italy
{
    /// <summary>
    ///     Client configuration container, which will distinguish what type of configuration is it and what implementation
    ///     should be used.
    /// </summary>
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        #region Public members

        /// <summary>
        ///     Fiscal country. To determine which driver should be used.
        /// </summary>
        public FiscalCountry FiscalCountry => FiscalCountry.Italy;

        public bool CloudArchive { get; set; }

        /// <summary>
        /// Stored alongside the printer settings; this class does not check that they fit together.
        /// </summary>
        public FiscalisationType FiscalisationType { get; set; }

        public PrinterConfiguration PrinterConfiguration { get; set; }

        public void Encrypt(System.Guid uniqueClientId)
        {
            // Intentionaly empty
        }

        /// <summary>
        /// Nothing from an earlier Italian setup is kept, including printer settings.
        /// </summary>
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // no values to preserve
            return false;
        }

        public void UpdateCloudConfiguration(System.Guid uniqueClientId, Common.ICloudConnector connector)
        {
            // Intentionaly empty
        }

        public void RemoveSensitiveData()
        {
            // Intentionaly empty
        }
        #endregion
    }
}
