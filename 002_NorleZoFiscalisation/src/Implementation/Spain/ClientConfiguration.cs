/*
 * Holds Spain-specific fiscal settings: a cloud archive flag, a TicketBaiDevLicense string and a
 * SoftwareCompanyNifCode, all freely settable, with the fiscal country fixed to Spain.
 */
using System;
using System.ComponentModel.DataAnnotations;
using NorleZo.Fiscalisation.Configuration;
namespace NorleZo.Fiscalisation.Implementation.Spain;

public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
{
	/// <summary>
	/// It has no setter and returns a constant, so it can never report another country.
	/// </summary>
	public FiscalCountry FiscalCountry => FiscalCountry.Spain;

	public bool CloudArchive { get; set; }

	public string TicketBaiDevLicense { get; set; }

	public string SoftwareCompanyNifCode { get; set; }

	public void Encrypt(Guid uniqueClientId)
	{
	}

	public void PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
	{
	}

	public void RemoveSensitiveData()
	{
	}
}
