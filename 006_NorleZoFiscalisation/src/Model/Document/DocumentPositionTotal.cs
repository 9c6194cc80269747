using System;

namespace NorleZo.Fiscalisation.Model.Document
{
    using Newtonsoft.Json;

    /// <summary>
    /// Total inherits the subtotal amounts, discounts and discount check.
    /// </summary>
    public class DocumentPositionTotal : DocumentPositionSubTotal
    {
        /// <summary>
        /// Gets the DocumentPositionType of the DocumentPosition
        /// </summary>
        public override DocumentPositionType Type => DocumentPositionType.Total;

        /// <summary>
        /// Gets/Sets rounding (the total is rounded to exactly this value + total value)
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Rounding { get; set; }

        public override string ToString()
        {
            // Base text already ends with "SubTotal...:value", so the value appears twice in the
            // output.
            return base.ToString() + " Total:" + this.Value.ToString("0.00");
        }

        public override void Revert()
        {
            base.Revert();
            // A null rounding stays null instead of becoming a value.
            if (this.Rounding.HasValue)
            {
                this.Rounding *= -1;
            }
        }
    }
}
