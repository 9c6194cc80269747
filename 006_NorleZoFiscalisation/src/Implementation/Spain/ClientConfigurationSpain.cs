/*
 * Holds Spain's client settings: the country is fixed to Spain, while the cloud archive flag, the
 * chosen fiscal authority system and the two license and signature strings are plain settable
 * properties. The interface's encryption, cloud-update and sensitive-data hooks do nothing here,
 * PreserveValues reports false and GetSecuredFields returns null, so this type carries no secured
 * fields.
 */
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using System;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    public class ClientConfigurationSpain : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        /// <summary>
        /// Computed on each read and ignores every other property, so no setting can change the
        /// country.
        /// </summary>
        public FiscalCountry FiscalCountry => FiscalCountry.Spain;

        public bool CloudArchive { get; set; }

        public FiscalAuthoritySystemSpain FiscalAuthoritySystem { get; set; }

        /// <summary>
        /// This is the official TicketBai license to use the module.
        /// See https://www.gipuzkoa.eus/en/web/ticketbai/ticketbai-bide-y-recursos-para-empresas-desarrolladoras/ticketbai-desarrolladores-dev-license-access.
        /// </summary>
        public string TicketBaiDevLicense { get; set; }

        /// <summary>
        /// Value set for the signature of TicketBai documents. See https://www.gipuzkoa.eus/en/web/ticketbai/ticketbai-bide-y-recursos-para-empresas-desarrolladoras/ticketbai-desarrolladores-dev-license-access.
        /// </summary>
        public string SoftwareCompanyNifCode { get; set; }

        public void Encrypt(Guid uniqueClientId)
        {
        }

        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // Returns false for any old configuration, including null, without inspecting it.
            return false;
        }

        public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
        {
        }
        public void RemoveSensitiveData()
        {
        }

        public SecuredFields GetSecuredFields()
        {
            return null;
        }
    }
}
