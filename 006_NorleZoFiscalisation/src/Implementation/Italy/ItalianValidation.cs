/*
 * Applies Italian fiscal checks to a document and holds the Italian VAT table. ValidateDocument
 * collects findings instead of throwing, and every finding is at Information level. It flags item
 * positions with zero quantity, positive payments when the item and booking gross total is
 * negative, and non-zero rounding on the total position when any payment is not cash.
 * SupportedVatDefinitions lists ten rates, and VatDictionary maps their VatIdentification values
 * to byte codes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Italy
{
    public static class ItalianValidation
    {
        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            // An empty list means the document raised no findings. The method only throws when the
            // document is null.
            List<DocumentValidationError> list = new List<DocumentValidationError>();

            // Each item position whose Quantity equals exactly 0 adds one finding, with its
            // position number as context.
            foreach (DocumentPositionItem documentPositionItem in document.GetItemPositions().Where((DocumentPositionItem w) => w.Quantity == 0m))
            {
                list.Add(new DocumentValidationError(ErrorLevel.Information, DocumentLevel.Position, "Position quantity must not be 0.", $"Positionnumber '{documentPositionItem.PositionNumber}'"));
            }

            IEnumerable<IBusinessTransactionTypePosition> positions = document.GetItemAndBookingPositions();
            // If the position sequence is null, num stays null and the return-receipt check below
            // is skipped. For example, gross values 10 and -25 sum to -15, which is negative, so
            // the check runs.
            decimal? num = (positions != null) ? new decimal?(positions.Sum((IBusinessTransactionTypePosition x) => x.GrossValue)) : ((decimal?)null);
            if (num.HasValue && num < 0m)
            {
                // Every payment with Amount above 0 adds one finding. Payments of 0 or below pass.
                foreach (DocumentPayment documentPayment in document.Payments.Where((DocumentPayment w) => w.Amount > 0m))
                {
                    list.Add(new DocumentValidationError(ErrorLevel.Information, DocumentLevel.Payment, "Overpayment is not allowed for return receipts.", "Payment '" + documentPayment.Caption + "'"));
                }
            }

            // Only the first Total position is used. If there is none, or it is not a
            // DocumentPositionTotal, the rounding check is skipped.
            DocumentPositionTotal documentPositionTotal = document.Positions.FirstOrDefault((DocumentPositionBase f) => f.Type == DocumentPositionType.Total) as DocumentPositionTotal;
            num = documentPositionTotal?.Rounding;
            // At most one finding is added, however many non-cash payments exist. For example, a
            // rounding of 0.02 with one card payment yields one finding, while a rounding of 0
            // yields none.
            if (num.HasValue && documentPositionTotal.Rounding != 0.0m && document.Payments.Any((DocumentPayment p) => p.PaymentType != PaymentType.Cash))
            {
                list.Add(new DocumentValidationError(ErrorLevel.Information, DocumentLevel.Position, "Rounding is not allowed for documents containing payments other than cash.", $"Positionnumber '{documentPositionTotal.PositionNumber}'"));
            }

            return list;
        }

        /// <summary>
        /// Identifications run from 1 to 10. Entries 5 to 10 share a 0% rate and differ only by
        /// their N1 to N6 captions.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(new List<Vat>
        {
            new Vat
            {
                VatIdentification = 1,
                VatPercent = 22m,
                Caption = "Standard 22%",
                Caption_EN = "22% Standard"
            },
            new Vat
            {
                VatIdentification = 2,
                VatPercent = 10m,
                Caption = "Reduced 10%",
                Caption_EN = "10% Reduced"
            },
            new Vat
            {
                VatIdentification = 3,
                VatPercent = 5m,
                Caption = "Reduced 5%",
                Caption_EN = "5% Reduced"
            },
            new Vat
            {
                VatIdentification = 4,
                VatPercent = 4m,
                Caption = "Reduced 4%",
                Caption_EN = "4% Reduced"
            },
            new Vat
            {
                VatIdentification = 5,
                VatPercent = 0m,
                Caption = "Zero N1 0%",
                Caption_EN = "0% Zero"
            },
            new Vat
            {
                VatIdentification = 6,
                VatPercent = 0m,
                Caption = "Zero N2 0%",
                Caption_EN = "0% Zero"
            },
            new Vat
            {
                VatIdentification = 7,
                VatPercent = 0m,
                Caption = "Zero N3 0%",
                Caption_EN = "0% Zero"
            },
            new Vat
            {
                VatIdentification = 8,
                VatPercent = 0m,
                Caption = "Zero N4 0%",
                Caption_EN = "0% Zero"
            },
            new Vat
            {
                VatIdentification = 9,
                VatPercent = 0m,
                Caption = "Zero N5 0%",
                Caption_EN = "0% Zero"
            },
            new Vat
            {
                VatIdentification = 10,
                VatPercent = 0m,
                Caption = "Zero N6 0%",
                Caption_EN = "0% Zero"
            }
        });

        /// <summary>
        /// Keys are VatIdentification values. Identifications 3 and 4 are crossed: 3, the 5% rate,
        /// maps to 4, and 4, the 4% rate, maps to 3. The zero-rate identifications 5 to 10 map to
        /// 10 to 15.
        /// </summary>
        public static Dictionary<int, byte> VatDictionary = new Dictionary<int, byte>
        {
            { 1, 1 },
            { 2, 2 },
            { 4, 3 },
            { 3, 4 },
            { 5, 10 },
            { 6, 11 },
            { 7, 12 },
            { 8, 13 },
            { 9, 14 },
            { 10, 15 }
        };
    }
}
