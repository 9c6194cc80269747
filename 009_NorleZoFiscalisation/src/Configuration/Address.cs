/*
 * A postal location with street, street number, postal code, city and country code marked
 * required, plus an optional community that is left out of JSON when it holds its default value.
 * FullStreet joins street and number into one display string, and FromAdress builds a new plain
 * Address from another one.
 */
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Germany;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Merriam Webster: An ADDRESS is a place (such as a building) where a person or business is located.
    /// </summary>
    public class Address
    {
        [Required]
        public String Street { get; set; }

        [Required]
        public string StreetNumber { get; set; }

        [Required]
        public String PostalCode { get; set; }

        [Required]
        public String City { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public String Community { get; set; }

        [Required]
        public String CountryCode { get; set; }

        /// <summary>
        /// Computed and read-only, and never serialized; only the German country-specific check
        /// requires it. Example: Street "Main St" with StreetNumber "5" gives "Main St 5", while
        /// StreetNumber "5" alone gives " 5", which Trim turns into "5".
        /// </summary>
        [GermanFiscalisationRequired]

        [ReadOnly(true)]
        [JsonIgnore]
        public string FullStreet
        {
            get
            {
                string result = string.Empty;
                if (!string.IsNullOrEmpty(this.Street))
                {
                    result = this.Street;
                }
                if (!string.IsNullOrEmpty(this.StreetNumber))
                {
                    result += " " + this.StreetNumber;
                }
                return result.Trim();
            }
        }

        /// <summary>
        /// Copies the six stored properties into a new instance, so passing a subclass object
        /// returns a plain Address; a null argument throws NullReferenceException on the first
        /// property read.
        /// </summary>
        public static Address FromAdress(Address objectInheritsAddress)
        {
            return new Address
            {
                Street = objectInheritsAddress.Street,
                StreetNumber = objectInheritsAddress.StreetNumber,
                City = objectInheritsAddress.City,
                CountryCode = objectInheritsAddress.CountryCode,
                Community = objectInheritsAddress.Community,
                PostalCode = objectInheritsAddress.PostalCode
            };
        }
    }
}
