using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Lithuania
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
        public FiscalCountry FiscalCountry => FiscalCountry.Lithuania;

        /// <summary>
        ///     Lithuanian users can choose to not store fiscal records locally through the unique printer configuration.
        /// </summary>
        public bool CloudArchive { get; set; }

        /// <summary>
        ///     Client public key, which is used for encrypting messages sent to Invoice Electronic Communication
        ///     Administration (IEKA).
        /// </summary>
        public string IekaPublicKey { get; set; }

        /// <summary>
        /// The IEKA public key is stored as given; nothing is encrypted or carried over.
        /// </summary>
        public void Encrypt(System.Guid uniqueClientId)
        {
            // Intentionaly empty
        }

        /// <summary>
        /// Unlike Germany and Austria, this accepts null and keeps nothing from the earlier setup.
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
