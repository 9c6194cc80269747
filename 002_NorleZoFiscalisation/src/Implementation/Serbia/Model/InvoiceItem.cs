using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Serbia.Model
{
    /// <summary>
    /// Item for submission according to "Poseban obrazac_v2".
    /// </summary>
    public class InvoiceItem
    {
        /// <summary>
        /// 14 Do Not Use. The item must not contain a barcode (EAN Code), will be removed in future version
        /// </summary>
        /// <remarks>
        /// Article barcode. The barcode is entered in the product recordings (master data) in  6
        /// AX and can be read from there. It is a string of numbers of length 8, 12, 13 or 14. The
        /// characters can also be blank.
        /// </remarks>
        public string Gtin { get; set; }

        /// <summary>
        /// 1
        /// </summary>
        /// <remarks>
        /// Official name of the operator (article name). String of characters specified in invoice
        /// numbering rules
        /// </remarks>
        public string Name { get; set; }

        /// <summary>
        /// 2
        /// </summary>
        /// <remarks>
        /// Number of units (articles, measure units). Number with up to 3 decimal places.
        /// Multi-measured/packaged articles should be sold in the UPOS solution in smallest possible
        /// unit. Number of decimals depends of setting Qty rounding in AX.
        /// </remarks>
        public decimal Quantity { get; set; }

        /// <summary>
        /// 3
        /// </summary>
        /// <remarks>
        /// Unit price in units. Number with up to 4 decimal places.
        /// </remarks>
        public decimal UnitPrice { get; set; }

        /// <summary>
        /// 4
        /// </summary>
        /// <remarks>
        /// Total amount of items. Number with up to 4 decimal places.
        /// </remarks>
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// 5
        /// </summary>
        /// <remarks>
        /// Tax labels as specified in UBL file (Section 5.13
        /// </remarks>
        public List<string> Labels { get; set; }
    }
}
