/*
 * Describes invoices as a tree of plain classes. Invoice holds the issuer, counterpart, header,
 * payment methods, lines, summary and extra options, and InvoiceTransportObject carries a list of
 * such invoices under one TemplateId. Nothing here computes or checks values, so every amount and
 * total is whatever the caller assigns. Newtonsoft.Json attributes leave Quantity and
 * MeasurementUnit out of the output when they are null, while other null members follow the
 * serializer's own settings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Primer.Model
{
    public class Invoice
    {
        public Issuer Issuer { get; set; }
        public CounterPart CounterPart { get; set; }
        public InvoiceHeader InvoiceHeader { get; set; }
        /// <summary>
        /// The property is named PaymentMethods while its type is PaymentDetails, so the serialized
        /// member name comes from the property, not the class.
        /// </summary>
        public PaymentDetails PaymentMethods { get; set; }
        public List<InvoiceDetails> InvoiceDetails { get; set; }
        public InvoiceSummary InvoiceSummary { get; set; }
        public InvoiceExtra Extra { get; set; }
    }

    public class InvoiceExtra
    {
        /// <summary>
        /// Nullable, so it can stay unset, unlike SendEmail, which is false when never assigned.
        /// </summary>
        public bool? ShowOptionalFields { get; set; }
        public bool SendEmail { get; set; }
        public string Time { get; set; }
    }

    public class InvoiceHeader
    {
        public string Series { get; set; }
        public string Aa { get; set; }
        public string IssueDate { get; set; }
        public string InvoiceType { get; set; }
        public string Currency { get; set; }
        public List<string> CorrelatedInvoices { get; set; }
        public List<string> MultipleConnectedMarks { get; set; }
    }

    public class InvoiceTransportObject
    {
        /// <summary>
        /// Every invoice in this list shares the single TemplateId below.
        /// </summary>
        public List<Invoice> Invoice { get; set; }
        public int TemplateId { get; set; }
    }


    public class PaymentDetails
    {
        public List<PaymentDetailsObject> PaymentMethodDetails { get; set; }
    }

    public class PaymentDetailsObject
    {
        public int Type { get; set; }
        public decimal Amount { get; set; }
        public string TransactionDate { get; set; }
        public string TransactionId { get; set; }
        public decimal? TipAmount { get; set; }
        /// <summary>
        /// The string? and class? annotations here only mark these members as optional for nullable
        /// analysis and do not change how they are serialized.
        /// </summary>
        public string? Tid { get; set; }
        public string? ProviderTransactionId { get; set; }
        public TransactionDetails? TransactionDetails { get; set; }
        public PaymentProviderSignature? ProvidersSignature { get; set; }
    }

    public class TransactionDetails
    {
        public string TransactionId { get; set; }
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        public string FinalCode { get; set; }
        public string TransactionDate { get; set; }
        public string CardType { get; set; }
        public string PanCard { get; set; }
        /// <summary>
        /// These amounts are strings, kept apart from the decimal Amount and TipAmount of
        /// PaymentDetailsObject, and nothing keeps the two in step.
        /// </summary>
        public string TipAmountString { get; set; }
        public string AmountTotalString { get; set; }
        public string Rnn { get; set; }
        public string AuthorizationCode { get; set; }
        public string TransactionNumber { get; set; }
        public string IsEuronet { get; set; }
        public string Aid { get; set; }
    }

    public class PaymentProviderSignature
    {
        public string SigningAuthor { get; set; }
        public string Signature { get; set; }
    }

    public class InvoiceDetails
    {
        public int? RecType { get; set; }
        public int LineNumber { get; set; }
        /// <summary>
        /// Ignore leaves Quantity out of the JSON when it is null instead of writing null, and
        /// MeasurementUnit below follows the same rule.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Quantity { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? MeasurementUnit { get; set; }
        public decimal NetValue { get; set; }
        public decimal VatAmount { get; set; }
        public string VatCategory { get; set; }
        /// <summary>
        /// Has no attribute, so a null here follows the serializer settings, which by default write
        /// it out as null.
        /// </summary>
        public int? VatExemptionCategory { get; set; }
        public List<IncomeClassification> IncomeClassification { get; set; }
    }

    public class Issuer
    {
        public string VatNumber { get; set; }
        /// <summary>
        /// Getter only, so it is always serialized as GR, and a value read back from JSON is not
        /// stored.
        /// </summary>
        public string Country { get => "GR"; }
        /// <summary>
        /// Starts as "0" when never assigned.
        /// </summary>
        public string Branch { get; set; } = "0";
    }

    public class CounterPart
    {
        public string VatNumber { get; set; }
        public string Country { get; set; }
        public string Branch { get; set; }
        public string Name { get; set; }
        public Address Address { get; set; }
    }

    public class Address
    {
        public string Street { get; set; }
        public string Number { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
    }

    /// <summary>
    /// Totals of the invoice lines and their income classifications summed per category and type.
    /// </summary>
    public class InvoiceSummary
    {
        public decimal TotalNetValue { get; set; }
        public decimal TotalVatAmount { get; set; }
        public decimal TotalGrossValue { get; set; }
        public List<IncomeClassification> IncomeClassification { get; set; }
    }
}
