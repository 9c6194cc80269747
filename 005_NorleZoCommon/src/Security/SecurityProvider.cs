/*
 * Abstract storage and audit backend, bound to one client, to which SecurityService delegates
 * every principal operation. Subclasses implement persistence. SecurityService treats a null
 * result from Authenticate as a failed authentication and checks GetPrincipalData for null before
 * an update.
 */
using NorleZo.Common.Security.Model;

namespace NorleZo.Common.Security
{
    public abstract class SecurityProvider : ISecurityProvider
    {
        public SecurityProvider(Guid clientId)
        {
            // A client id of Guid.Empty is rejected, so every provider instance is bound to a
            // non-empty client id.
            if (clientId == Guid.Empty)
                throw new ArgumentException($"{nameof(ClientId)} must not be {nameof(Guid.Empty)}.", "clientId");
            this.ClientId = clientId;
        }

        public Guid ClientId { get; }

        /// <summary>
        /// principalId stays null for audit records written before any principal is known, such as
        /// a failed claim-provider step.
        /// </summary>
        public abstract void InsertAuditRecord(SecurityAuditAction action, SecurityAuditResult result, DateTime executionDateUtc, Guid? principalId = null);

        public abstract PrincipalRequestData Authenticate(ClaimMappingResult claimMapping);

        public abstract void CreatePrincipal(PrincipalRequestData newPrincipal);

        public abstract void UpdatePrincipal(PrincipalRequestData updatePrincipal);

        public abstract void DeletePrincipal(Guid principalId);

        public abstract void LockPrincipal(Guid principalId);

        public abstract void UnlockPrincipal(Guid principalId);

        public abstract Guid? GetPrincipalIdFromEmail(string email);

        public abstract PrincipalRequestData GetPrincipalData(Guid principalId);

        public abstract byte[]? GetPrincipalImage(Guid principalId);

        public abstract void DeletePrincipalImage(Guid principalId);

        public abstract void UpdatePrincipalImage(Guid principalId, byte[] imageBytes);
    }
}
