/*
 * Describes printable coupon content as header and footer lists of lines plus a graphic string;
 * each line can hold text, a barcode type and barcode data.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Model.Document;

public class DocumentCoupon
{
    public List<DocumentCouponTextLine> Header { get; set; } = [];
    public List<DocumentCouponTextLine> Footer { get; set; } = [];
    public string Graphic { get; set; }
}

public class DocumentCouponTextLine : ITextPosition
{
    /// <summary>
    /// Null members are left out of the serialized JSON, as on the two properties below.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string Text { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public BarcodeType? BarcodeType { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string Barcode { get; set; }
}
