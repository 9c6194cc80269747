/*
 * Plain data holders for one position of a cash transaction and its tax details in the SAF-T
 * model. SaftDocument keeps these lines in lists keyed by the parent document's Guid. Each line
 * can carry a VAT breakdown, an additional tax, and references to another document or position.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;

namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    public class SaftCashTransactionLine
    {
        public string DocumentNumber { get; set; }
        public int PositionNumber { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTimeOffset? AccountingDate { get; set; }
        public DocumentPositionType Type { get; set; }
        public BusinessTransactionType? BusinessTransactionType { get; set; }
        public string ItemId { get; set; }
        /// <summary>
        /// Virtual, like ItemType, so a derived line type can override how the caption is stored or
        /// produced.
        /// </summary>
        public virtual string ItemCaption { get; set; }
        public decimal Quantity { get; set; }
        public decimal GrossValue { get; set; }
        public decimal NetValue { get; set; }
        public decimal BaseNetValue { get; set; }
        public decimal BaseGrossValue { get; set; }
        public string UserId { get; set; }
        public string ItemGroupId { get; set; }
        [Obsolete("Should not be used. Should remove references from Denamrk and then delete it")]
        public decimal? CostPrice { get; set; }
        public string Text { get; set; }
        public string Identifier { get; set; }
        public string GTIN { get; set; }
        public virtual ItemType? ItemType { get; set; }
        public ItemTypeClassification? ItemTypeClassification { get; set; }
        public string ItemSerialNumber { get; set; }
        public QuantityUnitIsoCode? QuantityUnitIsoCode { get; set; }
        public bool HasDiscount { get; set; }
        public SaftCashTransactionLineVat Vat { get; set; }
        public SaftCashTransactionLineAdditionalTax AdditionalTax { get; set; }

        /// <summary>
        /// SaftDocumentPositionReference adds nothing to SaftDocumentReference, and the separate
        /// type only tells a position reference apart from a document reference.
        /// </summary>
        public SaftDocumentPositionReference PositionReference { get; set; }

        public bool CancellationPosition { get; set; }
        public SaftDocumentReference DocumentReference { get; set; }
        public bool CancellationDocument { get; set; }
    }

    /// <summary>
    /// Extra tax on a line besides VAT, with its type and an identification string.
    /// </summary>
    public class SaftCashTransactionLineAdditionalTax
    {
        public AdditionalTaxType AdditionalTaxType { get; set; }
        public string AdditionalTaxTypeIdentification { get; set; }
    }

    /// <summary>
    /// VAT breakdown of one line; SaftDocument also reuses this type for per-rate sums of a whole
    /// transaction.
    /// </summary>
    public class SaftCashTransactionLineVat
    {
        public decimal VatPercent { get; set; }
        public decimal TaxValue { get; set; }
        public decimal NetValue { get; set; }
        /// <summary>
        /// Not Supported By All Sat Types
        /// </summary>
        public int VatIdentification { get; set; }
    }
}
