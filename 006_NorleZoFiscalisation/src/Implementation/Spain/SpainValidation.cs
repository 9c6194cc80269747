/*
 * Static Spanish tax reference data made up of the supported VAT definitions, reseller surcharge
 * rates keyed by number, and the region names from the TicketBAI and Verifactu lists. The class
 * has no instance state, and these members are initialised once when the type is first used.
 */
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System.Collections.ObjectModel;

namespace NorleZo.Fiscalisation.Implementation.Spain;

public class SpainValidation
{
	public SpainValidation()
	{
	}

	/// <summary>
	/// The identifiers skip 4, 7, 8 and 9, so look entries up by VatIdentification and not by list
	/// position. The eight 0% entries differ only in identifier and caption.
	/// </summary>
	public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new(
    [
        new Vat { VatIdentification = 1, VatPercent = 21, Caption = "Tipo general 21%", Caption_EN = "Standard rate 21%" },
	    new Vat { VatIdentification = 2, VatPercent = 10, Caption = "Tipo reducido 10%", Caption_EN = "Reduced rate 10%" },
	    new Vat { VatIdentification = 3, VatPercent = 4, Caption = "Tipo superreducido 4%", Caption_EN = "Super-reduced rate 4%" },
	    new Vat { VatIdentification = 5, VatPercent = 0, Caption = "No sujeto a impuestos Art. 7, 14, Otros 0%", Caption_EN = "Not subject to taxes art. 7, 14, Others 0%" },
	    new Vat { VatIdentification = 6, VatPercent = 0, Caption = "No imponible 0%", Caption_EN = "Non-taxable 0%" },
	    new Vat { VatIdentification = 10, VatPercent = 0, Caption = "Excepto por el artículo 20 0%", Caption_EN = "Exempt by art. 20 0%" },
	    new Vat { VatIdentification = 11, VatPercent = 0, Caption = "Excepto por el artículo 21 0%", Caption_EN = "Exempt by art. 21 0%" },
	    new Vat { VatIdentification = 12, VatPercent = 0, Caption = "Excepto por el artículo 22 0%", Caption_EN = "Exempt by art. 22 0%" },
	    new Vat { VatIdentification = 13, VatPercent = 0, Caption = "Excepto por los artículos 23 y 24 0%", Caption_EN = "Exempt by art. 23 and 24 0%" },
	    new Vat { VatIdentification = 14, VatPercent = 0, Caption = "Excepto por el artículo 25 0%", Caption_EN = "Exempt by art. 25 0%" },
	    new Vat { VatIdentification = 15, VatPercent = 0, Caption = "Excepto por otros 0%", Caption_EN = "Exempt by others 0%" }
    ]);

    /// <summary>
    /// Keys 1 to 3 map to the percentages 5.2, 1.4 and 0.5, each of type AdditionalTaxType.Other.
    /// </summary>
    public static ReadOnlyDictionary<int, AdditionalTax> ResellerAdditionalTaxes = new(new Dictionary<int, AdditionalTax>
	{
		{ 1, new AdditionalTax
		{
			AdditionalTaxType = AdditionalTaxType.Other,
			TaxPercent = 5.2m
		}
		},
		{ 2, new AdditionalTax
		{
			AdditionalTaxType = AdditionalTaxType.Other,
			TaxPercent = 1.4m
		}
		},
		{ 3, new AdditionalTax
		{
			AdditionalTaxType = AdditionalTaxType.Other,
			TaxPercent = .5m
		}
		}
	});

    /// <summary>
    /// TicketBAI regions come first, then Verifactu regions, each mapped through Regions.GetRegion,
    /// and a region found in both lists appears twice.
    /// </summary>
    public static List<string> SupportedFiscalRegions = SpainFiscalProperties.TicketBaiRegions.Concat(SpainFiscalProperties.VerifactuRegions).Select(s => Regions.GetRegion(s)).ToList();
}
