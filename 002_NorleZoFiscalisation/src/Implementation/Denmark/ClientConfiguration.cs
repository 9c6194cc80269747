/*
 * Holds the Danish client settings: the country is fixed to Denmark, and two flags turn off the
 * audit log date check and turn on cloud archiving.
 */
using NorleZo.Fiscalisation.Configuration;
using System;

namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public bool DisableAuditLogDateCheck { get; set; } = false;
        public FiscalCountry FiscalCountry => FiscalCountry.Denmark;

        public bool CloudArchive { get; set; }

        /// <summary>
        /// The encryption, value-preserving and data-removal hooks are empty, so calling them
        /// changes nothing.
        /// </summary>
        public void Encrypt(Guid uniqueClientId)
        {
        }

        public void PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
        }

        public void RemoveSensitiveData()
        {
        }
    }
}
