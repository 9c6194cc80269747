using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    /// <summary>
    ///     Client configuration container, which will distinguish what type of configuration is it and what implementation
    ///     should be used.
    /// </summary>
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry => FiscalCountry.Denmark;

        public bool CloudArchive { get; set; }

        /// <summary>
        /// Defaults to false, so the audit log date check stays on unless turned off.
        /// </summary>
        public bool DisableAuditLogDateCheck { get; set; } = false;

        public void Encrypt(System.Guid uniqueClientId)
        {
            // Intentionaly empty
        }

        /// <summary>
        /// Nothing from an earlier Danish setup is kept.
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
    }
}
