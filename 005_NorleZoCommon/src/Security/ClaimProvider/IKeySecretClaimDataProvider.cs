/*
 * Declares storage contracts for claim mappings, which tie a claim provider's claim type and value
 * to a principal GUID over a validity period. A derived contract adds key-and-secret
 * authentication records kept per claim provider. An AuthenticationResult enum with two codes is
 * also defined.
 */
namespace NorleZo.Common.Security.ClaimProvider
{
	public enum AuthenticationResult
	{
		Sucess = 0x01,
		Failed = 0x02
	}

	public interface IClaimDataProvider
	{
		#region Methods

		Guid? GetPrincipalIdFromClaimMapping(string claimProvider, string claimType, string claimValue, DateTime requestDate);

		void StoreClaimMapping(string claimProviderName, Guid principalId, string claimType, string claimValue, DateTime validFrom, DateTime? validTo);

		void DeleteClaimMapping(string claimProviderName, Guid principalId, string claimType);

		Model.ClaimMapping? ReadClaimMapping(string claimProviderName, Guid principalId, string claimType);

		#endregion Methods
	}

	public interface IKeySecretClaimDataProvider : IClaimDataProvider
	{
		#region Methods

		string? ReadAuthentication(string claimProvider, string authenticationKey, out bool mustChange);

		void AddAuthentication(string claimProvider, string authenticationKey, string secret);

		void DeleteAuthentication(string claimProvider, string authenticationKey);

		void UpdateAuthentication(string claimProvider, string authenticationKey, string secret);

		bool AuthenticationKeyExists(string claimProvider, string authenticationKey);

		#endregion Methods
	}
}
