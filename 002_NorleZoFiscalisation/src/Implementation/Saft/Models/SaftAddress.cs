/*
 * Plain data holder for one postal address, used for company, store and partner addresses in the
 * SAF-T model.
 */
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    public class SaftAddress
    {
        public string Street { get; set; }
        public string StreetNumber { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string Community { get; set; }
        public string CountryCode { get; set; }
        /// <summary>
        /// Null means the address has no type.
        /// </summary>
        public AddressType? AddressType { get; set; }
    }
}
