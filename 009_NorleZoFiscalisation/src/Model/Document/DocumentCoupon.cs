using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// One printable coupon line carrying text, a barcode or both; null members are left out of the
    /// JSON.
    /// </summary>
    public class DocumentCouponTextLine : ITextPosition
    {
        /// <summary>
        /// May be empty if barcode is set
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Text { get; set; }
        /// <summary>
        /// Optional Barcode
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public BarcodeType? BarcodeType { get; set; }
        /// <summary>
        /// Barcode content, read together with BarcodeType; omitted from the JSON when null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Barcode { get; set; }
    }

    /// <summary>
    /// Printed coupon block: Header lines go above the graphics and Footer lines beneath them. Both
    /// lists start empty, never null, on a new instance.
    /// </summary>
    public class DocumentCoupon
    {
        /// <summary>
        /// Graphic(s) coded in Base64 JSON: FiskalyV1 uses json, Swissbit uses escaped json
        /// </summary>
        /// <example> Graphic: [{"Name":"","Value":"iVBORw0KGgoAAAANSUhEUgAAAEkAAAAaCAYAAAA.","Format":6}]
        /// </example>
        public string Graphic { get; set; }

        /// <summary>
        /// Header texts appear above the corresponding graphics
        /// </summary>
        public List<DocumentCouponTextLine> Header { get; set; } = new List<DocumentCouponTextLine>();
        /// <summary>
        /// Footer texts appear beneath the corresponding graphics
        /// </summary>
        public List<DocumentCouponTextLine> Footer { get; set; } = new List<DocumentCouponTextLine>();
    }
}
