/*
 * Total line that reuses the subtotal's amounts, discounts and validation, adds an optional
 * rounding amount and reports its Type as Total.
 */
using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Common.Validation;
using System;

namespace NorleZo.Fiscalisation.Model.Document
{
    public class DocumentPositionTotal : DocumentPositionSubTotal
    {
        public override DocumentPositionType Type { get { return DocumentPositionType.Total; } }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Rounding { get; set; }

        public override String ToString()
        {
            // The base text already ends in " SubTotal...:value", so the value appears twice, for
            // example "... SubTotal:12.50 Total:12.50".
            return base.ToString() + " Total:" + this.Value.ToString("0.00");
        }

        public override void Revert()
        {
            base.Revert();
            // Rounding is negated only when it is set; a null rounding stays null.
            if (this.Rounding != null)
                this.Rounding *= -1;
        }
    }
}
