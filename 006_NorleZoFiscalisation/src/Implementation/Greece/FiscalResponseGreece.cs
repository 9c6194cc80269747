/*
 * Builds Greek fiscal responses and reads their country-specific values back.
 * GetFiscalResponseGreece stores the invoice UID and authentication code in the additional fields,
 * under keys equal to the names of the InvoiceUid and AuthenticationCode extension readers.
 * CheckCountryAdditionalFields uses reflection over this class's public static methods to require
 * a key for each reader. A new public static method therefore needs a matching key, or must be
 * excluded by name in the check, or validation will throw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Greece;
public static class FiscalResponseGreece
{
	public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
	{
		if (additionalFields == null)
		{
			throw new ArgumentNullException("additionalFields");
		}
		MethodInfo[] methods = typeof(FiscalResponseGreece).GetMethods(BindingFlags.Static | BindingFlags.Public);
		foreach (MethodInfo methodInfo in methods)
		{
			// The two non-reader methods are excluded by name. For example, a dictionary holding
			// only "InvoiceUid" throws MissingMemberException for "AuthenticationCode".
			if (!(methodInfo.Name == "CheckCountryAdditionalFields") && !(methodInfo.Name == "GetFiscalResponseGreece") && !additionalFields.ContainsKey(methodInfo.Name))
			{
				throw new MissingMemberException("Field '" + methodInfo.Name + "' does not exist.");
			}
		}
	}

	public static FiscalResponse GetFiscalResponseGreece(int fiscalisationDocumentNumber, List<DocumentTaxPosition> taxPositions, long fiscalDocumentStartTime, string signature, string cashRegisterId, string printMessage, string errorDescription, string qrCode, string invoiceUid, string authenticationCode, Dictionary<string, string> printingFields = null)
	{
		Dictionary<string, object> additionalFields = new Dictionary<string, object>
		{
			{ "InvoiceUid", invoiceUid },
			{ "AuthenticationCode", authenticationCode }
		};
		// The document number is passed both as an integer and as its decimal string.
		return new FiscalResponse(FiscalCountry.Greece, fiscalisationDocumentNumber, fiscalisationDocumentNumber.ToString(), taxPositions, fiscalDocumentStartTime, signature, cashRegisterId, printMessage, printingFields, additionalFields, null, errorDescription, null, qrCode, null);
	}

	public static string InvoiceUid(this FiscalResponse fiscalResponse)
	{
		// This throws KeyNotFoundException if the response was built without this key, and returns
		// null if the stored value is null.
		return (string)fiscalResponse.AdditionalFields["InvoiceUid"];
	}

	public static string AuthenticationCode(this FiscalResponse fiscalResponse)
	{
		return (string)fiscalResponse.AdditionalFields["AuthenticationCode"];
	}
}
