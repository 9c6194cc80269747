/*
 * Holds Portugal's client configuration and builds and reads Portugal-specific fiscal responses.
 * The configuration keeps web-service credentials and encrypts the password in place, with a key
 * tied to the client id. GetFiscalResponsePortugal stores an invoice number, plus any of four
 * document keys named in PortugalDocumentAdditionalFields, in a response's additional fields.
 * InvoiceNo reads that number back. CheckCountryAdditionalFields uses reflection to verify that
 * every accessor like InvoiceNo will find its key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using NorleZo.Common;
using NorleZo.Common.Security;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Portugal
{
	public class ClientConfigurationPortugal
		: ConfigurationValidationBase, IFiscalImplementationConfiguration
	{
		public FiscalCountry FiscalCountry
		{
			get
			{
				return FiscalCountry.Portugal;
			}
		}

		public bool CloudArchive { get; set; }

		public int? SoftwareCertificateNumber { get; set; }

		public string NifSoftwareProducer { get; set; }

		/// <summary>
		/// DataAnnotations validation fails when this is null. The `new` modifier hides an
		/// inherited member of the same name, so code typed as the base type reads that member
		/// instead of this one.
		/// </summary>
		[Required]
		public new ProgramType? ProgramType { get; set; }

		public bool CashVatSchemaApplied { get; set; }

		public string WseUsername { get; set; }

		public string WsePassword { get; set; }

		public bool SupportOnlySafTExport { get; set; } = false;

		/// <summary>
		/// Encrypts WsePassword for storage; a value already encrypted is kept. Cloud update does
		/// nothing for this configuration.
		/// </summary>
		public void Encrypt(Guid uniqueClientId)
		{
			// The method skips null, empty and already encrypted values, so calling it repeatedly
			// is harmless. Without the encrypted-string check, a second call would encrypt the
			// ciphertext again.
			if (!String.IsNullOrEmpty(WsePassword) && !PasswordEncryption.IsEncryptedPasswordString(WsePassword))
			{
				WsePassword = ConfigurationProviderBase.EncryptString(uniqueClientId, WsePassword);
			}
		}

		public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
		{
			return false;
		}

		public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
		{
		}

		public void RemoveSensitiveData()
		{
			// Once this is null, a later Encrypt call leaves it null because of its empty check.
			WsePassword = null;
		}

		public SecuredFields GetSecuredFields()
		{
			return null;
		}
	}

	public static class FiscalResponsePortugal
	{
		public static void CheckCountryAdditionalFields(System.Collections.ObjectModel.ReadOnlyDictionary<string, object> additionalFields)
		{
			if (additionalFields == null)
			{
				throw new ArgumentNullException(nameof(additionalFields));
			}

			// Without FlattenHierarchy, only statics declared on this class are returned. Today
			// that means InvoiceNo is the only name checked. Any public static accessor added
			// later must also have its key written by GetFiscalResponsePortugal, or this check
			// throws.
			foreach (MethodInfo method in typeof(FiscalResponsePortugal).GetMethods(BindingFlags.Static | BindingFlags.Public))
			{
				if (method.Name != nameof(CheckCountryAdditionalFields) && method.Name != nameof(GetFiscalResponsePortugal))
				{
					if (!additionalFields.ContainsKey(method.Name))
					{
						// For example, a dictionary holding only "AtCudPortugal" fails here with
						// "Field 'InvoiceNo' does not exist."
						throw new MissingMemberException("Field '" + method.Name + "' does not exist.");
					}
				}
			}
		}

		public static FiscalResponse GetFiscalResponsePortugal(
			int fiscalisationDocumentNumber,
			List<DocumentTaxPosition> taxPositions,
			long fiscalDocumentStartTime,
			string signature,
			string cashRegisterId,
			string printMessage,
			string errorDescription,
			string qrCode,
			string InvoiceNo,
			Dictionary<string, string> documentAdditionalFields)
		{
			var additional = new Dictionary<string, object>();
			// nameof on the parameter gives "InvoiceNo", the same key that the InvoiceNo extension
			// reads and the check above requires. The value may be null.
			additional.Add(nameof(InvoiceNo), InvoiceNo);

			// Each of the four keys is copied only when the document has it, so a missing key
			// stays missing in the response rather than becoming a null entry.
			if (documentAdditionalFields.ContainsKey(PortugalDocumentAdditionalFields.ATCUD))
			{
				additional[PortugalDocumentAdditionalFields.ATCUD] = documentAdditionalFields[PortugalDocumentAdditionalFields.ATCUD];
			}

			if (documentAdditionalFields.ContainsKey(PortugalDocumentAdditionalFields.FiscalDocumentType))
			{
				additional[PortugalDocumentAdditionalFields.FiscalDocumentType] = documentAdditionalFields[PortugalDocumentAdditionalFields.FiscalDocumentType];
			}

			if (documentAdditionalFields.ContainsKey(PortugalDocumentAdditionalFields.Hash))
			{
				additional[PortugalDocumentAdditionalFields.Hash] = documentAdditionalFields[PortugalDocumentAdditionalFields.Hash];
			}

			if (documentAdditionalFields.ContainsKey(PortugalDocumentAdditionalFields.HashControl))
			{
				additional[PortugalDocumentAdditionalFields.HashControl] = documentAdditionalFields[PortugalDocumentAdditionalFields.HashControl];
			}

			// The document number is passed both as an int and as its decimal string, for example
			// 42 and "42".
			return new FiscalResponse(
				FiscalCountry.Portugal,
				fiscalisationDocumentNumber,
				fiscalisationDocumentNumber.ToString(),
				taxPositions,
				fiscalDocumentStartTime,
				signature,
				cashRegisterId,
				printMessage,
				null,
				additional,
				null,
				errorDescription,
				null,
				qrCode,
				null
			);
		}

		public static string InvoiceNo(this FiscalResponse fiscalResponse)
		{
			// The key is always present in responses built by GetFiscalResponsePortugal. A stored
			// null value casts to a null string.
			return (string)fiscalResponse.AdditionalFields[nameof(InvoiceNo)];
		}
	}

	/// <summary>
	/// These key names are shared by the incoming document fields and the response's additional
	/// fields, which is why GetFiscalResponsePortugal can copy values across unchanged.
	/// </summary>
	public static class PortugalDocumentAdditionalFields
	{
		public static string ATCUD = "AtCudPortugal";
		public static string Hash = "HashPortugal";
		public static string HashControl = "HashControlPortugal";
		public static string FiscalDocumentType = "DocumentTypePortugal";
	}

	/// <summary>
	/// Can only be placed on properties. Because it inherits RequiredAttribute, a marked property
	/// fails validation when its value is null.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class PortugalFiscalisationRequiredAttribute : RequiredAttribute {
		public PortugalFiscalisationRequiredAttribute() {
		}
    }
}
