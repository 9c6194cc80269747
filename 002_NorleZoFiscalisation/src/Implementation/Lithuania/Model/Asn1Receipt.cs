/*
 * Asn1Receipt holds one receipt's values in a fixed numbered layout. Each property carries an
 * AsnValue attribute giving it an ASN.1 type and an index from 0 to 15. Indexes 0–8 describe the
 * current document and 9–15 repeat its number, day receipt number, time, three totals and hash for
 * the previous document.
 */
using System;
using NorleZo.Fiscalisation.Implementation.Lithuania.Asn;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.Model
{
    /// <summary>
    /// Every value is an int except the two hashes, which are octet strings. Amounts and the
    /// date-time are stored as plain integers, so callers must convert them before assigning.
    /// </summary>
    public class Asn1Receipt
    {
        /// <summary>
        /// A new property needs the next free index; reusing an index gives two properties the same
        /// position.
        /// </summary>
        [AsnValue(AsnType.Integer, 0)]
        public int SecurityModuleRegistrationNumber { get; set; }

        [AsnValue(AsnType.Integer, 1)]
        public int DocumentNumber { get; set; }

        [AsnValue(AsnType.Integer, 2)]
        public int DocumentType { get; set; }

        [AsnValue(AsnType.Integer, 3)]
        public int ReceiptNumberInFiscalDay { get; set; }

        [AsnValue(AsnType.Integer, 4)]
        public int DocumentDateTime { get; set; }

        [AsnValue(AsnType.Integer, 5)]
        public int TotalSalesTaxAmount { get; set; }

        [AsnValue(AsnType.Integer, 6)]
        public int TotalSalesAmount { get; set; }

        [AsnValue(AsnType.Integer, 7)]
        public int TotalPayoutAmount { get; set; }

        [AsnValue(AsnType.OctetString, 8)]
        public Byte[] DocumentHash { get; set; }

        /// <summary>
        /// Indexes 9–15 mirror indexes 1 and 3–8 of the prior document, which links each receipt to
        /// the one before it.
        /// </summary>
        [AsnValue(AsnType.Integer, 9)]
        public int PreviousDocumentNumber { get; set; }

        [AsnValue(AsnType.Integer, 10)]
        public int PreviousDocumentReceiptNumberInFiscalDay { get; set; }

        [AsnValue(AsnType.Integer, 11)]
        public int PreviousDocumentDocumentDateTime { get; set; }

        [AsnValue(AsnType.Integer, 12)]
        public int PreviousDocumentTotalSalesTaxAmount { get; set; }

        [AsnValue(AsnType.Integer, 13)]
        public int PreviousDocumentTotalSalesAmount { get; set; }

        [AsnValue(AsnType.Integer, 14)]
        public int PreviousDocumentTotalPayoutAmount { get; set; }

        [AsnValue(AsnType.OctetString, 15)]
        public Byte[] PreviousDocumentDocumentHash { get; set; }
    }
}
