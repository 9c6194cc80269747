/*
 * Plain data holder for one special goods sale: its classification group, the good, and its
 * quantity and amount. It has no logic.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.ClientStatus;

namespace NorleZo.Fiscalisation.Model.Document
{
    public class DocumentSpecialGoodsSale
    {
        public ItemTypeClassification SpecialGoodsGroup { get; set; }

        public string SpecialGood { get; set; }

        public decimal SpecialGoodQuantity { get; set; }

        public decimal SpecialGoodAmount { get; set; }
    }
}
