using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using System;

namespace NorleZo.Fiscalisation.Implementation.Greece
{
    /// <summary>
    /// Greek settings for the dropadots service. Because Encrypt and RemoveSensitiveData do
    /// nothing, the Password is not changed by either.
    /// </summary>
    public class ClientConfigurationGreece : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {

        /// <see cref="IFiscalImplementationConfiguration.FiscalCountry"/>
        public FiscalCountry FiscalCountry => FiscalCountry.Greece;

        /// <summary>
        /// Indicates whether receipts are archived in the cloud.
        /// </summary>
        public bool CloudArchive { get; set; }

        /// <summary>
        /// The client user name in dropadots system
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// The client password in dropadots system
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Template Id the client is using in dropadots system
        /// </summary>
        public int? TemplateId { get; set; }

        /// <summary>
        /// Client BusinessActivity in dropadots system
        /// </summary>
        public string BusinessActivity { get; set; }

        /// <summary>
        /// The payment aquirer a client is using
        /// </summary>
        public string Aquirer { get; set; }


        /// <see cref="IFiscalImplementationConfiguration.Encrypt()"/>
        public void Encrypt(Guid uniqueClientId)
        {

        }

        /// <see cref="IFiscalImplementationConfiguration.PreserveValues"/>
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // Credentials and templates are never carried over from an older configuration.
            return false;
        }

        /// <see cref="IFiscalImplementationConfiguration.UpdateCloudConfiguration"/>
        public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
        {
        }

        public void RemoveSensitiveData()
        {
        }
    }
}
