/*
 * Declares settable GUID identifiers for a client and its organisation.
 */
namespace NorleZo.Common.Licensing
{
	public interface IClientClaim
	{
		#region Properties

		Guid UniqueClientId { get; set; }
		Guid OrganisationId { get; set; }

		#endregion Properties
	}
}
