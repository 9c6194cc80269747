using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Germany.Tse;

namespace NorleZo.Fiscalisation.Implementation.Germany {
    /// <summary>
    /// Client configuration for Germany.
    /// </summary>
    public class ClientConfigurationGermany : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        /// <summary>
        /// Gets or sets the primary TSE configuration.
        /// </summary>
        /// <value>
        /// The primary TSE.
        /// </value>
        [GermanFiscalisationRequired] 
        public TseConfiguration PrimaryTse { get; set; }

        /// <summary>
        /// Gets or sets the replace TSE configuration.
        /// The replace one can be left empty, then no replace tse is configurated.
        /// </summary>
        /// <value>
        /// The replace TSE.
        /// </value>
        public TseConfiguration ReplaceTse { get; set; }

        /// <summary>
        /// Gets the fiscal country.
        /// </summary>
        /// <value>
        /// The fiscal country.
        /// </value>
        [GermanFiscalisationRequired]
        public FiscalCountry FiscalCountry => FiscalCountry.Germany;

        /// <summary>
        /// Gets or sets the taxonomy file store configuration.
        /// </summary>
        /// <value>Not used anymore</value>
        [Obsolete("No longer used.")]
        public TaxonomyFileStoreConfiguration TaxonomyFileStoreConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the taxonomy cloud store configuration.
        /// </summary>
        /// <value>TaxonomyCloudStoreConfiguration.</value>
        [Obsolete("Use CloudArchive instead.")]
        public TaxonomyCloudStoreConfiguration TaxonomyCloudStoreConfiguration { get; set; }
        
        /// <summary>
        /// Gets or sets if to use cloud file archive.
        /// </summary>
        /// <value>If true cloud archive is used.</value>
        public bool CloudArchive { get; set; }
        
        /// <summary>
        /// Gets or sets the used TSE serial. On upcoming transactions this is written into.
        /// </summary>
        /// <value>
        /// The used serial number of TSE.
        /// </value>
        public string UsedTseSerial { get; set; }

        /// <summary>
        /// Gets or sets the used TSE certificate. On upcoming transactions this is written into.
        /// </summary>
        /// <value>
        /// The used TSE certificate.
        /// </value>
        public string UsedTseCertificate { get; set; }

        /// <summary>
        /// Gets or sets the TSE serial stored to cloud.
        /// </summary>
        /// <value>
        /// The TSE serial stored to cloud.
        /// </value>
        public string TseSerialStoredToCloud { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ClientConfigurationGermany"/> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool AutomaticTseReplacementEnabled { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether this instance should force replace the TSE.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance should force replace the TSE; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool ShouldForceReplaceTse { get; set; }

        /// <summary>
        /// Encrypt any required sensitive data within the configuration.
        /// </summary>
        /// <param name="uniqueClientId">Unique client identifier to encrypt data.</param>
        public void Encrypt(Guid uniqueClientId)
        {
            // Only configured modules are encrypted; a missing primary or replace module is
            // skipped without error.
            if (this.PrimaryTse != null) {
                this._EncryptTseConfiguration(this.PrimaryTse, uniqueClientId);
            }

            // Calling Encrypt twice encrypts already encrypted values again, so it must run once
            // per fresh configuration.
            if (this.ReplaceTse != null) {
                this._EncryptTseConfiguration(this.ReplaceTse, uniqueClientId);
            }
        }

        /// <summary>
        /// Prserves the values.
        /// </summary>
        /// <param name="oldConfiguration">The old configuration.</param>
        /// <returns>
        ///   <c>true</c> if values were preserved that should be pushed to cloud.
        /// </returns>
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // The result tells the caller whether the preserved values must be pushed to the
            // cloud.
            var shouldBeUpdated = false;
            if (oldConfiguration == null) {
                throw new ArgumentNullException(nameof(oldConfiguration));
            }

            // An old configuration of another country type is ignored and the method returns
            // false.
            if (oldConfiguration is ClientConfigurationGermany gCfg) {
                // A null old primary module leaves the current PrimaryTse untouched instead of
                // clearing it.
                if (gCfg.PrimaryTse != null)
                {
                    PrimaryTse = gCfg.PrimaryTse;
    
                    // Only the Fiskaly driver triggers a cloud push after preserving values.
                    shouldBeUpdated = gCfg.PrimaryTse.TseDriver == TseDriver.Fiskaly;
                }
    
                // Serial, certificate and cloud serial are always taken from the old
                // configuration, even when it holds null, overwriting any values set on this
                // instance.
                UsedTseSerial = gCfg.UsedTseSerial;
                UsedTseCertificate = gCfg.UsedTseCertificate;
                TseSerialStoredToCloud = gCfg.TseSerialStoredToCloud;
            }

            return shouldBeUpdated;
        }

        /// <summary>
        /// Removes sensitive data.
        /// </summary>
        public void RemoveSensitiveData() {
            
        }

