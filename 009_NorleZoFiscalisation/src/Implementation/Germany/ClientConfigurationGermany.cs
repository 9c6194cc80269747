using System;
using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
    /// <summary>
    /// German settings: the primary signing device, storage for taxonomy reports, and the device
    /// serial and certificate last used.
    /// </summary>
    public class ClientConfigurationGermany : NorleZo.Fiscalisation.Configuration.ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        /// <summary>
        /// Primary TSE configuration.
        /// </summary>
        [GermanFiscalisationRequired]
        public TseConfiguration PrimaryTse { get; set; }

        /// <see cref="IFiscalImplementationConfiguration.FiscalCountry" />
        [GermanFiscalisationRequired]
        public FiscalCountry FiscalCountry => FiscalCountry.Germany;

        /// <see cref="IFiscalImplementationConfiguration.Encrypt()" />
        public void Encrypt(Guid uniqueClientId)
        {

        }

        /// <see cref="IFiscalImplementationConfiguration.PreserveValues"/>
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // Only the case where the whole old device configuration is carried over sets this to
            // true. Copying the TseId alone still returns false.
            bool preserved = false;
            if (oldConfiguration == null)
            {
                throw new ArgumentNullException("oldConfiguration");
            }
            // An old configuration of another country's type is not an error. Nothing is copied
            // and the method returns false.
            ClientConfigurationGermany oldConfig = oldConfiguration as ClientConfigurationGermany;
            if (oldConfig != null)
            {
                // The identifier is kept only when the driver is unchanged, because an identifier
                // from one driver has no meaning for another.
                if (oldConfig.PrimaryTse != null && this.PrimaryTse != null && oldConfig.PrimaryTse.TseDriver == this.PrimaryTse.TseDriver)
                    this.PrimaryTse.TseId = oldConfig.PrimaryTse.TseId;
                // With no new device configured, the old one is reused only if it used the Fiskaly
                // driver. The new object then shares the same TseConfiguration instance as the old
                // one.
                if (oldConfig.PrimaryTse != null && this.PrimaryTse == null && oldConfig.PrimaryTse.TseDriver == TseDriver.Fiskaly)
                {
                    this.PrimaryTse = oldConfig.PrimaryTse;
                    preserved = true;
                }
                // These three values are always taken from the old configuration, even when the
                // new one already holds values for them.
                this.UsedTseSerial = oldConfig.UsedTseSerial;
                this.UsedTseCertificate = oldConfig.UsedTseCertificate;
                this.TseSerialStoredToCloud = oldConfig.TseSerialStoredToCloud;
            }

            return preserved;
        }

        /// <summary>
        /// The configured store path for temporary storage of taxonomy reports
        /// </summary>
        [GermanFiscalisationRequired]
        public TaxonomyFileStoreConfiguration TaxonomyFileStoreConfiguration { get; set; }

        /// <summary>
        /// The configured cloud store configuration for taxonomy reports
        /// </summary>
        public TaxonomyCloudStoreConfiguration TaxonomyCloudStoreConfiguration { get; set; }


        /// <summary>
        /// The actual TSE Serial which is used on the creation of the fiscal document
        /// </summary>
        public string UsedTseSerial { get; set; }

        /// <summary>
        /// The actual TSE Certificate which is used on the creation of the fiscal document
        /// </summary>
        public string UsedTseCertificate { get; set; }
        /// <summary>
        /// The actual Tse Serial which is stored on the cloud
        /// </summary>
        public string TseSerialStoredToCloud { get; set; }

        /// <summary>
        /// Removes the sensitive data from the client configuration. (Used if cloud storage is selected.)
        /// </summary>
        public void RemoveSensitiveData()
        {

        }


        /// <see cref="IFiscalImplementationConfiguration.UpdateCloudConfiguration"/>
        public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector cloudConnector)
        {
            // The configuration is posted to the German path keyed by the client id. The bool
            // result is discarded, so only an exception from the connector signals failure.
            cloudConnector.Post<bool>(string.Format("configuration/de/clientConfiguration/{0}", uniqueClientId), this);
        }
    }
}
