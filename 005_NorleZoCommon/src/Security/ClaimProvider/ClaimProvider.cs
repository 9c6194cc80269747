/*
 * Base class for claim providers. Subclasses supply Authenticate and TryAuthenticate. The shared
 * methods validate their arguments and forward storage, lookup and deletion of claim mappings to
 * the injected IClaimDataProvider, tagged with ClaimProviderName so that each provider's mappings
 * stay apart in the data store.
 */
using NorleZo.Common.Security.Model;

namespace NorleZo.Common.Security.ClaimProvider
{
    public abstract class ClaimProvider : IClaimProvider
    {
        /// <summary>
        /// Required storage backend; the constructor rejects null, so the mapping methods below
        /// call it without further checks.
        /// </summary>
        protected IClaimDataProvider _claimDataProvider;

        public ClaimProvider(IClaimDataProvider claimDataProvider)
        {
            _claimDataProvider = claimDataProvider ?? throw new ArgumentNullException(nameof(claimDataProvider));
        }

        /// <summary>
        /// Every data-provider call is scoped by this name. SecurityService.AttachClaimProvider
        /// assigns it the registration key; until something sets it, the value is null.
        /// </summary>
        public virtual string ClaimProviderName { get; set; }

        public abstract ClaimMappingResult Authenticate(params string[] authentication);

        public abstract bool TryAuthenticate(params string[] authentication);

        public void StoreClaimMapping(PrincipalRequestData principal, string claimType, string claimValue, DateTime validFrom, DateTime? validTo)
        {
            if (principal == null)
                throw new ArgumentNullException(nameof(principal));

            if (string.IsNullOrEmpty(claimType))
                throw new ArgumentNullException(nameof(claimType));

            if (string.IsNullOrEmpty(claimValue))
                throw new ArgumentNullException(nameof(claimValue));

            _claimDataProvider.StoreClaimMapping(ClaimProviderName, principal.PrincipalId, claimType, claimValue, validFrom, validTo);
        }

        public ClaimMapping? ReadClaimMapping(Principal principal, string claimType)
        {
            if (principal == null)
                throw new ArgumentNullException(nameof(principal));

            if (string.IsNullOrEmpty(claimType))
                throw new ArgumentNullException(nameof(claimType));

            return _claimDataProvider.ReadClaimMapping(this.ClaimProviderName, principal.PrincipalId, claimType);
        }

        /// <summary>
        /// Guid.Empty counts as a missing id here and is reported as ArgumentNullException.
        /// </summary>
        public void DeleteClaimMapping(Guid principalId, string claimType)
        {
            if (principalId == Guid.Empty)
                throw new ArgumentNullException(nameof(principalId));

            if (string.IsNullOrEmpty(claimType))
                throw new ArgumentNullException(nameof(claimType));

            _claimDataProvider.DeleteClaimMapping(this.ClaimProviderName, principalId, claimType);
        }

        public Guid? GetPrincipalFromClaimMapping(string claimType, string claimValue)
        {
            if (string.IsNullOrEmpty(claimType))
                throw new ArgumentNullException(nameof(claimType));

            if (string.IsNullOrEmpty(claimValue))
                throw new ArgumentNullException(nameof(claimValue));

            // Passes the current local time (DateTime.Now, not UTC) as the reference instant for
            // the lookup; the other mapping calls pass no time.
            return _claimDataProvider.GetPrincipalIdFromClaimMapping(this.ClaimProviderName, claimType, claimValue, DateTime.Now);
        }
    }
}
