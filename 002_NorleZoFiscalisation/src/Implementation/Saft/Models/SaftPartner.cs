/*
 * Plain data holder for a customer or partner with tax numbers and addresses, plus a lookup for
 * the address to bill.
 */
using NorleZo.Fiscalisation.Configuration;
using System.Collections.Generic;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    public class SaftPartner
    {
        public string Id { get; set; }
        public string Caption { get; set; }
        public SaftCustomerTypesEnum CustomerType { get; set; }
        public List<SaftAddress> Addresses { get; set; }
        public string VatNumber { get; set; }
        public string TaxNumber { get; set; }
        public bool? IsBusiness { get; set; }

        /// <summary>
        /// Returns the first address typed as billing address, else the first address with no type,
        /// else null. Example: [other type, untyped, billing] gives the billing one; [other type,
        /// untyped] gives the untyped one; [other type] gives null. A null Addresses list also
        /// gives null.
        /// </summary>
        public SaftAddress GetBillingAddressOrDefault()
        {
            if (Addresses == null)
            {
                return null;
            }

            var billingAddress = Addresses.Where(a => a.AddressType.HasValue && a.AddressType.Value == AddressType.BillingAddress)
                                          .FirstOrDefault();
            if (billingAddress == null)
            {
                billingAddress = Addresses.Where(a => !a.AddressType.HasValue)
                                          .FirstOrDefault();
            }

            return billingAddress;
        }
    }
}
