/*
 * Supplies Sweden's fixed VAT table and a document validator. The table holds four rates, 25, 12,
 * 6 and 0 percent with identifications 1 to 4, as one static read-only collection shared by all
 * readers. ValidateDocument returns a new empty list for any document, so it reports no errors.
 */
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NorleZo.Fiscalisation.Implementation.Sweden
{
    public class SwedishValidation
    {
        /// <summary>
        /// SwedenFiscalProperties picks identification 4 from this table as its tax-free rate, so
        /// that id must stay on the 0 % entry.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(new List<Vat>
        {
            new Vat { VatIdentification = 1, VatPercent = 25, Caption = "Standard 25 %" },
            new Vat { VatIdentification = 2, VatPercent = 12, Caption = "Reduced 12 %" },
            new Vat { VatIdentification = 3, VatPercent = 6, Caption = "Reduced 6 %" },
            new Vat { VatIdentification = 4, VatPercent = decimal.Zero, Caption = "Zero 0 %" }
        });

        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            return new List<DocumentValidationError>();
        }
    }
}
