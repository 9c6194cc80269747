/*
 * Builds Lithuanian fiscal responses and reads their country-specific values back.
 * GetFiscalResponseLithuania stores those values in an additional-fields dictionary whose keys
 * equal the names of the getter extension methods below. The getters later fetch their entry by
 * that name and cast it. Before the response is created, CheckCountryAdditionalFields uses
 * reflection to demand a key for each public static method other than itself and the builder. A
 * getter added without a matching key therefore makes every build throw MissingMemberException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
	public static class FiscalResponseLithuania
	{
		public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
		{
			if (additionalFields == null)
			{
				throw new ArgumentNullException(nameof(additionalFields));
			}

			// Only public static methods are listed, so the private _ConvertToNullableInt is not
			// checked. Any new public static helper placed in this class would need a key of its
			// own name.
			foreach (var method in typeof(FiscalResponseLithuania).GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				// These two methods are not getters and have no entry in the dictionary.
				if (method.Name == nameof(CheckCountryAdditionalFields) || method.Name == nameof(GetFiscalResponseLithuania))
				{
					continue;
				}

				// Only key presence is tested, and only in one direction: a null value passes, and
				// keys with no matching getter are accepted.
				if (!additionalFields.ContainsKey(method.Name))
				{
					throw new MissingMemberException($"Field '{method.Name}' does not exist.");
				}
			}
		}

		/// <summary>
		/// Build FiscalResponse Lithuania specific
		/// </summary>
		/// <param name="userMessage">Can be empty or null</param>
		public static FiscalResponse GetFiscalResponseLithuania(
			int fiscalDocumentNumber,
			List<DocumentTaxPosition> taxPositions,
			long fiscalDocumentStartTime,
			string signature,
			string cashRegisterId,
			Dictionary<string, string> printingFields,
			string errorDescription,
			string securityModuleNr,
			string documentCode,
			string receiptCode,
			string qrCode,
			int closingReportNumber,
			byte[] documentHash,
			string userMessage = "",
			string slipSignature = "",
			int? dayFiscalDocNr = null,
			int? dayNonFiscalDocNr = null,
			bool? certificatesUpdateRequired = null,
			string taxChangeNumber = null,
			DateTime? lastTaxChangeDateTime = null,
			DateTimeOffset? currentClosingDateTime = null,
			DateTimeOffset? previousClosingDateTime = null,
			LtResponseValues ltResponseValues = null
			)
		{
			// Each key must match a getter's method name exactly. When ltResponseValues is null,
			// its seven entries are still added, with null values, so the check below still
			// passes.
			var additionalFields = new Dictionary<string, object>
				{
					{ "SecurityModuleNr", securityModuleNr },
					{ "DocumentCode", documentCode },
					{ "ReceiptCode", receiptCode },
					{ "ClosingReportNumber", closingReportNumber },
					{ "SlipSignature", slipSignature },
					{ "DocumentHash", documentHash },
					{ "DayFiscalDocNr", dayFiscalDocNr },
					{ "DayNonFiscalDocNr", dayNonFiscalDocNr },
					{ "DayCashDrawerOpenings", ltResponseValues?.DayCashDrawerOpenings },
					{ "CertificatesUpdateRequired", certificatesUpdateRequired },
					{ "TaxChangeNumber", taxChangeNumber },
					{ "LastTaxChangeDateTime", lastTaxChangeDateTime },
					{ "CurrentClosingDateTime", currentClosingDateTime },
					{ "PreviousClosingDateTime", previousClosingDateTime },
					{ "DayTotalSalesAmount", ltResponseValues?.DayTotalSalesAmount },
					{ "DayTotalSalesTaxAmount", ltResponseValues?.DayTotalSalesTaxAmount },
					{ "DayCanceledReceiptsDocumentsQuantity", ltResponseValues?.DayCanceledReceiptsDocumentsQuantity },
					{ "DayCanceledReceiptsDocumentsAmount", ltResponseValues?.DayCanceledReceiptsDocumentsAmount },
					{ "GrandTotalOfSales", ltResponseValues?.GrandTotalOfSales },
					{ "GrandTotalOfSalesTax", ltResponseValues?.GrandTotalOfSalesTax },
				};

			// The check runs on every build, before the printing fields are touched.
			CheckCountryAdditionalFields(new ReadOnlyDictionary<string, object>(additionalFields));

			// A non-null dictionary from the caller is changed in place by the Add calls below.
			if (printingFields == null)
			{
				printingFields = new Dictionary<string, string>();
			}

			// models specific printing fields
			printingFields.Add("EKA_Nr.", cashRegisterId);
			// Like the line above, each Add throws ArgumentException if the caller's dictionary
			// already holds that key.
			printingFields.Add("Saugos_modulio_ID", securityModuleNr);
			printingFields.Add("Kvito_parašas", slipSignature);
			printingFields.Add("Kvito_kodas", receiptCode);

			// The document number is passed twice, as the int and as its decimal string, e.g. 42
			// and "42".
			return new FiscalResponse(
				FiscalCountry.Lithuania,
				fiscalDocumentNumber,
				fiscalDocumentNumber.ToString(),
				taxPositions,
				fiscalDocumentStartTime,
				signature,
				cashRegisterId,
				string.Empty,
				printingFields,
				additionalFields,
				userMessage,
				errorDescription,
				null,
				qrCode,
				null);
		}

		#region getters

		public static string SecurityModuleNr(this FiscalResponse fiscalResponse)
		{
			// The getters expect a response built by GetFiscalResponseLithuania. A missing key
			// fails in the indexer, and a stored value of another type makes the direct cast throw
			// InvalidCastException.
			return (string)fiscalResponse.AdditionalFields["SecurityModuleNr"];
		}

		public static string DocumentCode(this FiscalResponse fiscalResponse)
		{
			return (string)fiscalResponse.AdditionalFields["DocumentCode"];
		}

		public static string ReceiptCode(this FiscalResponse fiscalResponse)
		{
			return (string)fiscalResponse.AdditionalFields["ReceiptCode"];
		}

		public static int ClosingReportNumber(this FiscalResponse fiscalResponse)
		{
			return (int)fiscalResponse.AdditionalFields["ClosingReportNumber"];
		}

		public static string SlipSignature(this FiscalResponse fiscalResponse)
		{
			return (string)fiscalResponse.AdditionalFields["SlipSignature"];
		}

		public static byte[] DocumentHash(this FiscalResponse fiscalResponse)
		{
			// The cast returns the stored array reference, so changes to it affect the response's
			// data.
			return (byte[])fiscalResponse.AdditionalFields["DocumentHash"];
		}

		public static int? DayFiscalDocNr(this FiscalResponse fiscalResponse)
		{
			// The value is routed through _ConvertToNullableInt because the stored int? may be
			// null.
			return _ConvertToNullableInt(fiscalResponse.AdditionalFields["DayFiscalDocNr"]);
		}

		public static int? DayNonFiscalDocNr(this FiscalResponse fiscalResponse)
		{
			return _ConvertToNullableInt(fiscalResponse.AdditionalFields["DayNonFiscalDocNr"]);
		}

		public static int? DayCashDrawerOpenings(this FiscalResponse fiscalResponse)
		{
			return _ConvertToNullableInt(fiscalResponse.AdditionalFields["DayCashDrawerOpenings"]);
		}

		public static int? CertificatesUpdateRequired(this FiscalResponse fiscalResponse)
		{
			// The value is stored as a bool? but returned as an int?: true gives 1, false gives 0
			// and null stays null.
			return _ConvertToNullableInt(fiscalResponse.AdditionalFields["CertificatesUpdateRequired"]);
		}

		public static string TaxChangeNumber(this FiscalResponse fiscalResponse)
		{
			return (string)fiscalResponse.AdditionalFields["TaxChangeNumber"];
		}

		public static DateTime? LastTaxChangeDateTime(this FiscalResponse fiscalResponse)
		{
			// Unboxing null to DateTime? yields null, and a boxed DateTime unboxes directly.
			return (DateTime?)fiscalResponse.AdditionalFields["LastTaxChangeDateTime"];
		}

		public static DateTimeOffset? CurrentClosingDateTime(this FiscalResponse fiscalResponse)
		{
			var currentClosingDateTime = (DateTimeOffset?)fiscalResponse.AdditionalFields["CurrentClosingDateTime"];

			// Null stays null; any other value comes back unchanged.
			return currentClosingDateTime == null ? (DateTimeOffset?)null : (DateTimeOffset)currentClosingDateTime;
		}

		public static DateTimeOffset? PreviousClosingDateTime(this FiscalResponse fiscalResponse)
		{
			DateTimeOffset? previousClosingDateTime = (DateTimeOffset?)fiscalResponse.AdditionalFields["PreviousClosingDateTime"];

			return previousClosingDateTime == null ? (DateTimeOffset?)null : (DateTimeOffset)previousClosingDateTime;
		}

		public static decimal? DayTotalSalesAmount(this FiscalResponse fiscalResponse)
		{
			// Unboxing to decimal? requires the stored value to be exactly a decimal or null; a
			// boxed double, for example, throws InvalidCastException.
			return (decimal?)fiscalResponse.AdditionalFields["DayTotalSalesAmount"];
		}

		public static decimal? DayTotalSalesTaxAmount(this FiscalResponse fiscalResponse)
		{
			return (decimal?)fiscalResponse.AdditionalFields["DayTotalSalesTaxAmount"];
		}

		public static int? DayCanceledReceiptsDocumentsQuantity(this FiscalResponse fiscalResponse)
		{
			// Converting rather than unboxing accepts other numeric types, e.g. a stored long 3
			// gives 3. A value outside the int range throws OverflowException.
			return _ConvertToNullableInt(fiscalResponse.AdditionalFields["DayCanceledReceiptsDocumentsQuantity"]);
		}

		public static decimal? DayCanceledReceiptsDocumentsAmount(this FiscalResponse fiscalResponse)
		{
			return (decimal?)fiscalResponse.AdditionalFields["DayCanceledReceiptsDocumentsAmount"];
		}

		public static decimal? GrandTotalOfSales(this FiscalResponse fiscalResponse)
		{
			return (decimal?)fiscalResponse.AdditionalFields["GrandTotalOfSales"];
		}

		public static decimal? GrandTotalOfSalesTax(this FiscalResponse fiscalResponse)
		{
			return (decimal?)fiscalResponse.AdditionalFields["GrandTotalOfSalesTax"];
		}

		private static int? _ConvertToNullableInt(object value)
		{
			// Convert.ToInt32 accepts any IConvertible and rounds halves to even, e.g. decimal 2.5
			// gives 2, 3.5 gives 4 and true gives 1.
			return value == null ? (int?)null : Convert.ToInt32(value);
		}

		#endregion
	}
}
