#nullable disable
using System;
using Newtonsoft.Json;
using NorleZo.Common;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// A custom converter handles serialization because the interface alone cannot say which
    /// concrete type to create.
    /// </summary>
    [JsonConverter(typeof(ClientConfigurationJsonConverter))]
    public interface IFiscalImplementationConfiguration
    {
        /// <summary>
        /// Has only a getter, so the country is fixed by the implementing type and is not set from
        /// the configuration.
        /// </summary>
        FiscalCountry FiscalCountry { get; }

        /// <summary>
        /// Property to indicate whether the archive to local client file is deactivated
        /// </summary>
        bool CloudArchive { get; set; }

        /// <summary>
        /// Get all sensitive data fields, that need to be encrypted (SecureString, etc.)
        /// </summary>
        /// <returns>Object holding all sensitive data fields</returns>
        SecuredFields GetSecuredFields();

        /// <summary>
        /// Encrypt sensitive data using local machine identifier
        /// </summary>
        /// <param name="uniqueClientId">Unique client identifier</param>
        void Encrypt(Guid uniqueClientId);

        /// <summary>
        /// Remove unencrypted sensitive data
        /// </summary>
        void RemoveSensitiveData();
        
        /// <summary>
        /// Preserve not synchronized values like PIN, etc. to allow use it for further scenarios
        /// </summary>
        /// <param name="oldConfiguration"></param>
        /// <returns></returns>
        bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration);

        /// <summary>
        /// To update the Blob URL
        /// </summary>
        void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector);        
    }
}
#nullable restore
