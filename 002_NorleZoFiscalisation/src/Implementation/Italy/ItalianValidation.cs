/*
 * Holds Italy's fixed VAT rate table, a map from its VAT identifications to byte codes, and the
 * rules an Italian document must meet. ValidateDocument gathers every problem it finds into one
 * list instead of stopping at the first, so one document can yield several errors at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Italy
{
    public static class ItalianValidation
    {
        /// <summary>
        /// The five rates are 22, 10, 5, 4 and 0 percent under identifications 1 to 5.
        /// ItalianFiscalProperties exposes this collection and takes identification 5 as the
        /// tax-free rate.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(new List<Vat>
        {
            new Vat{VatIdentification = 1,VatPercents = new List<decimal>(){ 22 }, Caption = "Standard 22%", Caption_EN = "22% Standard"},
            new Vat{VatIdentification = 2,VatPercents = new List<decimal>(){ 10 }, Caption = "Reduced 10%", Caption_EN = "10% Reduced"},
            new Vat{VatIdentification = 3,VatPercents = new List<decimal>(){ 5 }, Caption = "Reduced 5%", Caption_EN = "5% Reduced"},
            new Vat{VatIdentification = 4,VatPercents = new List<decimal>(){ 4 }, Caption = "Reduced 4%", Caption_EN = "4% Reduced"},
            new Vat{VatIdentification = 5,VatPercents = new List<decimal>(){ 0 }, Caption = "Zero 0%", Caption_EN = "0% Zero"},
        });

        /// <summary>
        /// Keyed by the VatIdentification values above. The codes match the ids only for 1 and 2:
        /// id 3 (5%) maps to 4, id 4 (4%) maps to 3 and id 5 (0%) maps to 11.
        /// </summary>
        public static Dictionary<int, byte> VatDictionary = new Dictionary<int, byte>()
        {
            { 1, 1 },
            { 2, 2 },
            { 4, 3 },
            { 3, 4 },
            { 5, 11 }
        };

        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            if (document == null) throw new ArgumentNullException("document");
            var results = new List<DocumentValidationError>();

            if (document.User == null)
            {
                results.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Header,
                    $"User must be set.", ""));
            }
            else
            {
                // The user id must parse as an integer from 1 to 12 inclusive. For example, "7"
                // passes, "0" and "13" give the range error, and "A1" gives the integer error, so
                // each document adds at most one user error.
                if (int.TryParse(document.User.Id, out int i))
                {
                    if (i < 1 || i > 12)
                        results.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Header,
                        $"User id must be an integer from 1 to 12.", ""));
                }
                else
                {
                    results.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Header,
                        $"User id must be an integer value between 1 and 12.", ""));
                }
            }

            // Adds one position-level error for each item position whose quantity is exactly 0,
            // naming its position number in the detail. Negative quantities pass this check.
            var zeroQuantityPositions = document.GetItemPositions().Where(w => w.Quantity == 0);
            foreach (var zeroQuantityPosition in zeroQuantityPositions)
                results.Add(new DocumentValidationError(Common.Validation.ErrorLevel.Error, DocumentLevel.Position,
                    "Position quantity must not be 0.", $"Positionnumber '{zeroQuantityPosition.PositionNumber}'"));

            return results;
        }
    }
}
