using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using System;

namespace NorleZo.Fiscalisation.Implementation.Canada
{
	/// <summary>
	/// Canadian client settings; the certificate serial numbers and the device identifier carry
	/// over through PreserveValues.
	/// </summary>
	public class ClientConfigurationCanada : ConfigurationValidationBase, IFiscalImplementationConfiguration
	{
		/// <summary>
		///     Gets a fiscal country of actual configuration.
		/// </summary>
		public FiscalCountry FiscalCountry => FiscalCountry.Canada;

		public string ActivitySubSector { get; set; }
		public bool CloudArchive { get; set; }

		public bool IsCertification { get; set; }

		public string CertificationCode { get; set; }

		public int? WebSrmConnectionTimeout { get; set; }

		public string OperatorIdentificationNumber { get; set; }

		public string OperatorAuthorizationCode { get; set; }

		public string BillingFileNumber { get; set; }

		public string LocationTimeZone { get; set; }

		public string RqPartnerId { get; set; }

		public string SrsId { get; set; }

		public string MainUserName { get; set; }

		public string QstNumberUser { get; set; }

		public string GstNumberUser { get; set; }

		public string ApplicationVersionId { get; set; }

		public string ApplicationVersionPrevious { get; set; }

		public string WebSrmCertSerialNumber { get; set; }

		public string SevCertSerialNumber { get; set; }

		public string DeviceIdentifier { get; set; }

		/// <summary>
		/// The body is empty, so no field of this configuration is changed by this call.
		/// </summary>
		public void Encrypt(Guid uniqueClientId)
		{

		}

		/// <summary>
		/// Preserves configuration's values from passed configuration. Preserved values are being transferred from former to actual configuration.
		/// </summary>
		/// <param name="oldConfiguration">old configuration which will be used as source for copying values</param>
		/// <returns>A value indicating whether values were changed</returns>
		public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
		{
			// Passing a null old configuration is a caller error and throws, rather than being
			// treated as having nothing to preserve.
			if (oldConfiguration == null)
			{
				throw new ArgumentNullException(nameof(oldConfiguration));
			}

			// A configuration of another type is ignored without error and nothing is copied.
			if (oldConfiguration is ClientConfigurationCanada oldHrConfiguration)
			{
				// These three values replace whatever the new configuration holds, even when the
				// old values are null.
				WebSrmCertSerialNumber = oldHrConfiguration.WebSrmCertSerialNumber;
				SevCertSerialNumber = oldHrConfiguration.SevCertSerialNumber;
				DeviceIdentifier = oldHrConfiguration.DeviceIdentifier;
			}

			// Always returns false, even when the copied values differ from the ones they
			// replaced.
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
			// Returns null rather than an empty object, so callers must handle null.
			return null;
		}
	}
}