        /// <summary>
        /// Updates the cloud configuration.
        /// </summary>
        /// <param name="uniqueClientId">Client (or cash register) identifier.</param>
        /// <param name="cloudConnector">Cloud connector.</param>
        public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector cloudConnector) {
            // The whole configuration object is posted, keyed by the client id in the route; the
            // returned value is not checked.
            var request = cloudConnector.Post<bool>($"configuration/de/clientConfiguration/{uniqueClientId}", this);
        }

        /// <summary>
        /// Encrypt the TSE configuratation.
        /// </summary>
        /// <param name="tseConfig">The TSE configuration.</param>
        /// <param name="uniqueClientId">The unique client identifier.</param>
        private void _EncryptTseConfiguration(TseConfiguration tseConfig, Guid uniqueClientId) {
            if (tseConfig == null) {
                return;
            }

            // A driver without registered info leaves every parameter in plain text.
            var tseInfo = TseDriverBase.GetTseDriverInfos(tseConfig.TseDriver);
            if (tseInfo == null) {
                return;
            }

            // Parameter values are replaced in place, so the encrypted value is written into the
            // object passed in.
            foreach (var parameter in tseConfig.TseParameter) {
                // Parameter names are matched with exact, case-sensitive equality; a parameter
                // unknown to the driver stays unencrypted.
                var parameterInfo = tseInfo.Parameters.FirstOrDefault(f => f.Name == parameter.ParameterName);
                if (parameterInfo != null && parameterInfo.ClientEncrypted) {
                    parameter.ParameterValue = TseDriverBase.EncryptTseParameter(uniqueClientId, parameter.ParameterValue);
                }
            }
        }
        
        /// <summary>
        /// Gets the secured fields. This method should be called to have the fields that are marked as secured.
        /// </summary>
        /// <returns>The list of fields to be secured.</returns>
        public SecuredFields GetSecuredFields()
        {
            return null;
        }
    }

    /// <summary>
    /// TSE configuration.
    /// </summary>
    /// <seealso cref="NorleZo.Fiscalisation.Configuration.ConfigurationValidationBase" />
    /// <seealso cref="System.IEquatable{NorleZo.Fiscalisation.Implementation.Germany.TseConfiguration}" />
    public class TseConfiguration : ConfigurationValidationBase, IEquatable<TseConfiguration>
    {
        /// <summary>
        /// Gets or sets the TSE driver.
        /// </summary>
        /// <value>
        /// The device driver.
        /// </value>
        [GermanFiscalisationRequired]
        public TseDriver TseDriver { get; set; }

        /// <summary>
        /// Gets or sets the TSE uniqiue identifier.
        /// </summary>
        /// <value>
        /// The tse identifier.
        /// </value>
        public string TseId { get; set; }

        /// <summary>
        /// Gets or sets the TSE unique GUID. This roll attribute points to clients with same underlining TSE hardware.
        /// </summary>
        /// <value>
        /// The tse unique GUID.
        /// </value>
        [Obsolete]
        public Guid? TseGuid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use to TSE unique GUID.
        /// </summary>
        /// <value>
        /// <c>true</c> if to use to TSE unique GUID; otherwise, <c>false</c>.
        /// </value>
        [Obsolete]
        public bool UseTseGuid { get; set; }

        /// <summary>
        /// Gets or sets the TSE parameter.
        /// </summary>
        /// <value>
		/// The tse parameter.
        /// </value>
        [JsonConverter(typeof(TseParameterJsonConverter))]
        public virtual List<ConfigurationParameter> TseParameter { get; set; } = new List<ConfigurationParameter>();

        /// <summary>
        /// Gets the tse parameter.
        /// </summary>
        /// <param name="clientId">The client identifier.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="optional">if set to <c>true</c> [optional].</param>
        /// <returns>The parameter (decrypted).</returns>
        public string GetTseParameter(Guid clientId, string parameterName, bool optional = false)
        {
            // An empty Guid is rejected because the client id is the key for decrypting
            // parameters.
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if (String.IsNullOrEmpty(parameterName))
            {
                throw new ArgumentNullException(nameof(parameterName));
            }

            return TseDriverBase.GetTseParameter(this, clientId, parameterName, optional);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other">other</paramref> parameter; otherwise, false.
        /// </returns>
        public bool Equals(TseConfiguration other)
        {
            if (other == null)
            {
                return false;
            }

            // Device type must be the same
            if (this.TseDriver != other.TseDriver)
            {
                return false;
            }

            // Device ID must be the same
            if (this.TseId != other.TseId)
            {
                return false;
            }

            // Compare the TSE parameters
            if (this.TseParameter != null && other.TseParameter == null)
            {
                return false;
            }

            if (this.TseParameter == null && other.TseParameter != null)
            {
                return false;   
            }

            if (this.TseParameter != null)
            {
                // Equal counts plus each element contained in the other list means equality,
                // unless a list holds duplicates; then two lists with different multiplicities can
                // still compare equal.
                if (this.TseParameter.Count != other.TseParameter.Count)
                {
                    return false;
                }

                foreach (var otherParameter in this.TseParameter)
                {
                    // Contains relies on the Equals of ConfigurationParameter, so parameter
                    // comparison depends on how that type defines equality.
                    if (!other.TseParameter.Contains(otherParameter))
                    {
                        return false;
                    }
                }
            }

            // Else everything is the same
            return true;
        }
    }
}
