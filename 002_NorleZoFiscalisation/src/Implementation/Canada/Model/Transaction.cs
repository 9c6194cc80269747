/*
 * Holds the Newtonsoft.Json data types for one transaction. Transaction is the root and nests
 * separate classes for amounts, activity sector, business address, client data, items, references,
 * tax numbers, system identity and signatures. JsonProperty maps every property to a short JSON
 * name, so the C# names never appear in the JSON. Items carry precision items, which can be built
 * from an item with a copy constructor and cannot nest further.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Canada.Model
{
    /// <summary>
    /// One WEB-SRM transaction ("transActu" / an element of "transLot") as TrustedFiscalModuleCanada builds it.
    /// All values are text in the Quebec formats (amounts "+000000000.00", dates "yyyyMMddHHmmss"); null members are
    /// left out of the JSON.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Transaction
    {
        /// <summary>
        /// TransactionReference writes its number and date under the same names noTrans and
        /// datTrans.
        /// </summary>
        [JsonProperty("noTrans")]
        public string Id { get; set; }

        [JsonProperty("datTrans")]
        public string TransactionDate { get; set; }

        [JsonProperty("modTrans")]
        public string Mode { get; set; }

        [JsonProperty("typTrans")]
        public string Type { get; set; }

        [JsonProperty("modPai")]
        public string PaymentMethod { get; set; }

        [JsonProperty("modImpr")]
        public string PrintMode { get; set; }

        [JsonProperty("formImpr")]
        public string PrintOption { get; set; }

        [JsonProperty("nomMandt")]
        public string BillCreatorName { get; set; }

        [JsonProperty("nomEntrp")]
        public string BusinessOperatorName { get; set; }

        [JsonProperty("noDossFO")]
        public string BillingFileNr { get; set; }

        [JsonProperty("relaCommer")]
        public string BusinessRelationType { get; set; }

        [JsonProperty("commerElectr")]
        public string EcommerceId { get; set; }

        /// <summary>
        /// Kept as text like every other value here; no date or offset parsing takes place in these
        /// types.
        /// </summary>
        [JsonProperty("utc")]
        public string Utc { get; set; }

        [JsonProperty("emprCertifSEV")]
        public string SrsCertificateThumbprint { get; set; }

        /// <summary>
        /// Nested objects such as this one are left out completely when null, following the
        /// class-level null handling.
        /// </summary>
        [JsonProperty("mont")]
        public TransactionAmount Amount { get; set; }

        [JsonProperty("sectActi")]
        public TransactionActivitySector ActivitySector { get; set; }

        /// <summary>
        /// Here "adr" is a single object, while TransactionClientInfo uses "adr" for an array of
        /// TransactionClientAddress: the same JSON name has a different shape under each parent.
        /// </summary>
        [JsonProperty("adr")]
        public TransactionBusinessAddress BusinessAddress { get; set; }

        [JsonProperty("clint")]
        public TransactionClientInfo ClientInfo { get; set; }

        [JsonProperty("items")]
        public List<TransactionItem> Items { get; set; }

        [JsonProperty("refs")]
        public List<TransactionReference> References { get; set; }

        [JsonProperty("noTax")]
        public TransactionRegisteredTaxIdentifiers RegisteredTaxIds { get; set; }

        /// <summary>
        /// Written as upper-case "SEV", like "TPS" and "TVQ" in TransactionAmount, while most other
        /// keys are lower case.
        /// </summary>
        [JsonProperty("SEV")]
        public TransactionSalesRecordingSystem SalesRecordingSystem { get; set; }

        [JsonProperty("signa")]
        public TransactionSrsSignatures SrsSignatures { get; set; }
    }

    /// <summary>
    /// Every amount is a string, so sign, padding and decimals are whatever the builder writes;
    /// nothing here converts or checks numbers.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class TransactionAmount
    {
        /// <summary>
        /// Each member is written only when set, so a transaction can carry any subset of these
        /// amounts.
        /// </summary>
        [JsonProperty("avantTax")]
        public string BeforeTaxation { get; set; }

        [JsonProperty("TPS")]
        public string PaidGst { get; set; }

        [JsonProperty("TVQ")]
        public string PaidQst { get; set; }

        [JsonProperty("apresTax")]
        public string AfterTaxation { get; set; }

        [JsonProperty("ajus")]
        public string Adjustment { get; set; }

        [JsonProperty("mtdu")]
        public string Mtdu { get; set; }

        [JsonProperty("pourb")]
        public string Tip { get; set; }
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class TransactionActivitySector
    {
        [JsonProperty("abrvt")]
        public string Abbreviation { get; set; }

        [JsonProperty("typServ")]
        public string Type { get; set; }

        [JsonProperty("noTabl")]
        public string TableNr { get; set; }

        [JsonProperty("nbClint")]
        public string NrOfClients { get; set; }
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class TransactionBusinessAddress
    {
        [JsonProperty("noCivq")]
        public string StreetNr { get; set; }

        /// <summary>
        /// Both address classes use "noCivq" for the civic number and "cp" for the postal code.
        /// </summary>
        [JsonProperty("cp")]
        public string PostalCode { get; set; }
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class TransactionClientInfo
    {
        [JsonProperty("nom")]
        public string Name { get; set; }

        [JsonProperty("noTvq")]
        public string QstRegistrationNr { get; set; }

        [JsonProperty("noTel1")]
        public string PhoneNr1 { get; set; }

        [JsonProperty("noTel2")]
        public string PhoneNr2 { get; set; }

        [JsonProperty("courl")]
        public string Email { get; set; }

        /// <summary>
        /// A null list is left out, but an empty list is still written as [], because only null
        /// values are ignored.
        /// </summary>
        [JsonProperty("adr")]
        public List<TransactionClientAddress> Addresses { get; set; }
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class TransactionClientAddress
    {
        [JsonProperty("typAdr")]
        public string Type { get; set; }

        [JsonProperty("noCivq")]
        public string HouseNr { get; set; }

        [JsonProperty("rue")]
        public string Street { get; set; }

        [JsonProperty("ville")]
        public string City { get; set; }

        [JsonProperty("cp")]
        public string PostalCode { get; set; }
    }

    /// <summary>
    /// One line of the transaction; its sub-items and discounts follow as precision items ("preci").
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class TransactionItem
    {
        [JsonProperty("qte")]
        public string Quantity { get; set; }

        [JsonProperty("descr")]
        public string Description { get; set; }

        [JsonProperty("prixUnit")]
        public string UnitPrice { get; set; }

        [JsonProperty("prix")]
        public string TotalPrice { get; set; }

        [JsonProperty("tax")]
        public string TaxIndicator { get; set; }

        [JsonProperty("acti")]
        public string ActivitySubsector { get; set; }

        /// <summary>
        /// Precision items have no "preci" property of their own, so nesting stops at one level.
        /// </summary>
        [JsonProperty("preci")]
        public List<TransactionPrecisionItem> PrecisionItems { get; set; }
    }

    /// <summary>
    /// A sub-item or discount line under an item: the item's fields without further precision items.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class TransactionPrecisionItem
    {
        /// <summary>
        /// With a second constructor present, this one keeps a parameterless way to create
        /// instances, which Newtonsoft.Json uses when reading JSON and which object initializers
        /// need.
        /// </summary>
        public TransactionPrecisionItem()
        {
        }

        /// <summary>
        /// Copies the six scalar fields of the item. The item's own PrecisionItems are not carried
        /// over, and a null item throws when its fields are read.
        /// </summary>
        public TransactionPrecisionItem(TransactionItem item)
        {
            Quantity = item.Quantity;
            Description = item.Description;
            UnitPrice = item.UnitPrice;
            TotalPrice = item.TotalPrice;
            TaxIndicator = item.TaxIndicator;
            ActivitySubsector = item.ActivitySubsector;
        }

        /// <summary>
        /// These JSON names match TransactionItem's, so a precision item serializes like an item
        /// without "preci".
        /// </summary>
        [JsonProperty("qte")]
        public string Quantity { get; set; }

        [JsonProperty("descr")]
        public string Description { get; set; }

        [JsonProperty("prixUnit")]
        public string UnitPrice { get; set; }

        [JsonProperty("prix")]
        public string TotalPrice { get; set; }

        [JsonProperty("tax")]
        public string TaxIndicator { get; set; }

        [JsonProperty("acti")]
        public string ActivitySubsector { get; set; }
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class TransactionReference
    {
        /// <summary>
        /// Refers to an earlier transaction by the number and date it was sent with, plus its
        /// amount before taxes.
        /// </summary>
        [JsonProperty("noTrans")]
        public string TransactionNr { get; set; }

        [JsonProperty("datTrans")]
        public string TransactionDate { get; set; }

        [JsonProperty("avantTax")]
        public string AmountBeforeTaxation { get; set; }
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class TransactionRegisteredTaxIdentifiers
    {
        /// <summary>
        /// Both ids are written only when set; a transaction without them has no "noTax" object.
        /// </summary>
        [JsonProperty("noTPS")]
        public string GstId { get; set; }

        [JsonProperty("noTVQ")]
        public string QstId { get; set; }
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class TransactionSalesRecordingSystem
    {
        /// <summary>
        /// The system identity is sent with every transaction, all as text values.
        /// </summary>
        [JsonProperty("idSEV")]
        public string NameId { get; set; }

        [JsonProperty("idVersi")]
        public string VersionId { get; set; }

        [JsonProperty("codCertif")]
        public string CertificationCode { get; set; }

        [JsonProperty("idPartn")]
        public string PartnerId { get; set; }

        [JsonProperty("versi")]
        public string Version { get; set; }

        [JsonProperty("versiParn")]
        public string ParentVersion { get; set; }
    }

    /// <summary>
    /// The SEV's ECDSA signature of this transaction ("actu"), the one of the transaction before it ("preced") and
    /// when it was made.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class TransactionSrsSignatures
    {
        [JsonProperty("actu")]
        public string Signature { get; set; }

        /// <summary>
        /// Carries the signature of the transaction before this one, which links the signatures
        /// into a sequence.
        /// </summary>
        [JsonProperty("preced")]
        public string PreviousSignature { get; set; }

        /// <summary>
        /// A text date like the other dates in these types.
        /// </summary>
        [JsonProperty("datActu")]
        public string SignatureDate { get; set; }
    }
}
