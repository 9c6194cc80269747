/*
 * Holds Hungarian helpers: a document validator, the fixed list of supported VAT rates,
 * alternative names for some payment types, and a rounding conversion for amounts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Hungary;
public class HungarianValidation
{
	public static List<DocumentValidationError> ValidateDocument(Document document)
	{
		// Returns an empty list for every document, so no errors are ever reported.
		return new List<DocumentValidationError>();
	}

	/// <summary>
	/// Identifications are 1, 2, 3, 5 and 6. Entries 5 and 6 are both 0% and differ only by
	/// caption.
	/// </summary>
	public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>((IList<Vat>)new List<Vat>
	{
		new Vat
		{
			VatIdentification = 1,
			VatPercent = 27m,
			Caption = "Standard 27%",
			Caption_EN = "27% Standard"
		},
		new Vat
		{
			VatIdentification = 2,
			VatPercent = 18m,
			Caption = "Reduced 18%",
			Caption_EN = "18% Reduced"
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
			VatIdentification = 5,
			VatPercent = 0m,
			Caption = "Zero (AJT) 0%",
			Caption_EN = "0% Zero (AJT)"
		},
		new Vat
		{
			VatIdentification = 6,
			VatPercent = 0m,
			Caption = "Zero (AM/TAM) 0%",
			Caption_EN = "0% Zero (AM/TAM)"
		}
	});

	/// <summary>
	/// The two voucher types share one name, and loyalty and customer card share another. This is a
	/// public, mutable static field.
	/// </summary>
	public static Dictionary<PaymentType, string> PaymentOtherNameDictionary = new Dictionary<PaymentType, string>
	{
		{
			PaymentType.MultiPurposeVoucher,
			"AJÁND"
		},
		{
			PaymentType.SinglePurposeVoucher,
			"AJÁND"
		},
		{
			PaymentType.Loyalty,
			"HŰSÉG"
		},
		{
			PaymentType.CustomerCard,
			"HŰSÉG"
		}
	};
}
public static class HungaryExtensions
{
	public static double GetMiddlewareAmount(this decimal amount, bool useAbsValue = false)
	{
		if (!useAbsValue)
		{
			// Math.Round uses banker's rounding by default, so 12.345m becomes 12.34. With
			// useAbsValue set, -12.345m also becomes 12.34.
			return Convert.ToDouble(Math.Round(amount, 2));
		}
		return Convert.ToDouble(Math.Round(Math.Abs(amount), 2));
	}
}
