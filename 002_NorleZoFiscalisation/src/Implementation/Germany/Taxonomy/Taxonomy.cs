/*
 * Plain Json.NET data classes that map a nested snake_case JSON document onto C# properties; they
 * hold no logic, so all behaviour comes from the attributes when Json.NET reads or writes these
 * objects. The graph nests downward: Company holds an AddressStrict and a Location, Location holds
 * a CashRegister, and the register carries purchaser agencies, slaves, software and VAT
 * definitions, while CashStatement groups BusinessCase and Payment records and Transaction splits
 * into head, data and security, with Data holding Line and Item records. Many properties name a
 * JsonConverter type that Json.NET runs for that property alone in place of its default
 * conversion, and properties marked NullValueHandling.Ignore are left out of the output when null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy
{
    /// <summary>
    /// Both members are reference types marked to skip nulls, so an instance with nothing set
    /// serializes to an empty JSON object {}.
    /// </summary>
    public class CashStatement
    {
        [JsonProperty("business_cases", NullValueHandling = NullValueHandling.Ignore)]
        public List<BusinessCase> BusinessCases { get; set; }

        [JsonProperty("payment", NullValueHandling = NullValueHandling.Ignore)]
        public Payment Payment { get; set; }
    }

    /// <summary>
    /// AmountsPerVatId and Type have no null handling set, so their keys always appear in the
    /// output, and a null AmountsPerVatId is written as "amounts_per_vat_id": null rather than
    /// being dropped.
    /// </summary>
    public class BusinessCase
    {
        [JsonProperty("amounts_per_vat_id")]
        public List<VatAmountGrossAndNet> AmountsPerVatId { get; set; }

        [JsonProperty("custom_fields", NullValueHandling = NullValueHandling.Ignore)]
        public CustomFields CustomFields { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(PurpleMinMaxLengthCheckConverter))]
        public string Name { get; set; }

        /// <summary>
        /// Nullable so the key can be absent: a null value is omitted when writing, and reading a
        /// document without the key leaves the property null.
        /// </summary>
        [JsonProperty("purchaser_agency_id", NullValueHandling = NullValueHandling.Ignore)]
        public long? PurchaserAgencyId { get; set; }

        [JsonProperty("type")]
        public BusinessCaseType Type { get; set; }
    }

    /// <summary>
    /// Gross, net and tax amounts for one VAT id; the three decimals are non-nullable, so they are
    /// always written and an amount never assigned goes out as 0. The class does not enforce that
    /// InclVat equals ExclVat plus Vat, so figures such as 11.90, 10.00 and 1.90 agree only because
    /// the caller computed them that way.
    /// </summary>
    public class VatAmountGrossAndNet
    {
        /// <summary>
        /// The converter named here handles this property's reading and writing instead of
        /// Json.NET's default decimal handling; VatAmountGrossAndNetReceipt uses a differently
        /// named converter for the same three keys, so the two classes share a JSON shape but not
        /// their conversion.
        /// </summary>
        [JsonProperty("excl_vat")]
        [JsonConverter(typeof(PurpleMinMaxValueCheckConverter))]
        public decimal ExclVat { get; set; }

        /// <summary>
        /// Non-nullable long, so a document without "id" reads as 0, and 0 is written back out.
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("incl_vat")]
        [JsonConverter(typeof(PurpleMinMaxValueCheckConverter))]
        public decimal InclVat { get; set; }

        [JsonProperty("vat")]
        [JsonConverter(typeof(PurpleMinMaxValueCheckConverter))]
        public decimal Vat { get; set; }
    }

    /// <summary>
    /// Declares no properties, so Json.NET writes it as {} and, under default settings, ignores any
    /// keys found under custom_fields when reading; their content does not survive a round trip
    /// through this class.
    /// </summary>
    public class CustomFields
    {
    }

    /// <summary>
    /// None of the four members has null handling, so a Payment always writes cash_amount,
    /// cash_amounts_by_currency, full_amount and payment_types, with a null list written as JSON
    /// null.
    /// </summary>
    public class Payment
    {
        [JsonProperty("cash_amount")]
        [JsonConverter(typeof(FluffyMinMaxValueCheckConverter))]
        public decimal CashAmount { get; set; }

        /// <summary>
        /// Per-currency breakdown of the cash part; nothing in the class ties the sum of its Amount
        /// values to CashAmount.
        /// </summary>
        [JsonProperty("cash_amounts_by_currency")]
        public List<CashAmountsByCurrency> CashAmountsByCurrency { get; set; }

        [JsonProperty("full_amount")]
        [JsonConverter(typeof(FluffyMinMaxValueCheckConverter))]
        public decimal FullAmount { get; set; }

        [JsonProperty("payment_types")]
        public List<PaymentPaymentType> PaymentTypes { get; set; }
    }

    /// <summary>
    /// Follows the same amount and currency-code pattern as PaymentPaymentType, but without a name,
    /// type or foreign amount.
    /// </summary>
    public class CashAmountsByCurrency
    {
        [JsonProperty("amount")]
        [JsonConverter(typeof(FluffyMinMaxValueCheckConverter))]
        public decimal Amount { get; set; }

        [JsonProperty("currency_code")]
        public Currency CurrencyCode { get; set; }

        [JsonProperty("custom_fields", NullValueHandling = NullValueHandling.Ignore)]
        public CustomFields CustomFields { get; set; }
    }

    public class PaymentPaymentType
    {
        [JsonProperty("amount")]
        [JsonConverter(typeof(FluffyMinMaxValueCheckConverter))]
        public decimal Amount { get; set; }

        [JsonProperty("currency_code")]
        public Currency CurrencyCode { get; set; }

        [JsonProperty("custom_fields", NullValueHandling = NullValueHandling.Ignore)]
        public CustomFields CustomFields { get; set; }

        /// <summary>
        /// A null value omits the key when writing; otherwise the converter processes the amount.
        /// </summary>
        [JsonProperty("foreign_amount", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(FluffyMinMaxValueCheckConverter))]
        public decimal? ForeignAmount { get; set; }

        /// <summary>
        /// Handled by a different converter type than BusinessCase.Name, so a string accepted for
        /// one Name is not guaranteed to be accepted for the other.
        /// </summary>
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(FluffyMinMaxLengthCheckConverter))]
        public string Name { get; set; }

        [JsonProperty("type")]
        public TypeEnum Type { get; set; }
    }

    public class CustomFieldDefinitions
    {
    }

    /// <summary>
    /// Address and Location are written even when null, whereas TaxNumber and VatIdNumber disappear
    /// from the output when null, so either identifier may be absent.
    /// </summary>
    public class Company
    {
        [JsonProperty("address")]
        public AddressStrict Address { get; set; }

        [JsonProperty("location")]
        public Location Location { get; set; }

        [JsonProperty("name")]
        [JsonConverter(typeof(FluffyMinMaxLengthCheckConverter))]
        public string Name { get; set; }

        /// <summary>
        /// Company, Location and PurchaserAgency use the same converter types for tax_number and
        /// vat_id_number, so changing either converter affects all of them.
        /// </summary>
        [JsonProperty("tax_number", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndecentMinMaxLengthCheckConverter))]
        public string TaxNumber { get; set; }

        [JsonProperty("vat_id_number", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(HilariousMinMaxLengthCheckConverter))]
        public string VatIdNumber { get; set; }
    }

    /// <summary>
    /// Used by Company, Location and PurchaserAgency; none of its four keys has null handling, so a
    /// null street or city is not dropped from the output.
    /// </summary>
    public class AddressStrict
    {
        [JsonProperty("city")]
        [JsonConverter(typeof(TentacledMinMaxLengthCheckConverter))]
        public string City { get; set; }

        [JsonProperty("country_code")]
        public CountryCode CountryCode { get; set; }

        [JsonProperty("postal_code")]
        [JsonConverter(typeof(StickyMinMaxLengthCheckConverter))]
        public string PostalCode { get; set; }

        [JsonProperty("street")]
        [JsonConverter(typeof(FluffyMinMaxLengthCheckConverter))]
        public string Street { get; set; }
    }

    /// <summary>
    /// Has its own AddressStrict, separate from the company's, so the two addresses can differ.
    /// </summary>
    public class Location
    {
        [JsonProperty("address")]
        public AddressStrict Address { get; set; }

        [JsonProperty("cash_register")]
        public CashRegister CashRegister { get; set; }

        [JsonProperty("name")]
        [JsonConverter(typeof(FluffyMinMaxLengthCheckConverter))]
        public string Name { get; set; }

        [JsonProperty("vat_id_number", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(HilariousMinMaxLengthCheckConverter))]
        public string VatIdNumber { get; set; }
    }

    /// <summary>
    /// Brand, Id and Model share one converter type and SerialNumber uses another; the optional
    /// groups (processing flags, purchaser agencies, slaves, software) are omitted when null, while
    /// VatDefinitions is always written.
    /// </summary>
    public class CashRegister
    {
        [JsonProperty("base_currency_code")]
        public Currency BaseCurrencyCode { get; set; }

        [JsonProperty("brand")]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Brand { get; set; }

        [JsonProperty("custom_fields", NullValueHandling = NullValueHandling.Ignore)]
        public CustomFields CustomFields { get; set; }

        [JsonProperty("id")]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Id { get; set; }

        [JsonProperty("model")]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Model { get; set; }

        [JsonProperty("processing_flags", NullValueHandling = NullValueHandling.Ignore)]
        public ProcessingFlags ProcessingFlags { get; set; }

        /// <summary>
        /// Each entry's Id is a long, the same type as BusinessCase.PurchaserAgencyId and
        /// BusinessCaseLineClass.PurchaserAgencyId; these classes perform no lookup between them.
        /// </summary>
        [JsonProperty("purchaser_agencies", NullValueHandling = NullValueHandling.Ignore)]
        public List<PurchaserAgency> PurchaserAgencies { get; set; }

        [JsonProperty("serial_number")]
        [JsonConverter(typeof(AmbitiousMinMaxLengthCheckConverter))]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Each Slave carries its own serial number and optional software, using the same converter
        /// types as the register's own fields.
        /// </summary>
        [JsonProperty("slaves", NullValueHandling = NullValueHandling.Ignore)]
        public List<Slave> Slaves { get; set; }

        [JsonProperty("software", NullValueHandling = NullValueHandling.Ignore)]
        public CashRegisterSoftware Software { get; set; }

        /// <summary>
        /// Each VatDefinition pairs a long Id with a percentage; the Id fields in the amount
        /// classes are the same long type, but nothing here checks them against this list.
        /// </summary>
        [JsonProperty("vat_definitions")]
        public List<VatDefinition> VatDefinitions { get; set; }
    }

    /// <summary>
    /// Unlike the other keys, this one is not snake_case; the attribute string fixes it
    /// independently of the property name. Being a nullable bool, it has three states: null omits
    /// the key, while true or false writes it.
    /// </summary>
    public class ProcessingFlags
    {
        [JsonProperty("UmsatzsteuerNichtErmittelbar", NullValueHandling = NullValueHandling.Ignore)]
        public bool? UmsatzsteuerNichtErmittelbar { get; set; }
    }

    public class PurchaserAgency
    {
        [JsonProperty("address")]
        public AddressStrict Address { get; set; }

        [JsonProperty("custom_fields", NullValueHandling = NullValueHandling.Ignore)]
        public CustomFields CustomFields { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        [JsonConverter(typeof(FluffyMinMaxLengthCheckConverter))]
        public string Name { get; set; }

        [JsonProperty("tax_number", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndecentMinMaxLengthCheckConverter))]
        public string TaxNumber { get; set; }

        [JsonProperty("vat_id_number", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(HilariousMinMaxLengthCheckConverter))]
        public string VatIdNumber { get; set; }
    }

    /// <summary>
    /// Only SerialNumber and SlaveId lack null handling, so they are the two keys always present in
    /// a slave's output.
    /// </summary>
    public class Slave
    {
        [JsonProperty("brand", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Brand { get; set; }

        [JsonProperty("custom_fields", NullValueHandling = NullValueHandling.Ignore)]
        public CustomFields CustomFields { get; set; }

        [JsonProperty("model", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Model { get; set; }

        [JsonProperty("serial_number")]
        [JsonConverter(typeof(AmbitiousMinMaxLengthCheckConverter))]
        public string SerialNumber { get; set; }

        [JsonProperty("slave_id")]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string SlaveId { get; set; }

        [JsonProperty("software", NullValueHandling = NullValueHandling.Ignore)]
        public SlaveSoftware Software { get; set; }
    }

    public class SlaveSoftware
    {
        [JsonProperty("brand", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Brand { get; set; }

        [JsonProperty("version", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Version { get; set; }
    }

    public class CashRegisterSoftware
    {
        [JsonProperty("brand", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Brand { get; set; }

        [JsonProperty("version", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Version { get; set; }
    }

    /// <summary>
    /// Percentage runs through its own converter type, distinct from the converters used on the
    /// amount classes.
    /// </summary>
    public class VatDefinition
    {
        [JsonProperty("custom_fields", NullValueHandling = NullValueHandling.Ignore)]
        public CustomFields CustomFields { get; set; }

        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(CunningMinMaxLengthCheckConverter))]
        public string Description { get; set; }

        [JsonProperty("percentage")]
        [JsonConverter(typeof(TentacledMinMaxValueCheckConverter))]
        public decimal Percentage { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }
    }

    /// <summary>
    /// With Tse null the object serializes as {}.
    /// </summary>
    public class CashPointClosingSecurity
    {
        [JsonProperty("tse", NullValueHandling = NullValueHandling.Ignore)]
        public PurpleTse Tse { get; set; }
    }

    public class PurpleTse
    {
        [JsonProperty("modules")]
        public List<Module> Modules { get; set; }

        [JsonProperty("process_data_encoding")]
        public ProcessDataEncoding ProcessDataEncoding { get; set; }
    }

    /// <summary>
    /// Certificate has no converter or null handling, so its text passes through unchanged and a
    /// null certificate is written as JSON null; only SerialNumber runs through a converter.
    /// </summary>
    public class Module
    {
        [JsonProperty("certificate")]
        public string Certificate { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("log_time_format")]
        public LogTimeFormat LogTimeFormat { get; set; }

        [JsonProperty("serial_number")]
        [JsonConverter(typeof(FriskyMinMaxLengthCheckConverter))]
        public string SerialNumber { get; set; }

        [JsonProperty("signature_algorithm")]
        public SignatureAlgorithm SignatureAlgorithm { get; set; }
    }

    /// <summary>
    /// Data and Head are always written; Security is written only when set.
    /// </summary>
    public class Transaction
    {
        [JsonProperty("data")]
        public Data Data { get; set; }

        [JsonProperty("head")]
        public TransactionHead Head { get; set; }

        [JsonProperty("security", NullValueHandling = NullValueHandling.Ignore)]
        public TransactionSecurity Security { get; set; }
    }

    /// <summary>
    /// Only FullAmountInclVat is always written; every list and Notes are dropped when null, so a
    /// minimal body holds just full_amount_incl_vat.
    /// </summary>
    public class Data
    {
        [JsonProperty("amounts_per_vat_id", NullValueHandling = NullValueHandling.Ignore)]
        public List<VatAmountGrossAndNetReceipt> AmountsPerVatId { get; set; }

        [JsonProperty("full_amount_incl_vat")]
        [JsonConverter(typeof(FluffyMinMaxValueCheckConverter))]
        public decimal FullAmountInclVat { get; set; }

        [JsonProperty("lines", NullValueHandling = NullValueHandling.Ignore)]
        public List<Line> Lines { get; set; }

        [JsonProperty("notes", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(BraggadociousMinMaxLengthCheckConverter))]
        public string Notes { get; set; }

        [JsonProperty("payment_types", NullValueHandling = NullValueHandling.Ignore)]
        public List<DataPaymentType> PaymentTypes { get; set; }
    }

    /// <summary>
    /// Has the same keys as VatAmountGrossAndNet, but all three amounts use the converter type that
    /// Payment amounts use rather than the one on VatAmountGrossAndNet.
    /// </summary>
    public class VatAmountGrossAndNetReceipt
    {
        [JsonProperty("excl_vat")]
        [JsonConverter(typeof(FluffyMinMaxValueCheckConverter))]
        public decimal ExclVat { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("incl_vat")]
        [JsonConverter(typeof(FluffyMinMaxValueCheckConverter))]
        public decimal InclVat { get; set; }

        [JsonProperty("vat")]
        [JsonConverter(typeof(FluffyMinMaxValueCheckConverter))]
        public decimal Vat { get; set; }
    }

    /// <summary>
    /// Storno is a non-nullable bool without null handling, so it is always written and reads as
    /// false when the key is missing. Id, Text and VoucherId each run through a converter, and
    /// BusinessCase is written even when null.
    /// </summary>
    public class Line
    {
        [JsonProperty("business_case")]
        public BusinessCaseLine BusinessCase { get; set; }

        [JsonProperty("custom_fields", NullValueHandling = NullValueHandling.Ignore)]
        public CustomFields CustomFields { get; set; }

        [JsonProperty("id")]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Id { get; set; }

        /// <summary>
        /// Null omits the key; true or false writes it.
        /// </summary>
        [JsonProperty("in_house", NullValueHandling = NullValueHandling.Ignore)]
        public bool? InHouse { get; set; }

        [JsonProperty("item", NullValueHandling = NullValueHandling.Ignore)]
        public Item Item { get; set; }

        [JsonProperty("references", NullValueHandling = NullValueHandling.Ignore)]
        public List<Reference> References { get; set; }

        [JsonProperty("source_cash_register", NullValueHandling = NullValueHandling.Ignore)]
        public SourceCashRegister SourceCashRegister { get; set; }

        [JsonProperty("storno")]
        public bool Storno { get; set; }

        [JsonProperty("text")]
        [JsonConverter(typeof(MischievousMinMaxLengthCheckConverter))]
        public string Text { get; set; }

        [JsonProperty("voucher_id", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string VoucherId { get; set; }
    }

    /// <summary>
    /// Mirrors BusinessCase key for key, but its amounts are VatAmountOnly entries, whose three
    /// figures are each optional rather than the always-present decimals of VatAmountGrossAndNet.
    /// </summary>
    public class BusinessCaseLineClass
    {
        [JsonProperty("amounts_per_vat_id")]
        public List<VatAmountOnly> AmountsPerVatId { get; set; }

        [JsonProperty("custom_fields", NullValueHandling = NullValueHandling.Ignore)]
        public CustomFields CustomFields { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(PurpleMinMaxLengthCheckConverter))]
        public string Name { get; set; }

        [JsonProperty("purchaser_agency_id", NullValueHandling = NullValueHandling.Ignore)]
        public long? PurchaserAgencyId { get; set; }

        [JsonProperty("type")]
        public BusinessCaseType Type { get; set; }
    }

    /// <summary>
    /// Only Id is always written; any of incl_vat, excl_vat and vat can be left null and dropped.
    /// For example, an entry with Id 1 and only InclVat set writes just the id and incl_vat keys,
    /// in that declaration order.
    /// </summary>
    public class VatAmountOnly
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("incl_vat", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(PurpleMinMaxValueCheckConverter))]
        public decimal? InclVat { get; set; }

        [JsonProperty("excl_vat", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(PurpleMinMaxValueCheckConverter))]
        public decimal? ExclVat { get; set; }

        [JsonProperty("vat", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(PurpleMinMaxValueCheckConverter))]
        public decimal? Vat { get; set; }
    }

    /// <summary>
    /// Base, discount and extra amounts all use VatAmountOnly lists that are dropped when null;
    /// Number, PricePerUnit and Quantity are the always-written keys.
    /// </summary>
    public class Item
    {
        [JsonProperty("base_amounts_per_vat_id", NullValueHandling = NullValueHandling.Ignore)]
        public List<VatAmountOnly> BaseAmountsPerVatId { get; set; }

        [JsonProperty("custom_fields", NullValueHandling = NullValueHandling.Ignore)]
        public CustomFields CustomFields { get; set; }

        [JsonProperty("discounts_per_vat_id", NullValueHandling = NullValueHandling.Ignore)]
        public List<VatAmountOnly> DiscountsPerVatId { get; set; }

        [JsonProperty("extra_amounts_per_vat_id", NullValueHandling = NullValueHandling.Ignore)]
        public List<VatAmountOnly> ExtraAmountsPerVatId { get; set; }

        [JsonProperty("group_id", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(PurpleMinMaxLengthCheckConverter))]
        public string GroupId { get; set; }

        [JsonProperty("group_name", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string GroupName { get; set; }

        [JsonProperty("gtin", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Gtin { get; set; }

        [JsonProperty("number")]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Number { get; set; }

        /// <summary>
        /// Uses the same converter type as the BusinessCase amounts, while Quantity has its own;
        /// the class computes no line total from PricePerUnit and Quantity.
        /// </summary>
        [JsonProperty("price_per_unit")]
        [JsonConverter(typeof(PurpleMinMaxValueCheckConverter))]
        public decimal PricePerUnit { get; set; }

        [JsonProperty("quantity")]
        [JsonConverter(typeof(StickyMinMaxValueCheckConverter))]
        public decimal Quantity { get; set; }

        /// <summary>
        /// The only optional number in Item without a converter, so Json.NET's default decimal
        /// handling applies.
        /// </summary>
        [JsonProperty("quantity_factor", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? QuantityFactor { get; set; }

        [JsonProperty("quantity_measure", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string QuantityMeasure { get; set; }

        /// <summary>
        /// Lets an item nest further entries; a null list leaves sub_items out.
        /// </summary>
        [JsonProperty("sub_items", NullValueHandling = NullValueHandling.Ignore)]
        public List<SubItem> SubItems { get; set; }
    }
}
