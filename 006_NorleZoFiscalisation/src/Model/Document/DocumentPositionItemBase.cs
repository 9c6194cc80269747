using Newtonsoft.Json;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Implementation.Portugal;
using NorleZo.Fiscalisation.Implementation.Romania;
using System;
using System.ComponentModel.DataAnnotations;
using NorleZo.Common;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// This class groups all fields which are common for item position within articles and group articles
    /// </summary>
    [Serializable]
    public abstract class DocumentPositionItemBase : DocumentPositionVatPosition, IBusinessTransactionTypePosition, IVatPosition
    {
        /// <summary>
        /// Quantity/Amount
        /// </summary>
        [Required]
        public decimal Quantity { get; set; }

        /// <summary>
        /// Measurement unit of the given <see cref="DocumentPositionItemBase.Quantity"/>
        /// </summary>
        [RomaniaFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public QuantityUnit QuantityUnit { get; set; }

        /// <summary>
        /// Reference id static or transaction-based
        /// </summary>
        [Required]
        public string ItemId { get; set; }

        /// <summary>
        /// Classification of the item
        /// </summary>
        [PortugalFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual string ItemCaption { get; set; }

        /// <summary>
        /// Net value of a single item or the price per unit
        /// </summary>
        public decimal BaseNetValue { get; set; }

        /// <summary>
        /// Gross value of a single item or the price per unit
        /// </summary>
        public decimal BaseGrossValue { get; set; }

        /// <summary>
        /// Tax value of a single item
        /// </summary>
        public decimal BaseTaxValue { get; set; }

        /// <summary>
        /// Tax value of a single item for <see cref="DocumentPositionVatPosition.VatPercent2"/>
        /// </summary>
        public decimal? BaseTaxValue2 { get; set; }

        /// <summary>
        /// Global trade item number
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string GTIN { get; set; }

        /// <summary>
        /// Describes the kind of transaction described by this position.
        /// </summary>
        [Required]
        public BusinessTransactionType BusinessTransactionType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ItemTypeClassification? ItemTypeClassification { get; set; }


        /// <summary>
        /// Inverting all values
        /// </summary>
        public override void Revert()
        {
            base.Revert();

            // This negates the per-unit and quantity fields. Together with base.Revert(), all
            // money values and the quantity change sign. BaseTaxValue2 is negated as well.
            Quantity = Quantity * -1;
            BaseGrossValue = BaseGrossValue * -1;
            BaseNetValue = BaseNetValue * -1;
            BaseTaxValue = BaseTaxValue * -1;
            BaseTaxValue2 = BaseTaxValue2 * -1;
        }

        public override bool ValidateScale(uint scale)
        {
            // The scale check on the base values leaves out BaseTaxValue2, just as the base check
            // leaves out TaxValue2.
            return base.ValidateScale(scale) &&
                Math.Round(BaseGrossValue, (int)scale) == BaseGrossValue && Math.Round(BaseNetValue, (int)scale) == BaseNetValue && Math.Round(BaseTaxValue, (int)scale) == BaseTaxValue;
        }
    }
}
