using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
	/// <summary>
	/// Common base for taxonomy stores; Compress applies to both file and cloud stores.
	/// </summary>
	public class TaxonomyStoreConfiguration : ConfigurationValidationBase
	{
		/// <summary>
		/// Enable or disable compression of taxonomy files.
		/// </summary>
		public bool Compress { get; set; }
	}

	public class TaxonomyFileStoreConfiguration : TaxonomyStoreConfiguration
	{
		/// <summary>
		/// Full path to a local directory where taxonomy files are stored.
		/// If not set default directory of user profile will be taken.
		/// E.g. windows: %UserProfile%\AppData\Local\NorleZo\FiscalService\TaxonomyStore
		/// </summary>
		public string LocalStorePath { get; set; }
	}

	public class TaxonomyCloudStoreConfiguration : TaxonomyStoreConfiguration
	{
	}
}
