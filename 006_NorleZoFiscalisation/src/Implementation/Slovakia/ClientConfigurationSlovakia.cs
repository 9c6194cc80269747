/*
 * Holds the Slovak client configuration: a cloud-archive flag and the time of the last
 * maintenance. When one configuration replaces another, PreserveValues copies that maintenance
 * time forward from the old one, but only if the old one is also Slovak. GetSecuredFields returns
 * null.
 */
using System;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
namespace NorleZo.Fiscalisation.Implementation.Slovakia
{
    public class ClientConfigurationSlovakia : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry { get { return FiscalCountry.Slovakia; } }

        public bool CloudArchive { get; set; }

        public DateTimeOffset? LastMaintenanceAt { get; set; }

        public void Encrypt(Guid uniqueClientId)
        {

        }

        public void RemoveSensitiveData()
        {

        }

        public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
        {
        }

        /// <summary>
        /// A null old configuration throws ArgumentNullException. If the old configuration is not
        /// Slovak, the 'as' cast yields null and nothing is copied. Only LastMaintenanceAt carries
        /// over; CloudArchive keeps this instance's value. The method returns false in every case.
        /// </summary>
        bool IFiscalImplementationConfiguration.PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            if (oldConfiguration == null)
            {
                throw new ArgumentNullException("oldConfiguration");
            }

            ClientConfigurationSlovakia oldConfigurationSlovakia = oldConfiguration as ClientConfigurationSlovakia;
            if (oldConfigurationSlovakia != null)
            {
                this.LastMaintenanceAt = oldConfigurationSlovakia.LastMaintenanceAt;
            }

            return false;
        }

        public SecuredFields GetSecuredFields()
        {
            return null;
        }
    }
}
