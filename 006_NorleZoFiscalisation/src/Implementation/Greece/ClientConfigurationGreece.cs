/*
 * Holds the Greek client settings: archive flag, data provider type, credentials, template and
 * business fields. It also implements the configuration interface hooks. Encrypt replaces a plain
 * password with one encrypted under the client id. RemoveSensitiveData clears the license key for
 * the EMMS provider only. PreserveValues returns false, GetSecuredFields returns null, and
 * UpdateCloudConfiguration does nothing.
 */
using System;
using NorleZo.Common;
using NorleZo.Common.Security;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Greece;
public class ClientConfigurationGreece : ConfigurationValidationBase, IFiscalImplementationConfiguration
{
	public FiscalCountry FiscalCountry => FiscalCountry.Greece;

	public bool CloudArchive { get; set; }

	public MyDataProviderType MyDataProviderType { get; set; }

	public string LicenseKey { get; set; }

	public string Username { get; set; }

	public string Password { get; set; }

	public int? TemplateId { get; set; }

	public string BusinessActivity { get; set; }

	public string Aquirer { get; set; }

	public void Encrypt(Guid uniqueClientId)
	{
		// Empty passwords are skipped, and so are values that PasswordEncryption already reports
		// as encrypted, so an encrypted string is not encrypted again.
		if (!String.IsNullOrEmpty(Password) && !PasswordEncryption.IsEncryptedPasswordString(Password))
		{
			Password = ConfigurationProviderBase.EncryptString(uniqueClientId, Password);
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
		if (MyDataProviderType == MyDataProviderType.EMMS)
		{
			LicenseKey = null;
		}
	}

	public SecuredFields GetSecuredFields()
	{
		return null;
	}
}
