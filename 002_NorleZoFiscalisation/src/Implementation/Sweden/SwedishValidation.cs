/*
 * Defines the fixed set of VAT rates Sweden supports: 25, 12, 6 and 0 percent, each holding one
 * percentage. It also offers a document check that returns a list of validation errors.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
namespace NorleZo.Fiscalisation.Implementation.Sweden;

public class SwedishValidation
{
	/// <summary>
	/// Built once when the type loads; the ReadOnlyCollection wrapper stops callers from adding or
	/// removing entries.
	/// </summary>
	public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(new List<Vat>
	{
		new Vat
		{
			// Identifications run 1 to 4 in the same order as the rates, highest rate first.
			VatIdentification = 1,
			VatPercents = [25m],
			Caption = "Standard 25 %"
		},
		new Vat
		{
			VatIdentification = 2,
			VatPercents = [12m],
			Caption = "Reduced 12 %"
		},
		new Vat
		{
			VatIdentification = 3,
			VatPercents = [6m],
			Caption = "Reduced 6 %"
		},
		new Vat
		{
			VatIdentification = 4,
			VatPercents = [0m],
			Caption = "Zero 0 %"
		}
	});

	public static List<DocumentValidationError> ValidateDocument(Document document)
	{
		return new List<DocumentValidationError>();
	}
}
