/*
 * Croatian counterpart to the Bulgarian validation: a document validator plus the VAT table used
 * by CroatiaFiscalProperties.
 */
namespace NorleZo.Fiscalisation.Implementation.Croatia
{
    using NorleZo.Fiscalisation.Model;
    using NorleZo.Fiscalisation.Model.Document;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public static class CroatiaValidation
    {
        /// <summary>
        /// Accepts every document by returning an empty list without reading it, so unsupported
        /// types, zero values or missing return references are not reported for Croatia.
        /// </summary>
        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            return new List<DocumentValidationError>();
        }

        /// <summary>
        /// Identifications are 1, 2, 3 and 5, with no 4, and TaxFreeVat finds the 0% rate by
        /// identification 5. Each entry sets both Caption and Caption_EN, while the Bulgarian table
        /// sets only Caption.
        /// </summary>
        public static readonly ReadOnlyCollection<Model.Vat> SupportedVatDefinitions = new ReadOnlyCollection<Model.Vat>(
           new List<Model.Vat>()
           {
                new Model.Vat()
                {
                     VatIdentification = 1,
                     VatPercents = new List<decimal>() { 25 },
                     Caption = "Standard 25%",
                     Caption_EN = "25% Standard"
               },
               new Model.Vat()
               {
                     VatIdentification = 2,
                     VatPercents = new List<decimal>() { 13 },
                     Caption = "Reduced 13%",
                     Caption_EN = "13% Reduced"
                },
               new Model.Vat()
               {
                     VatIdentification = 3,
                     VatPercents = new List<decimal>() { 5 },
                     Caption = "Reduced 5%",
                     Caption_EN = "5% Reduced"
                },
                new Model.Vat()
                {
                     VatIdentification = 5,
                     VatPercents = new List<decimal>() { 0 },
                     Caption = "Zero 0%",
                     Caption_EN = "0% Zero"
                }
           });
    }
}
