/*
 * Base class for document positions carrying VAT identification, rate, net, gross and tax amounts,
 * which document-level tax breakdowns and totals read. Revert flips all three amounts, and
 * ValidateScale requires each of them to pass the scale check.
 */
using NorleZo.Common;
using System.ComponentModel.DataAnnotations;
using NorleZo.Fiscalisation.Common.Utilities;
using Newtonsoft.Json;
using System;


namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// used as base for all document positions containing vat/brutto/netto information
    /// </summary>
    [Serializable]
    public abstract class DocumentPositionVatPosition : DocumentPositionBase, IVatPosition
    {
        /// <summary>
        /// A value of 0 means untaxed: tax breakdowns skip it and booking validation then requires
        /// zero tax.
        /// </summary>
        public virtual int VatIdentification { get; set; }
        public virtual decimal VatPercent { get; set; }
        [Required]
        public virtual decimal NetValue { get; set; }
        [Required]
        public virtual decimal GrossValue { get; set; }
        public virtual decimal TaxValue { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual string AccountingIdentifier { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual ItemTaxType? ItemTaxType { get; set; }

        /// <summary>
        /// Example: net 10, gross 11.90, tax 1.90 becomes -10, -11.90, -1.90; the VAT rate and
        /// identification are kept.
        /// </summary>
        public override void Revert()
        {
            NetValue = NetValue * -1;
            GrossValue = GrossValue * -1;
            TaxValue = TaxValue * -1;
        }

        /// <summary>
        /// All three amounts must pass the Scale check for the position to pass.
        /// </summary>
        public override bool ValidateScale(uint scale) => GrossValue.Scale(scale) && NetValue.Scale(scale) && TaxValue.Scale(scale);
    }
}
