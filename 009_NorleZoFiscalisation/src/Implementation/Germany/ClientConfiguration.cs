using System;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Tools;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
    /// <summary>
    ///     Client configuration container, which will distinguish what type of configuration is it and what implementation
    ///     should be used.
    /// </summary>
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        #region Public members

        /// <summary>
        ///     The primary TSE
        /// </summary>
        [GermanFiscalisationRequired]
        public TseConfiguration PrimaryTse { get; set; }

        /// <summary>
        ///     Fiscal country. To determine which driver should be used.
        /// </summary>
        [GermanFiscalisationRequired]
        public FiscalCountry FiscalCountry
        {
            // Fixed per type, so this class always selects the German implementation.
            get { return FiscalCountry.Germany; }
        }

        /// <summary>
        ///     The configuration for the Taxonomy File Saver
        ///     Only needed for TSE implementations that pass in an open transaction with it's POS transaction ID
        /// </summary>
        [GermanFiscalisationRequired]
        public TaxonomyFileStoreConfiguration TaxonomyFileStoreConfiguration { get; set; }

        /// <summary>
        ///     The configuration for the Taxonomy Cloud Saver
        ///     Only needed for TSE implementations that pass in an open transaction with it's POS transaction ID
        /// </summary>
        public TaxonomyCloudStoreConfiguration TaxonomyCloudStoreConfiguration { get; set; }


        /// <summary>
        /// Serial and certificate of the TSE actually in use, held next to the configured primary
        /// TSE.
        /// </summary>
        public string UsedTseSerial { get; set; }

        public string UsedTseCertificate { get; set; }

        public void Encrypt(Guid uniqueClientId)
        {
            // Intentionaly empty
        }

        /// <summary>
        /// Throws ArgumentNullException on null even though nothing would be copied.
        /// </summary>
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // Additional preservation only if we are already registered
            if (oldConfiguration == null) throw new ArgumentNullException("oldConfiguration");

            // A configuration of another country is not a German one, so nothing is carried over
            // and no error is raised.
            var germanConfiguration = oldConfiguration as ClientConfiguration;
            if (germanConfiguration != null)
            {
                // Use the same TSE ID if it's the same driver
                if (germanConfiguration.PrimaryTse != null && PrimaryTse != null)
                {
                    // The TSE ID is kept only when both old and new primary TSE exist and use the
                    // same driver; a driver change leaves the new ID as configured.
                    if (germanConfiguration.PrimaryTse.TseDriver == PrimaryTse.TseDriver)
                        PrimaryTse.TseId = germanConfiguration.PrimaryTse.TseId;
                }
            }
            return false;
        }

        public void UpdateCloudConfiguration(System.Guid uniqueClientId, Common.ICloudConnector cloudConnector)
        {
            cloudConnector.Post<bool>(string.Format("configuration/de/clientConfiguration/{0}", uniqueClientId), this);
        }

        public void RemoveSensitiveData()
        {
            // Intentionaly empty
        }
        #endregion
    }
}
