/*
 * Holds the Lithuanian client fiscal configuration: registration numbers, certificate identifiers,
 * terminal parameters and the activation flag. PreserveValues carries the stored registration and
 * certificate identifiers and the activation flag over from an earlier configuration into this
 * one. GetSecuredFields hands out the Lithuania-specific secured fields through the base
 * SecuredFields type.
 */
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using System;

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
	public class ClientConfigurationLithuania : ConfigurationValidationBase, IFiscalImplementationConfiguration
	{
		public FiscalCountry FiscalCountry => FiscalCountry.Lithuania;

		public bool CloudArchive { get; set; }

		public string IekaSecurityModuleCertificateId { get; set; }

		public string CashRegisterRegistrationId { get; set; }

		public string CashRegisterRegistrationNo { get; set; }

		public string SecurityModuleRegistrationNo { get; set; }

		public string TransportCertificateSerialNumber { get; set; }

		public Guid ServiceCompanyId { get; set; }

		public LithuaniaTerminalParameter LithuaniaTerminalParameter { get; set; }

		public bool SuccessfullActivateAtIeka { get; set; }

		public SecuredFieldsLithuania SecuredFields { get; set; }

		public void Encrypt(Guid uniqueClientId)
		{
		}

		/// <summary>
		/// Override current values with values from previous client configuration
		/// </summary>
		/// <param name="oldConfiguration">Previous client configuration</param>
		/// <returns>Always false</returns>
		public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
		{
			if (oldConfiguration == null)
			{
				throw new ArgumentNullException(nameof(oldConfiguration));
			}

			// An earlier configuration of another type makes the cast yield null, so nothing is
			// copied and the method still returns false.
			var previousConfiguration = oldConfiguration as ClientConfigurationLithuania;
			if (previousConfiguration != null)
			{
				IekaSecurityModuleCertificateId = previousConfiguration.IekaSecurityModuleCertificateId;
				CashRegisterRegistrationId = previousConfiguration.CashRegisterRegistrationId;
				CashRegisterRegistrationNo = previousConfiguration.CashRegisterRegistrationNo;
				SecurityModuleRegistrationNo = previousConfiguration.SecurityModuleRegistrationNo;
				TransportCertificateSerialNumber = previousConfiguration.TransportCertificateSerialNumber;

				// CloudArchive, ServiceCompanyId, LithuaniaTerminalParameter and SecuredFields are
				// not copied, so they keep whatever this instance already holds.
				SuccessfullActivateAtIeka = previousConfiguration.SuccessfullActivateAtIeka;
			}

			return false;
		}

		public void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
		{
		}

		public void RemoveSensitiveData()
		{
		}

		public SecuredFields GetSecuredFields()
		{
			// Returns the stored object itself, typed as the base SecuredFields, so it is null if
			// the property was never set.
			return this.SecuredFields;
		}
	}
}
