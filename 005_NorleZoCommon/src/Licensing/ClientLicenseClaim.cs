using System;
using System.Collections.Generic;

namespace NorleZo.Common.Licensing
{
    /// <summary>
    /// Class the represents all suitable licensings assoziiated to a customer.
    /// </summary>
    public class ClientLicenseClaim : IClientClaim
    {
        /// <summary>
        /// Gets or sets the unique identifier of the licensee in the form of <see cref="Guid"/>; typically the organisation account Id
        /// </summary>
        public Guid UniqueClientId { get; set; }

        /// <summary>
        /// Gets or sets the organisation unique identifier that is associated to the <see cref="ClientAppRegistration"/>.
        /// </summary>
        public Guid OrganisationId { get; set; }

        /// <summary>
        /// Gets or sets the distributor id/tenant id of the organisation account.
        /// </summary>
        public Guid DistributorId { get; set; }

        /// <summary>
        /// Gets or sets the date when the client has requested the list of licensings
        /// </summary>
        public DateTimeOffset RequestDate { get; set; }

        /// <summary>
        /// Gets or sets the date of license validity; when the date is available, the registered application may use the license, until this 
        /// date -- client is not allowed to store the license, has to revalidate before using on older versions.
        /// The actual <see cref="RequestDate"/> might defer for the date when the license has been issued at the first time and the date when what the
        /// local client validates the data through the private key
        /// </summary>
        public DateTimeOffset LicenseValidity { get; set; }

        /// <summary>
        /// Gets or sets the list of licensings; non-obsoletes version stops to allow access when not present.
        /// </summary>
        public List<License> Licenses { get; set; } = new List<License>();
    }
}
