/*
 * Defines the portal permission flags, the principal kinds and the security audit codes, plus two
 * contracts. A claim provider turns raw credential strings into a ClaimMappingResult. A security
 * provider turns such a result into principal data and records audit entries.
 */
using Newtonsoft.Json;
using NorleZo.Common.Converter;
using NorleZo.Common.Security.Model;

namespace NorleZo.Common.Security
{
	/// <summary>
	/// The converter writes PortalPermission as an integer, so combined flags travel as one number,
	/// for example Write | Export = 3.
	/// </summary>
	[JsonConverter(typeof(IntEnumJsonConverter<PortalPermission>))]
	[Flags]
	public enum PortalPermission
	{
		#region Fields

		Default = 0x0,
		Write = 0x01,
		Export = 0X02,
		UserManagement = 0x04,
		Configuration = 0x08,
		ValidateTaxArchive = 0x10,
		ClaimSupportTicket = 0x20,
		/// <summary>
		/// -1 has every bit set, so All includes every flag listed here and any added later.
		/// </summary>
		All = -1,

		#endregion Fields
	}

	public enum PrincipalType
	{
		User = 0x0,
		ApiKey = 0x03,
		AccessLink = 0x04,
	}

	public enum SecurityAuditAction
	{
		AuthenticateClaimProvider = 0x01,
		AuthenticateSecurityProvider = 0x02,
		AuthenticatePrincipal = 0x03,
	}

	public enum SecurityAuditResult
	{
		Success = 0x0,
		Failed = 0x01,
	}

	public interface IClaimProvider
	{
		#region Properties

		string ClaimProviderName { get; set; }

		#endregion Properties

		#region Methods

		ClaimMappingResult Authenticate(params string[] authentication);

		void StoreClaimMapping(PrincipalRequestData principal, string claimType, string claimValue, DateTime validFrom, DateTime? validTo);

		ClaimMapping ReadClaimMapping(Principal principal, string claimType);

		void DeleteClaimMapping(Guid principalId, string claimType);

		Guid? GetPrincipalFromClaimMapping(string claimType, string claimValue);

		bool TryAuthenticate(params string[] authentication);

		#endregion Methods
	}

	public interface ISecurityProvider
	{
		#region Properties

		Guid ClientId { get; }

		#endregion Properties

		#region Methods

		void InsertAuditRecord(SecurityAuditAction action, SecurityAuditResult result, DateTime executionDateUtc, Guid? principalId = null);

		PrincipalRequestData Authenticate(ClaimMappingResult claimMapping);

		void CreatePrincipal(PrincipalRequestData newPrincipal);

		void DeletePrincipal(Guid principalId);

		Guid? GetPrincipalIdFromEmail(string email);

		PrincipalRequestData GetPrincipalData(Guid principalId);

		#endregion Methods
	}
}
