/*
 * Holds the Italian client settings: a cloud-archive flag, the fiscalisation type and the printer
 * configuration. It always reports Italy as its country, and its encrypt, preserve-values and
 * sensitive-data methods change nothing.
 */
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using System;
using System.ServiceModel;
using NorleZo.Fiscalisation.Implementation.Italy.Printer;

namespace NorleZo.Fiscalisation.Implementation.Italy
{
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry => FiscalCountry.Italy;
        public bool CloudArchive { get; set; }
        /// <summary>
        /// ItalianFiscalProperties rejects every value except Printer, and with Printer it also
        /// requires PrinterConfiguration to be non-null.
        /// </summary>
        public FiscalisationType FiscalisationType
        {
            get; set;
        }

        public PrinterConfiguration PrinterConfiguration { get; set; }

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
