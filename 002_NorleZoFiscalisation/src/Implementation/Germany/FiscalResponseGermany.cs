/*
 * Builds German fiscal responses and reads their country-specific values back as extension
 * methods. GetFiscalResponseGermany packs TSE and transaction data into an additional-fields
 * dictionary whose keys equal the reader method names. It checks the dictionary with
 * CheckCountryAdditionalFields and hands it to a FiscalResponse. The check finds keys by
 * reflection, so every new public static reader needs a matching key in the builder. Most readers
 * cast directly, so a missing key or a value of another boxed type throws.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
	public static class FiscalResponseGermany
	{
		public static void CheckCountryAdditionalFields(ReadOnlyDictionary<string, object> additionalFields)
		{
			if (additionalFields == null)
			{
				throw new ArgumentNullException(nameof(additionalFields));
			}

			// Extension methods are public static and are returned too. That makes every reader
			// method here a key the dictionary must contain.
			foreach (MethodInfo mi in typeof(FiscalResponseGermany).GetMethods(BindingFlags.Static | BindingFlags.Public))
			{
				// These two are skipped by their literal names, so renaming either one makes the
				// check demand a key for it.
				if (mi.Name == "CheckCountryAdditionalFields" || mi.Name == "GetFiscalResponseGermany") // This method and construction method shall not be checked.
				{
					continue;
				}

				// Only the presence of a key is checked: a null value or a value of the wrong type
				// passes, and extra keys are not rejected.
				if (!additionalFields.ContainsKey(mi.Name))
				{
					throw new MissingMemberException("Field '" + mi.Name + "' does not exist.");
				}
			}
		}

		public static FiscalResponse GetFiscalResponseGermany(int fiscalDocumentNumber, List<DocumentTaxPosition> taxPositions, string signature,
			string cashRegisterId, string printMessage, string errorDescription,
			string qrCodeDataString, long transactionStartTime, long transactionEndTime, string processData, string processType,
			string tseSerial, string tseTimeFormat, string tseHashAlgorithm, string tsePublicKey, long tseSignatureCounter,
			string tseCertificate, int fiscalDocumentRevision)
		{
			// Each key must equal the name of a reader method below, or the check throws
			// MissingMemberException.
			var additionalFields = new Dictionary<string, object>
			{
				{"QrCodeDataString", qrCodeDataString},
				{"TransactionStartTime", transactionStartTime},
				{"TransactionEndTime", transactionEndTime},
				{"ProcessData", processData },
				{"ProcessType", processType},
				{"TseSerial", tseSerial},
				{"TseTimeFormat", tseTimeFormat},
				{"TseHashAlgorithm", tseHashAlgorithm},
				{"TsePublicKey", tsePublicKey},
				{"TseSignatureCounter", tseSignatureCounter},
				{"TseCertificate", tseCertificate},
				{"FiscalDocumentRevision", fiscalDocumentRevision}
			};

			CheckCountryAdditionalFields(new ReadOnlyDictionary<string, object>(additionalFields));

			// fiscalDocumentNumber is passed both as the number and as its ToString form, for
			// example 42 and "42". The mutable dictionary is passed, not the read-only wrapper
			// used for the check.
			return new FiscalResponse(FiscalCountry.Germany, fiscalDocumentNumber,
					fiscalDocumentNumber.ToString(), taxPositions, transactionStartTime, signature,
					cashRegisterId, printMessage, additionalFields, null, errorDescription, null);
		}

		/// <summary>
		/// The unboxing cast needs the stored value to be a long; a field holding a boxed int
		/// throws InvalidCastException.
		/// </summary>
		public static long TransactionStartTime(this FiscalResponse fiscalResponse)
		{
			return (long)fiscalResponse.AdditionalFields["TransactionStartTime"];
		}

		public static long TransactionEndTime(this FiscalResponse fiscalResponse)
		{
			return (long)fiscalResponse.AdditionalFields["TransactionEndTime"];
		}

		public static string ProcessData(this FiscalResponse fiscalResponse)
		{
			return (string)fiscalResponse.AdditionalFields["ProcessData"];
		}

		public static string ProcessType(this FiscalResponse fiscalResponse)
		{
			return (string)fiscalResponse.AdditionalFields["ProcessType"];
		}

		public static long TseSignatureCounter(this FiscalResponse fiscalResponse)
		{
			return (long)fiscalResponse.AdditionalFields["TseSignatureCounter"];
		}

		public static string TseSerial(this FiscalResponse fiscalResponse)
		{
			return (string)fiscalResponse.AdditionalFields["TseSerial"];
		}

		public static string TseCertificate(this FiscalResponse fiscalResponse)
		{
			return (string)fiscalResponse.AdditionalFields["TseCertificate"];
		}

		public static string TseHashAlgorithm(this FiscalResponse fiscalResponse)
		{
			return (string)fiscalResponse.AdditionalFields["TseHashAlgorithm"];
		}

		public static string TsePublicKey(this FiscalResponse fiscalResponse)
		{
			return (string)fiscalResponse.AdditionalFields["TsePublicKey"];
		}

		public static string TseTimeFormat(this FiscalResponse fiscalResponse)
		{
			return (string)fiscalResponse.AdditionalFields["TseTimeFormat"];
		}

		public static int FiscalDocumentRevision(this FiscalResponse fiscalResponse)
		{
			// Unlike the other readers, a missing key gives 0. Convert.ToInt32 also accepts other
			// numeric types, for example a boxed long 3 gives 3, and a null value gives 0.
			return fiscalResponse.AdditionalFields.ContainsKey("FiscalDocumentRevision") ? Convert.ToInt32(fiscalResponse.AdditionalFields["FiscalDocumentRevision"]) : default(int);
		}

		/// <summary>
		/// This field will be moved to standard field QrCode of fiscal response.
		/// This field will be removed from upon version 1.9.
		/// </summary>
		[Obsolete("This field will be moved to standard field QrCode of fiscal response. This field will be removed from upon version 1.9.")]
		public static string QrCodeDataString(this FiscalResponse fiscalResponse)
		{
			// The builder still fills this key, and while this method exists the reflection check
			// keeps requiring it.
			return (string)fiscalResponse.AdditionalFields["QrCodeDataString"];
		}
	}
}
