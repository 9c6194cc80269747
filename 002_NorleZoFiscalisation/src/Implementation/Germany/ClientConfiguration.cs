/*
 * Holds the German client settings: one TSE configuration, the fixed country Germany, and the
 * taxonomy file and cloud store settings. Encrypt rewrites in place the TSE parameter values that
 * the driver's parameter info marks as client-encrypted, keyed by the client id. PreserveValues
 * carries the TSE id over from an earlier configuration. RemoveSensitiveData does nothing here.
 */
using System;
using System.Linq;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Germany.Tse;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
	public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
	{
		/// <summary>
		/// Only one tse is supported.
		/// </summary>
		[GermanFiscalisationRequired]
		public TseConfiguration PrimaryTse { get; set; }

		/// <summary>
		/// Fiscal country is always germany.
		/// </summary>
		[GermanFiscalisationRequired]
		public FiscalCountry FiscalCountry
		{
			get
			{
				return FiscalCountry.Germany;
			}
		}

		/// <summary>
		/// Filestore parameters for taxonomy store.
		/// </summary>
		[GermanFiscalisationRequired]
		public TaxonomyFileStoreConfiguration TaxonomyFileStoreConfiguration { get; set; }

		/// <summary>
		/// Cloudstore parameters for taxonomy store.
		/// </summary>
		public TaxonomyCloudStoreConfiguration TaxonomyCloudStoreConfiguration { get; set; }

		/// <summary>
		/// Values are replaced in place, so a second call on the same instance passes the already
		/// replaced values through EncryptTseParameter again.
		/// </summary>
		public void Encrypt(Guid uniqueClientId)
		{
			if (PrimaryTse != null)
			{
				TseDriverInfo driverInfo = TseBase.GetTseDriverInfos(PrimaryTse.TseDriver);
				// An unknown driver leaves every parameter value unchanged.
				if (driverInfo == null)
				{
					return;
				}
				foreach (Parameter item in PrimaryTse?.TseParameter)
				{
					// The name match is exact and case-sensitive, and a parameter with no matching
					// ParameterInfo is left as it is.
					ParameterInfo paramInfo = driverInfo.Parameters.FirstOrDefault(f => f.Name == item.ParameterName);

					if (paramInfo != null && paramInfo.ClientEncrypted)
					{
						item.ParameterValue = TrustedFiscalModuleGermany.EncryptTseParameter(uniqueClientId, item.ParameterValue);
					}
				}
			}
		}

		public void PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
		{
			if (oldConfiguration == null)
			{
				throw new ArgumentNullException(nameof(oldConfiguration));
			}

			// An old configuration of another type gives null here, so nothing is copied and no
			// error is raised.
			ClientConfiguration oldClientConfiguration = oldConfiguration as ClientConfiguration;

			//backward compatibility to configuration where tse id was not set in client configuration
			if (oldClientConfiguration != null)
			{
				// The id is copied only when both configurations have a TSE with the same driver,
				// and it overwrites any id already set on the new one. For example, with the same
				// driver on both sides the new TSE takes the old id, while a changed driver keeps
				// the new id.
				if (oldClientConfiguration.PrimaryTse != null && PrimaryTse != null && PrimaryTse.TseDriver == oldClientConfiguration.PrimaryTse.TseDriver)
				{
					PrimaryTse.TseId = oldClientConfiguration.PrimaryTse.TseId;
				}
			}
		}
		public void RemoveSensitiveData()
		{
		}
	}
}
