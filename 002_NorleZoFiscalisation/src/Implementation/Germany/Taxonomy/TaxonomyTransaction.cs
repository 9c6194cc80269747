/*
 * Defines the JSON shape of a transaction's head, participants, references, TSE security data,
 * payments and VAT amounts, read and written with Newtonsoft.Json. Each property maps to a
 * snake_case key through JsonProperty. Properties marked NullValueHandling.Ignore are left out
 * when null; the rest are always written, so numbers, flags and timestamps appear even at their
 * defaults. Several string and decimal properties go through the converter types named on them,
 * and TransactionHead.Number also names the transaction's entry in TaxonomyFileStore's open
 * closing zip.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy
{
    /// <summary>
    /// Master data of a single transaction (receipt).
    /// </summary>
    public class TransactionHead
    {
        /// <summary>
        /// A null list is omitted entirely rather than written as null.
        /// </summary>
        [JsonProperty("allocation_groups", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> AllocationGroups { get; set; }

        [JsonProperty("buyer", NullValueHandling = NullValueHandling.Ignore)]
        public Buyer Buyer { get; set; }

        [JsonProperty("closing_cash_register", NullValueHandling = NullValueHandling.Ignore)]
        public ClosingCashRegister ClosingCashRegister { get; set; }

        /// <summary>
        /// There is no Ignore setting here, so the id key is written even when the value is null.
        /// </summary>
        [JsonProperty("id")]
        [JsonConverter(typeof(PurpleMinMaxLengthCheckConverter))]
        public string Id { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(FluffyMinMaxLengthCheckConverter))]
        public string Name { get; set; }

        /// <summary>
        /// Always written, 0 if unset. The file store names and orders transaction entries by this
        /// number.
        /// </summary>
        [JsonProperty("number")]
        public long Number { get; set; }

        [JsonProperty("references", NullValueHandling = NullValueHandling.Ignore)]
        public List<Reference> References { get; set; }

        /// <summary>
        /// A plain bool, so false is written explicitly.
        /// </summary>
        [JsonProperty("storno")]
        public bool Storno { get; set; }

        /// <summary>
        /// Non-nullable, so a transaction read without this key gets DateTimeOffset's default
        /// value.
        /// </summary>
        [JsonProperty("timestamp_end")]
        public DateTimeOffset TimestampEnd { get; set; }

        [JsonProperty("timestamp_start")]
        public DateTimeOffset TimestampStart { get; set; }

        [JsonProperty("type")]
        public TransactionType Type { get; set; }

        /// <summary>
        /// There is no Ignore setting here, so the user key is written even when null.
        /// </summary>
        [JsonProperty("user")]
        public User User { get; set; }
    }

    /// <summary>
    /// Person responsible for the transaction at the cash register.
    /// </summary>
    public class User
    {
        /// <summary>
        /// User uses the same converter type for both id and name.
        /// </summary>
        [JsonProperty("id")]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Id { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Name { get; set; }
    }

    /// <summary>
    /// Buyer of the transaction (name and address above the small amount limit).
    /// </summary>
    public class Buyer
    {
        [JsonProperty("address", NullValueHandling = NullValueHandling.Ignore)]
        public AddressOptional Address { get; set; }

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Id { get; set; }

        [JsonProperty("name")]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Name { get; set; }

        [JsonProperty("type")]
        public BuyerType Type { get; set; }

        /// <summary>
        /// Omitted when null, like the id and address above.
        /// </summary>
        [JsonProperty("vat_id_number", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(HilariousMinMaxLengthCheckConverter))]
        public string VatIdNumber { get; set; }
    }

    /// <summary>
    /// Address whose fields may each be left out.
    /// </summary>
    public class AddressOptional
    {
        [JsonProperty("city", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TentacledMinMaxLengthCheckConverter))]
        public string City { get; set; }

        /// <summary>
        /// A nullable enum, so a missing code stays null and is not written, instead of falling
        /// back to the enum's first value.
        /// </summary>
        [JsonProperty("country_code", NullValueHandling = NullValueHandling.Ignore)]
        public CountryCode? CountryCode { get; set; }

        [JsonProperty("postal_code", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StickyMinMaxLengthCheckConverter))]
        public string PostalCode { get; set; }

        [JsonProperty("street", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(FluffyMinMaxLengthCheckConverter))]
        public string Street { get; set; }
    }

    /// <summary>
    /// Cash register (and terminal) the transaction was closed on.
    /// </summary>
    public class ClosingCashRegister
    {
        [JsonProperty("id")]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Id { get; set; }

        /// <summary>
        /// Optional terminal id next to the register id; omitted when null.
        /// </summary>
        [JsonProperty("slave_id", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string SlaveId { get; set; }
    }

    /// <summary>
    /// Cash register (and terminal) a line was entered on, if another than the closing one.
    /// </summary>
    public class SourceCashRegister
    {
        /// <summary>
        /// Same JSON shape as ClosingCashRegister but a separate type, so converting between them
        /// means copying both fields.
        /// </summary>
        [JsonProperty("id")]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string Id { get; set; }

        [JsonProperty("slave_id", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string SlaveId { get; set; }
    }

    /// <summary>
    /// Reference to a transaction of a cash point closing or to an external document.
    /// </summary>
    public class Reference
    {
        /// <summary>
        /// Nullable and ignored when null, so a reference without a closing number omits the key.
        /// </summary>
        [JsonProperty("cash_point_closing", NullValueHandling = NullValueHandling.Ignore)]
        public long? CashPointClosing { get; set; }

        [JsonProperty("cash_register_id", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(IndigoMinMaxLengthCheckConverter))]
        public string CashRegisterId { get; set; }

        [JsonProperty("date", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? Date { get; set; }

        /// <summary>
        /// Id is the only string key here that is kept when null.
        /// </summary>
        [JsonProperty("id")]
        [JsonConverter(typeof(PurpleMinMaxLengthCheckConverter))]
        public string Id { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(PurpleMinMaxLengthCheckConverter))]
        public string Name { get; set; }

        /// <summary>
        /// An enum, always written.
        /// </summary>
        [JsonProperty("type")]
        public ReferenceType Type { get; set; }
    }

    /// <summary>
    /// Security data of a transaction: the TSE transaction that signed it.
    /// </summary>
    public class TransactionSecurity
    {
        /// <summary>
        /// Ignored when null, so a transaction without TSE data serializes as an empty object.
        /// </summary>
        [JsonProperty("tse", NullValueHandling = NullValueHandling.Ignore)]
        public FluffyTse Tse { get; set; }
    }

    /// <summary>
    /// TSE transaction of a receipt; the module id points into the closing's module list.
    /// </summary>
    public class FluffyTse
    {
        [JsonProperty("error_description", NullValueHandling = NullValueHandling.Ignore)]
        public string ErrorDescription { get; set; }

        [JsonProperty("finish_transaction", NullValueHandling = NullValueHandling.Ignore)]
        public FinishTransaction FinishTransaction { get; set; }

        /// <summary>
        /// Always written, 0 if unset, like transaction_number below.
        /// </summary>
        [JsonProperty("module_id")]
        public long ModuleId { get; set; }

        /// <summary>
        /// Start and finish are separate optional objects, each omitted when null.
        /// </summary>
        [JsonProperty("start_transaction", NullValueHandling = NullValueHandling.Ignore)]
        public StartTransaction StartTransaction { get; set; }

        [JsonProperty("transaction_number")]
        public long TransactionNumber { get; set; }
    }

    public class StartTransaction
    {
        /// <summary>
        /// Always written; a missing key reads back as the default DateTimeOffset.
        /// </summary>
        [JsonProperty("log_time")]
        public DateTimeOffset LogTime { get; set; }
    }

    public class FinishTransaction
    {
        [JsonProperty("log_time")]
        public DateTimeOffset LogTime { get; set; }

        /// <summary>
        /// This string and the two after it are omitted when null.
        /// </summary>
        [JsonProperty("process_data", NullValueHandling = NullValueHandling.Ignore)]
        public string ProcessData { get; set; }

        [JsonProperty("process_type", NullValueHandling = NullValueHandling.Ignore)]
        public string ProcessType { get; set; }

        [JsonProperty("signature", NullValueHandling = NullValueHandling.Ignore)]
        public string Signature { get; set; }

        /// <summary>
        /// Always written, 0 if unset.
        /// </summary>
        [JsonProperty("signature_counter")]
        public long SignatureCounter { get; set; }
    }

    /// <summary>
    /// Payment of a transaction by payment type and currency.
    /// </summary>
    public class DataPaymentType
    {
        /// <summary>
        /// Amount and ForeignAmount use the same converter type. ForeignAmount is omitted when
        /// null, while Amount is always written.
        /// </summary>
        [JsonProperty("amount")]
        [JsonConverter(typeof(FluffyMinMaxValueCheckConverter))]
        public decimal Amount { get; set; }

        /// <summary>
        /// A currency enum, always written.
        /// </summary>
        [JsonProperty("currency_code")]
        public Currency CurrencyCode { get; set; }

        [JsonProperty("foreign_amount", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(FluffyMinMaxValueCheckConverter))]
        public decimal? ForeignAmount { get; set; }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(FluffyMinMaxLengthCheckConverter))]
        public string Name { get; set; }

        /// <summary>
        /// An enum named TypeEnum, always written.
        /// </summary>
        [JsonProperty("type")]
        public TypeEnum Type { get; set; }
    }

    /// <summary>
    /// Business case of a line; (de)serialized as the plain business case object by BusinessCaseLineConverter.
    /// </summary>
    public struct BusinessCaseLine
    {
        /// <summary>
        /// A public field rather than a property; a default struct holds null here.
        /// </summary>
        public BusinessCaseLineClass BusinessCaseLineClass;

        /// <summary>
        /// Lets a BusinessCaseLineClass be assigned or passed where a BusinessCaseLine is expected,
        /// wrapping it without a null check.
        /// </summary>
        public static implicit operator BusinessCaseLine(BusinessCaseLineClass businessCaseLineClass) => new BusinessCaseLine { BusinessCaseLineClass = businessCaseLineClass };
    }

    /// <summary>
    /// VAT amount of a sub item, gross or net.
    /// </summary>
    public class VatAmountGrossOrNet
    {
        [JsonProperty("excl_vat", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(PurpleMinMaxValueCheckConverter))]
        public decimal? ExclVat { get; set; }

        /// <summary>
        /// Always written; the three amounts are each optional and use the same converter type.
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("incl_vat", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(PurpleMinMaxValueCheckConverter))]
        public decimal? InclVat { get; set; }

        /// <summary>
        /// When all three amounts are null, only the id is written.
        /// </summary>
        [JsonProperty("vat", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(PurpleMinMaxValueCheckConverter))]
        public decimal? Vat { get; set; }
    }
}
