/*
 * Croatian implementation configuration that reports Croatia as its fiscal country and holds one
 * settable cloud-archive flag, while encryption, preserving old values and removing sensitive data
 * leave the object unchanged.
 */
using NorleZo.Fiscalisation.Configuration;
using System;

namespace NorleZo.Fiscalisation.Implementation.Croatia
{
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry => FiscalCountry.Croatia;

        public bool CloudArchive { get; set; }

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
