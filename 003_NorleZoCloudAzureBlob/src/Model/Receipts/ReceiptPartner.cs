/*
 * Holds the business partner attached to a digital receipt: identity, type, classification, VAT
 * number and postal address. It is serialized with camel-case JSON names such as vatNumber and
 * postalCode. PartnerType is a nullable integer, so it can be left out.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace NorleZo.Cloud.AzureBlob.Model.Receipts
{
    /// <summary>
    /// Represents the partner of the digital receipt.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ReceiptPartner
    {
        public string Id { get; set; }
        public string Caption { get; set; }
        public int? PartnerType { get; set; }
        public string PartnerClassification { get; set; }
        public string VatNumber { get; set; }
        public string Street { get; set; }
        public string StreetNumber { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string CountryCode { get; set; }
    }
}
