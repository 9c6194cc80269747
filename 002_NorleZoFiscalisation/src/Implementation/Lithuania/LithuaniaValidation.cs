/*
 * Holds Lithuania's fixed VAT rate table of 21, 9, 5 and 0 percent, each with a Lithuanian and an
 * English caption. LithuaniaFiscalProperties exposes the collection and takes identification 10,
 * the 0% entry, as its tax-free rate.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Model;

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    public class LithuaniaValidation
    {
        /// <summary>
        /// The identifications are 1, 2, 3 and 10, not consecutive, so look rates up by
        /// VatIdentification rather than by position.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(
            new List<Vat>
            {
                new Vat
                    {VatIdentification = 1, VatPercents = new List<decimal>() {(decimal) 21}, Caption = "Standartinis 21%", Caption_EN = "21% Standard"},
                new Vat
                    {VatIdentification = 2, VatPercents = new List<decimal>() {(decimal) 9}, Caption = "Lengvatinis 9%", Caption_EN = "9% Reduced"},
                new Vat
                    {VatIdentification = 3, VatPercents = new List<decimal>() {(decimal) 5}, Caption = "Lengvatinis 5%", Caption_EN = "5% Reduced"},
                new Vat
                    {VatIdentification = 10, VatPercents = new List<decimal>() {(decimal) 0}, Caption = "0% proc. PVM tarifas", Caption_EN = "0% Zero"},
            }
        );
    }
}
