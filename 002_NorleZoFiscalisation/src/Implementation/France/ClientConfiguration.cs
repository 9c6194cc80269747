/*
 * Holds France client settings for fiscalisation: a cloud-archive switch, a certificate number and
 * certified-versions text, validated through the shared configuration base.
 */
using System;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Configuration.Attributes;
using NorleZo.Fiscalisation.Implementation.France;

namespace NorleZo.Fiscalisation.Implementation.France
{
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry => FiscalCountry.France;

        public bool CloudArchive { get; set; }

        public string CertificateNumber { get; set; }

        public string CertifiedVersions { get; set; }

        /// <summary>
        /// Encrypt, PreserveValues and RemoveSensitiveData have empty bodies, so calling them
        /// leaves every property unchanged.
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
