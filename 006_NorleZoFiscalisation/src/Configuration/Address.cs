/*
 * Holds a postal address whose stored parts are marked with data-annotation attributes, plus a
 * FullStreet value computed from Street and StreetNumber and a static copy method. FullStreet is
 * skipped by JSON and marked read-only, so it is rebuilt on each read rather than stored.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Germany;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Represents an address with street, house number, postal code and city.
    /// </summary>
    public class Address
    {
        [Required]
        public string Street { get; set; }

        [Required]
        public string StreetNumber { get; set; }

        [Required]
        public string PostalCode { get; set; }

        [Required]
        public string City { get; set; }

        /// <summary>
        /// Community is left out of JSON output while it holds its default value, null.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Community { get; set; }

        [Required]
        public string CountryCode { get; set; }
        
        /// <summary>
        /// Gets the combined information about Street and StreetNumber.
        /// </summary>
        [GermanFiscalisationRequired]
        [ReadOnly(true)]
        [JsonIgnore]
        public string FullStreet
        {
            get
            {
                // Joins the two parts with one space, for example Street "Main" and StreetNumber
                // "5" give "Main 5", and both empty give "".
                string result = String.Empty;
                if (!string.IsNullOrEmpty(Street))
                {
                    result = Street;
                }

                if (!string.IsNullOrEmpty(StreetNumber))
                {
                    result += ' ' + StreetNumber;
                }

                // Trim drops the leading space left when only StreetNumber is set, so " 5" becomes
                // "5".
                return result.Trim();
            }
        }

        /// <summary>
        /// Copies the six stored properties into a new plain Address, so members of a subclass such
        /// as AddressType are not carried over; a null argument throws NullReferenceException on
        /// the first property read.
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
