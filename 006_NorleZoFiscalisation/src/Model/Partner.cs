using System.Collections.Generic;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Model
{
    /// <summary>
    /// The business partner of a document (the customer); its own address fields are the default
    /// address, further addresses (billing, delivery) are in Addresses. Null fields are left out of the JSON.
    /// </summary>
    public class Partner : Address
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Caption { get; set; }

        public PartnerType PartnerType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string PartnerClassification { get; set; }

        /// <summary>
        /// True for a company, false for a private person.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsBusiness { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string TaxNumber { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string VatNumber { get; set; }

        /// <summary>
        /// Kind of the identity document in PartnerIdentification.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public PartnerIdentificationType? IdentificationType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string PartnerIdentification { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<CompanyIdentification> CompanyIdentification { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<DocumentAddress> Addresses { get; set; } = new List<DocumentAddress>();

        /// <summary>
        /// Role of the partner's own address (used by Canada).
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public AddressType? AddressType { get; set; }

        /// <summary>
        /// The partner's own address fields as an address without type.
        /// </summary>
        public DocumentAddress GetDefaultAddress()
        {
            return new DocumentAddress
            {
                Street = Street,
                StreetNumber = StreetNumber,
                PostalCode = PostalCode,
                City = City,
                Community = Community,
                CountryCode = CountryCode
            };
        }
    }
}
