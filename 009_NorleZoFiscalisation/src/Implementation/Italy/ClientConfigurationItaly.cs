using System;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Italy.Printer;

namespace NorleZo.Fiscalisation.Implementation.Italy
{
    /// <summary>
    /// Holds the Italian client settings. There is no sensitive data to handle.
    /// </summary>
    public class ClientConfigurationItaly : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry
        {
            get { return FiscalCountry.Italy; }
        }

        public bool CloudArchive
        {
            get;
            set;
        }

        public FiscalisationTypeItaly FiscalisationTypeItaly
        {
            get;
            set;
        }

        /// <summary>
        /// Not initialised here, so it is null until it is assigned.
        /// </summary>
        public PrinterConfiguration PrinterConfiguration
        {
            get;
            set;
        }

        public void Encrypt(Guid uniqueClientId)
        {
            // we dont have sensitive data here, no need to encrypt
        }

        /// <summary>
        /// Returning false means nothing was carried over.
        /// </summary>
        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // no values to preserve
            return false;
        }

        public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
        {
            // no need to move any data to the cloud for this country
        }

        public void RemoveSensitiveData()
        {
        }
    }
}
