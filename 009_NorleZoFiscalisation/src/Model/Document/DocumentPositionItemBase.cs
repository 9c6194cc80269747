using NorleZo.Common;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Implementation.Romania;
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Model.Document
{
    using System.Collections.Generic;
    using Implementation.France;
    using Newtonsoft.Json;
    using System.ComponentModel;

    /// <summary>
    /// Base object for any document position of type item or subItem
    /// </summary>
    [Serializable]
    public abstract class DocumentPositionItemBase : DocumentPositionVatPosition, IBusinessTransactionTypePosition
    {
        /// <summary>
        /// Defines the business transaction type
        /// </summary>
        [Required]
        [DefaultValue(BusinessTransactionType.Revenue)]
        public BusinessTransactionType BusinessTransactionType { get; set; } = BusinessTransactionType.Revenue;

        /// <summary>
        /// Defines the quantity of the item.
        /// </summary>
        [Required]
        public decimal Quantity { get; set; }
        /// <summary>
        /// Defines the quantity unit of the item.
        /// </summary>
        [RomaniaFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public QuantityUnit QuantityUnit { get; set; }

        /// <summary>
        /// Article identifier
        /// </summary>
        [Required]
        public string ItemId { get; set; }

        /// <summary>
        /// Caption of the item
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual string ItemCaption { get; set; }

        /// <summary>
        /// France specific item type
        /// </summary>
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ItemType ItemType { get; set; }

        /// <summary>
        /// Base net value of the item.
        /// The value will be converted by the fiscalisation class using the defined exchange ratio.
        /// </summary>
        public decimal BaseNetValue { get; set; }

        /// <summary>
        /// Base gross value of the item.
        /// The value will be converted by the fiscalisation class using the defined exchange ratio.
        /// </summary>
        public decimal BaseGrossValue { get; set; }

        /// <summary>
        /// Base tax value of the item.
        /// The value will be converted by the fiscalisation class using the defined exchange ratio.
        /// </summary>
        public decimal BaseTaxValue { get; set; }

        /// <summary>
        /// Base tax value 2 of the item.
        /// The value will be converted by the fiscalisation class using the defined exchange ratio.
        /// </summary>
        public decimal? BaseTaxValue2 { get; set; }

        /// <summary>
        /// Global Trade Item Number of the item (GTIN = EAN-8, EAN-13, EAN-14, UPC-A, UPC-C and ISBN number)
        /// </summary>

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string GTIN { get; set; }

        /// <summary>
        /// Reverts the whole position to the given document level
        /// </summary>
        public override void Revert()
        {
            // The base call flips Net, Gross and Tax; the quantity and the base values below must
            // follow so a refund stays negative throughout.
            base.Revert();

            // A refund has a negative quantity, for example 2 becomes -2.
            this.Quantity *= -1;

            this.BaseGrossValue *= -1;
            this.BaseNetValue *= -1;
            this.BaseTaxValue *= -1;
            this.BaseTaxValue2 *= -1;
        }

        /// <summary>
        /// validates the amount according to scale, if given
        /// </summary>
        /// <param name="scale"></param>
        /// <returns></returns>
        public override bool ValidateScale(uint scale)
        {
            // Both the document-currency values and the base values must fit the scale;
            // BaseTaxValue2 is not checked.
            return base.ValidateScale(scale) && this.BaseGrossValue.Scale(scale) && this.BaseNetValue.Scale(scale) && this.BaseTaxValue.Scale(scale);
        }
    }

    /// <summary>
    /// Sub-item of an item. It has no rules of its own; the parent item checks sub-item VAT and
    /// sums.
    /// </summary>
    public class DocumentPositionSubItem : DocumentPositionItemBase
    {
        public override DocumentPositionType Type => DocumentPositionType.SubItem;
        
        protected override List<DocumentValidationError> ValidateElement()
        {
            return new List<DocumentValidationError>();
        }
    }
}
