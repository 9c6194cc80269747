/*
 * License failure that ExceptionStatusCodeMapper maps to 402 Payment Required, optionally carrying
 * the client and the requested license id.
 */
using System;

namespace NorleZo.Fiscalisation.Entities
{
    public class LicenseException : ApplicationException
    {
        /// <summary>
        /// This constructor leaves ClientId as Guid.Empty and RequestedLicenseId as null.
        /// </summary>
        public LicenseException(string message) : base(message)
        {
        }

        public LicenseException(Guid clientId, string requestedLicenseId, string message) : base(message)
        {
            ClientId = clientId;
            RequestedLicenseId = requestedLicenseId;
        }

        public Guid ClientId { get; private set; }

        public string RequestedLicenseId { get; private set; }
    }
}
