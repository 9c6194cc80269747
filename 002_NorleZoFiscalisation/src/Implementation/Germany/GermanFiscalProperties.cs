/*
 * Describes Germany's fiscal capabilities and rules to the shared country base class and validates
 * German clients. Most members return fixed values. The document type, business transaction, VAT
 * and payment lists come from GermanyValidation. ValidateClientImplementation collects validation
 * errors for store and terminal numbers, company identifiers, addresses, TSE parameters and the
 * taxonomy store. It returns early only when the client has no German configuration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Germany.Tse;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

using DocumentType = NorleZo.Fiscalisation.Model.Document.DocumentType;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
	public class GermanFiscalProperties : FiscalCountryPropertiesBase<GermanFiscalisationRequiredAttribute>
	{
		public override FiscalCountry FiscalCountry
		{
			get { return FiscalCountry.Germany; }
		}

		public override Version CountryModuleVersion
		{
			get { return new Version(1, 0, 14); }
		}

		public override bool FiscalLineInterface
		{
			get { return false; }
		}

		public override bool MustSendClosingPerDay
		{
			get { return true; }
		}

		public override int MaximumHourIntervalForClosing
		{
			get { return -1; }
		}

		public override ReturnAndSaleBehavior ReturnAndSaleBehavior
		{
			get { return ReturnAndSaleBehavior.OneReceiptAllowed; }
		}

		public override ReceiptDomain ReturnDomainAllowed
		{
			get { return ReceiptDomain.All; }
		}

		public override ReturnReferenceBehavior ReturnReferenceBehavior
		{
			get { return ReturnReferenceBehavior.Multiple; }
		}

		public override bool PrintFiscalDocumentNumber
		{
			get { return false; }
		}

		/// <summary>
		/// FiscalDocumentTypes and SupportedDocumentTypes return the same GermanyValidation list.
		/// </summary>
		public override List<DocumentType> FiscalDocumentTypes =>
			GermanyValidation.SupportedDocumentTypes;

		public override List<FiscalModuleEnvironment> SupportedEnvironments =>
			new List<FiscalModuleEnvironment>() { FiscalModuleEnvironment.Local, FiscalModuleEnvironment.Cloud };

		public override List<DocumentType> SupportedDocumentTypes =>
			GermanyValidation.SupportedDocumentTypes;

		public override List<DocumentType> NotSupportedDocumentTypes =>
			new List<DocumentType>
			{
				Model.Document.DocumentType.MiscellaneousNonFiscal,
				Model.Document.DocumentType.Invoice,
				Model.Document.DocumentType.DeliveryNote,
				Model.Document.DocumentType.ProformaInvoice,
				Model.Document.DocumentType.CustomerOrder,
				Model.Document.DocumentType.Inventory,
				Model.Document.DocumentType.Purchase,
				Model.Document.DocumentType.PreliminaryReceipt,
				Model.Document.DocumentType.CashCheck,
				Model.Document.DocumentType.PrintingReceipt,
			};

		/// <summary>
		/// Supported business transaction types are exactly the mapping keys, and the unsupported
		/// list is empty.
		/// </summary>
		public override List<NorleZo.Fiscalisation.Model.BusinessTransactionType> SupportedBusinessTransactionTypes=>
			GermanyValidation.SupportedBusinessTypesMapping.Keys.ToList();

		public override List<NorleZo.Fiscalisation.Model.BusinessTransactionType> NotSupportedBusinessTransactionTypes =>
			new List<BusinessTransactionType>();
		

		public override ReadOnlyCollection<Vat> SupportedVatDefinitions =>
			GermanyValidation.SupportedVatDefinitions;

		public override List<PaymentType> SupportedPaymentTypes
		{
			get
			{
				// Starts with the supported payment mapping keys and appends the conversion
				// mapping keys not yet present. For example, keys {A, B} and {B, C} give [A, B,
				// C].
				List<PaymentType> paymentTypes = new List<PaymentType>(GermanyValidation.SupportedPaymentTypesMapping.Keys);
				paymentTypes.AddRange(GermanyValidation.PaymentTypesConvertToBusinessCaseTypes.Keys.Except(paymentTypes));
				return paymentTypes;
			}
		}

		public override List<PaymentType> NotSupportedPaymentTypes =>
			new List<PaymentType> { PaymentType.CreditNote };

		public override bool CustomerDisplayMandatory
		{
			get { return false; }
		}

		public override bool AuditLogMandatory
		{
			get { return false; }
		}

		public override bool MustRecordDocumentReprint
		{
			get { return false; }
		}
		public override ReceiptDomain ReprintAllowedDomain
		{
			get { return ReceiptDomain.All; }
		}

		public override string GetCloudArchiveAccessLicense
		{
			get { return "CloudArchiveDE"; }
		}

		public override bool SurchargesPossible
		{
			get { return true; }
		}

		public override bool TrainingModeAllowed
		{
			get { return true; }
		}

		/// <summary>
		/// Throws for a null or non-German client, but reports every configuration problem as a
		/// ValidationError in the returned list.
		/// </summary>
		protected override List<ValidationError> ValidateClientImplementation(FiscalClient client)
		{
			if (client == null)
			{
				throw new ArgumentNullException(nameof(client));
			}

			if (client.FiscalCountry != FiscalCountry.Germany)
			{
				throw new ArgumentException("Client is not a german client.");
			}

			List<ValidationError> errors = new List<ValidationError>();

			// express invalid characters because of usage in posid and receiptNumber
			if (client.StoreNumber.Contains("/") || client.StoreNumber.Contains("_"))
			{
				// Each failed check appends an error and validation goes on, so one call can
				// report several errors.
				errors.Add(new ValidationError(ErrorLevel.Error, $"Store number must not contain '/' or '_'.", ""));
			}

			if (client.TerminalNumber.Contains("/") || client.TerminalNumber.Contains("_"))
			{
				errors.Add(new ValidationError(ErrorLevel.Error, $"Terminal number must not contain '/' or '_'.", ""));
			}

			// At least one entry of type TaxNumber or VatNumber is needed. Entries of other types
			// don't count, and an entry with an empty identification still satisfies this check.
			if (client.CompanyIdentification == null || client.CompanyIdentification.Count(c => c.Type == CompanyIdentification.IdentificationType.TaxNumber || c.Type == CompanyIdentification.IdentificationType.VatNumber) < 1)
			{
				errors.Add(new ValidationError(ErrorLevel.Error, $"Company identification for germany must have vat or taxnumber.", ""));
			}
			else
			{
				// Only the first entry of each type is length-checked, and an empty identification
				// skips its check.
				CompanyIdentification vat = client.CompanyIdentification.FirstOrDefault(f => f.Type == CompanyIdentification.IdentificationType.VatNumber);
				CompanyIdentification tax = client.CompanyIdentification.FirstOrDefault(f => f.Type == CompanyIdentification.IdentificationType.TaxNumber);

				if (vat != null)
				{
					if (!string.IsNullOrEmpty(vat.Identification))
					{
						// After the IsNullOrEmpty check only the upper bound can fail: 15
						// characters pass, 16 give an error.
						if (vat.Identification.Length < 1 || vat.Identification.Length > 15)
						{
							errors.Add(new ValidationError(ErrorLevel.Error, $"Vat number must be between 1 and 15 characters.", ""));
						}
					}
				}

				if (tax != null)
				{
					if (!string.IsNullOrEmpty(tax.Identification))
					{
						// Tax numbers of up to 20 characters pass, and 21 give an error.
						if (tax.Identification.Length < 1 || tax.Identification.Length > 20)
						{
							errors.Add(new ValidationError(ErrorLevel.Error, $"Tax number must be between 1 and 15 characters.", ""));
						}
					}
				}
			}

			// A null address makes FullStreet null through the null-conditional operator, so
			// IsNullOrEmpty reports it. A 61-character street gives an error.
			if (string.IsNullOrEmpty(client.CompanyAddress?.FullStreet) || client.CompanyAddress?.FullStreet?.Length < 1 ||
			    client.CompanyAddress?.FullStreet?.Length > 60)
			{
				errors.Add(new ValidationError(ErrorLevel.Error,
					$"Company address street + street number must be between 1 and 60 characters ", ""));
			}

			if (string.IsNullOrEmpty(client.StoreAddress?.FullStreet) || client.StoreAddress?.FullStreet?.Length < 1 || client.StoreAddress?.FullStreet?.Length > 60)
			{
				errors.Add(new ValidationError(ErrorLevel.Error,
					$"Store address street + street number must be between 1 and 60 characters ", ""));
			}

			// A configuration of another type counts as missing, and the early return skips the
			// TSE and taxonomy checks.
			ClientConfiguration clientConfiguration = client.FiscalModulImplementationConfiguration as ClientConfiguration;

			if (clientConfiguration == null)
			{
				errors.Add(new ValidationError(ErrorLevel.Error, "No country specific client configuration found.", ""));
				return errors;
			}

			// Without a primary TSE all TSE checks are skipped and no error is added for it here.
			if (clientConfiguration.PrimaryTse != null)
			{
				TseDriverInfo driverInfo = TseBase.GetTseDriverInfos(clientConfiguration.PrimaryTse.TseDriver);

				// An unknown driver or a driver without parameter infos skips the
				// required-parameter check.
				if (driverInfo?.Parameters != null)
				{
					List<ParameterInfo> parameterInfos = driverInfo.Parameters;

					foreach (ParameterInfo parameterInfo in parameterInfos?.Where(w => w.Required))
					{
						// The first parameter with the exact name is used. A missing list, a
						// missing parameter or an empty value all give the error.
						string parameterValue = clientConfiguration.PrimaryTse.TseParameter?.FirstOrDefault(f => f.ParameterName == parameterInfo.Name)?.ParameterValue;

						if (string.IsNullOrEmpty(parameterValue))
						{
							errors.Add(new ValidationError(ErrorLevel.Error, $"Tse parameter {parameterInfo.Name} of tse driver {driverInfo.TseDriver} is required but not set.", ""));
						}
					}
				}

				if (clientConfiguration.PrimaryTse.TseDriver == TseDriver.Fiskaly)
				{
					// A missing parameter or null value gives a null length, which compares false,
					// so only a present pin that is too short errors. "12345" errors and "123456"
					// passes.
					if (clientConfiguration.PrimaryTse.TseParameter?.FirstOrDefault(f => f.ParameterName == "tseAdminPin")?.ParameterValue?.Length < 6)
					{
						errors.Add(new ValidationError(ErrorLevel.Error, "Parameter tseAdminPin must have at least 6 characters.", ""));
					}
				}

				if (clientConfiguration.PrimaryTse.TseDriver == TseDriver.SwissbitCloud)
				{
					// Only a TaxNumber entry with a non-empty identification counts; a VAT number
					// alone gives the error.
					if (client.CompanyIdentification == null || !client.CompanyIdentification.Any(c => c.Type ==  CompanyIdentification.IdentificationType.TaxNumber && !string.IsNullOrEmpty(c.Identification)))
					{
						errors.Add(new ValidationError(ErrorLevel.Error, "Tax number of organization or company must be set if swissbit cloud is used.", ""));
					}
				}

				if (clientConfiguration.PrimaryTse.TseDriver == TseDriver.Swissbit)
				{
					// A missing parameter list or a parameter without a value skips these checks.
					Parameter param = clientConfiguration.PrimaryTse.TseParameter?.FirstOrDefault(f => f.ParameterName == "adminPin");

					// Limits are adminPin at most 5, adminPuk at most 6 and timeAdminPin at most 5
					// characters, so an adminPin "123456" gives an error.
					if (param != null && param.ParameterValue?.Length > 5)
					{
						errors.Add(new ValidationError(ErrorLevel.Error, "Admin Pin for swissbit tse must have maximum of 5 characters.", ""));
					}

					param = clientConfiguration.PrimaryTse.TseParameter?.FirstOrDefault(f => f.ParameterName == "adminPuk");

					if (param != null && param.ParameterValue?.Length > 6)
					{
						errors.Add(new ValidationError(ErrorLevel.Error, "Admin Pin for swissbit tse must have maximum of 6 characters.", ""));
					}

					param = clientConfiguration.PrimaryTse.TseParameter?.FirstOrDefault(f => f.ParameterName == "timeAdminPin");

					if (param != null && param.ParameterValue?.Length > 5)
					{
						errors.Add(new ValidationError(ErrorLevel.Error, "Admin Pin for swissbit tse must have maximum of 5 characters.", ""));
					}
				}
			}

			// Only the file store configuration is required; the cloud store configuration is not
			// checked.
			if (clientConfiguration.TaxonomyFileStoreConfiguration == null)
			{
				errors.Add(new ValidationError(ErrorLevel.Error, "Missing taxonomy file store configuration.", ""));
			}

			return errors;
		}

		/// <summary>
		/// First throws InvalidOperationException if no supported VAT definition has identification
		/// 5.
		/// </summary>
		public override Vat TaxFreeVat => GermanyValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 5);
	}
}
