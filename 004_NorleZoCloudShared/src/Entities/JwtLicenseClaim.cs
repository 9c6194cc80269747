/*
 * Implements IClientClaim with settable license ids, the client and organisation GUIDs, and the
 * token request time, and holds no logic.
 */
using System;
using NorleZo.Common.Licensing;

namespace NorleZo.Cloud.Shared.Entities
{
    public class JwtLicenseClaim : IClientClaim
    {
        public string LicenseId { get; set; }

        public string AccessLicenseId { get; set; }

        public Guid UniqueClientId { get; set; }

        public Guid OrganisationId { get; set; }

        public DateTimeOffset TokenRequestDate { get; set; }
    }
}
