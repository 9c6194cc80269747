using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorleZo.Fiscalisation.Implementation.Germany;

namespace NorleZo.Fiscalisation.Configuration
{
    public class Address
    {
        /// <summary>
        /// The street address without the house number.
        /// </summary>
        [Required]
        public string Street { get; set; }

        /// <summary>
        /// The house number.
        /// </summary>
        [Required]
        public string StreetNumber { get; set; }

        /// <summary>
        /// The postal code.
        /// </summary>
        [Required]
        public string PostalCode { get; set; }

        /// <summary>
        /// The city or town
        /// </summary>
        [Required]
        public string City { get; set; }

        /// <summary>
        /// The County/Community - if applicable.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Community { get; set; }

        /// <summary>
        /// The International Country Code (i.e. AT for Austria).
        /// </summary>
        [Required]
        public string CountryCode { get; set; }

        /// <summary>
        /// Concatenates the Street and StreetNumber
        /// </summary>
        [GermanFiscalisationRequired]
        [ReadOnly(true)]
        [JsonIgnore]
        public string FullStreet
        {
            // Missing parts are skipped. For example, Street "Main" with StreetNumber "5" gives
            // "Main 5", and a number alone gives "5" once trimmed.
            get
            {
                var result = string.Empty;

                if (!string.IsNullOrEmpty(Street))
                {
                    result = Street;
                }

                if (!string.IsNullOrEmpty(StreetNumber))
                {
                    result = result + " " + StreetNumber;
                }

                return result.Trim();
            }
        }

        /// <summary>
        /// Copies the six fields into a plain Address; no other members of the source are kept.
        /// Throws NullReferenceException on null input.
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
