/*
 * Holds the settings that FlinkPrinterAdapter reads: the fiscal country for its country branches,
 * callbacks that map payment types to printer codes and open a return receipt, a
 * VatIdentification-to-tax-group map, a caption format for items and the texts printed on
 * simplified invoices.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Shared.Flink
{
    public sealed class FlinkPrinterAdapterConfiguration
    {
        public FiscalCountry FiscalCountry { get; set; }
        /// <summary>
        /// Called once for each grouped payment type that is not null, when the receipt payments
        /// are queued.
        /// </summary>
        public Func<PaymentType, int> GetPaymentType { get; set; }
        /// <summary>
        /// Read through the indexer, so a missing VatIdentification throws while the receipt is
        /// being built.
        /// </summary>
        public IReadOnlyDictionary<int, int> TaxGroupMapping { get; set; }
        public bool NetValuePositionCalculation { get; set; }
        public string ItemCaptionFormat { get; set; }
        public string SimplifiedInvoiceCaption { get; set; }
        public string SimplifiedReturnCaption { get; set; }
        public string SimplifiedInvoiceTaxNumberCaption { get; set; }
        public string SimplifiedInvoiceOriginalText { get; set; }
        public string SimplifiedInvoiceNetAmountCaption { get; set; }
        public string SimplifiedInvoiceVatAmountCaption { get; set; }
        public string SimplifiedInvoiceReferenceCaption { get; set; }
        public string SimplifiedInvoiceTaxSymbol { get; set; }
        public string SimplifiedInvoiceBusinessTaxNumberCaption { get; set; }
        /// <summary>
        /// Optional. When it is null, no return-receipt opening is queued.
        /// </summary>
        public Action<IFlinkInterface, Document> OpenReturnReceipt { get; set; }
    }
}
