using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Spain
{
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry => FiscalCountry.Spain;

        public bool CloudArchive { get; set; }

        /// <summary>
        /// Stored as given; none of the methods below clear or carry it over.
        /// </summary>
        public string TicketBaiDevLicense { get; set; }

        /// <summary>
        /// Company tax identification number. Contributor vat number in Spain.
        /// </summary>
        public string SoftwareCompanyNifCode { get; set; }

        /// <summary>
        /// All three interface members are empty, so a new Spanish setup never inherits earlier
        /// values.
        /// </summary>
        public void Encrypt(System.Guid uniqueClientId)
        {
            // Intentionaly empty
        }

        public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // no values to preserve
            return false;
        }

        public void UpdateCloudConfiguration(System.Guid uniqueClientId, Common.ICloudConnector connector)
        {
            // Intentionaly empty
        }

        public void RemoveSensitiveData()
        {
            // Intentionaly empty
        }
    }
}
