/*
 * Handles authentication and principal management. It keeps a case-sensitive registry of claim
 * providers by name and one SecurityProvider for principal storage and auditing. Authentication
 * runs in order: the named claim provider yields a ClaimMappingResult, the security provider turns
 * that into principal data, and the data is wrapped as a Principal that is held as current until
 * SignOff. Principal and image operations forward to the security provider. Claim-mapping
 * operations forward to a named provider, which must first be attached with AttachClaimProvider.
 */
using NorleZo.Common.Security.ClaimProvider;
using NorleZo.Common.Security.Model;

using System.Collections.ObjectModel;
using System.Security.Authentication;

namespace NorleZo.Common.Security
{
    public sealed class SecurityService
    {
        private readonly SecurityProvider _securityProvider;
        /// <summary>
        /// Set only by a successful Authenticate and cleared by SignOff; TryAuthenticate leaves it
        /// untouched.
        /// </summary>
        private Principal? _authenticatedPrincipal;
        /// <summary>
        /// Keys use the default ordinal, case-sensitive string comparison, so 'APIKEY' and 'apikey'
        /// would be separate registrations.
        /// </summary>
        private readonly Dictionary<string, IClaimProvider> _claimProviders = new Dictionary<string, IClaimProvider>();

        public const string CLAIMPROVIDER_USERNAMEPW = "USERNAMEPASSWORD";
        public const string CLAIMPROVIDER_APIKEY = "APIKEY";
        public const string CLAIMPROVIDER_REFRESHTOKEN = "REFRESHTOKEN";

        public SecurityService(SecurityProvider securityProvider)
        {
            _securityProvider = securityProvider ?? throw new ArgumentNullException(nameof(securityProvider));
        }

        /// <summary>
        /// One-shot switch: when true, the next successful Authenticate skips its success audit
        /// record and resets this to false. Failure audit records are written regardless.
        /// </summary>
        public bool DismissAuthenticationSucessAuditLogOnce { get; set; } = false;

        /// <summary>
        /// Each read builds a new read-only wrapper over the live dictionary, so later attachments
        /// show through but callers cannot add or remove providers.
        /// </summary>
        public ReadOnlyDictionary<string, IClaimProvider> ClaimProviders { get => new ReadOnlyDictionary<string, IClaimProvider>(_claimProviders); }

        /// <summary>
        /// Throws AuthenticationException at any failed stage after writing a failure audit record,
        /// and returns the Principal only when every stage passes.
        /// </summary>
        public Principal Authenticate(string claimProviderName, params string[] authentication)
        {
            if (string.IsNullOrEmpty(claimProviderName))
                throw new ArgumentNullException(nameof(claimProviderName));

            if (!_claimProviders.ContainsKey(claimProviderName))
                throw new ArgumentException($"Claim provider '{claimProviderName}' not found.");

            var claimProvider = _claimProviders[claimProviderName];

            // authentication claim
            var claimMapping = claimProvider.Authenticate(authentication);
            // Only the Failed result stops here; any other AuthenticationResult value continues to
            // the security provider. No principal id is known yet, so the audit record has none.
            if (claimMapping.AuthenticationResult == ClaimProvider.AuthenticationResult.Failed)
            {
                _securityProvider.InsertAuditRecord(SecurityAuditAction.AuthenticateClaimProvider, SecurityAuditResult.Failed, DateTime.UtcNow);
                throw new AuthenticationException($"Authentication to claim provider '{claimProviderName}' failed.");
            }

            // authenticate claim mapping
            var requestData = _securityProvider.Authenticate(claimMapping);
            // A null result is treated as a security-provider failure and is audited without a
            // principal id.
            if (requestData == null)
            {
                _securityProvider.InsertAuditRecord(SecurityAuditAction.AuthenticateSecurityProvider, SecurityAuditResult.Failed, DateTime.UtcNow);
                throw new AuthenticationException($"Authentication to security provider failed.");
            }

            // principal
            var principal = _GetPrincipal(requestData);
            if (principal == null)
            {
                _securityProvider.InsertAuditRecord(SecurityAuditAction.AuthenticatePrincipal, SecurityAuditResult.Failed, DateTime.UtcNow, requestData.PrincipalId);
                throw new AuthenticationException($"Authentication for principal '{requestData.PrincipalId}' failed.");
            }

            // The flag is consumed only on this success path, so a failed attempt leaves it set
            // for the next call.
            if (!this.DismissAuthenticationSucessAuditLogOnce)
                _securityProvider.InsertAuditRecord(SecurityAuditAction.AuthenticatePrincipal, SecurityAuditResult.Success, DateTime.UtcNow, principal.PrincipalId);
            else
                this.DismissAuthenticationSucessAuditLogOnce = false;

            _authenticatedPrincipal = principal;
            return principal;
        }

        /// <summary>
        /// Same provider lookup and errors as Authenticate, but it only asks the claim provider: no
        /// security-provider step, no audit record, and the current principal is not changed.
        /// </summary>
        public bool TryAuthenticate(string claimProviderName, params string[] authentication)
        {
            if (string.IsNullOrEmpty(claimProviderName))
                throw new ArgumentNullException(nameof(claimProviderName));

            if (!_claimProviders.ContainsKey(claimProviderName))
                throw new ArgumentException($"Claim provider '{claimProviderName}' not found.");

            var claimProvider = _claimProviders[claimProviderName];

            return claimProvider.TryAuthenticate(authentication);
        }

        /// <summary>
        /// Clears only the current principal; attached claim providers and the audit flag stay as
        /// they are.
        /// </summary>
        public void SignOff()
        {
            _authenticatedPrincipal = null;
        }

        /// <summary>
        /// A duplicate name throws ArgumentException, and a null name throws from the dictionary
        /// lookup. The provider's ClaimProviderName is overwritten with the registration name
        /// before the provider is added, so its mappings are stored under this key.
        /// </summary>
        public void AttachClaimProvider(string claimProviderName, IClaimProvider claimProvider)
        {
            if (_claimProviders.ContainsKey(claimProviderName))
                throw new ArgumentException($"Provider '{claimProviderName}' already registered.");

            claimProvider.ClaimProviderName = claimProviderName;

            _claimProviders.Add(claimProviderName, claimProvider);
        }

        /// <summary>
        /// Stores the new principal, then wraps the caller's own request data instead of reloading
        /// it. The returned Principal therefore carries exactly the supplied values, including the
        /// supplied PrincipalId.
        /// </summary>
        public Principal CreatePrincipal(PrincipalRequestData newPrincipal)
        {
            if (newPrincipal == null)
                throw new ArgumentNullException(nameof(newPrincipal));

            _securityProvider.CreatePrincipal(newPrincipal);

            return _GetPrincipal(newPrincipal);
        }

        /// <summary>
        /// Loads the principal first, so an unknown id fails with KeyNotFoundException before
        /// anything is written. It then updates and reloads, returning the stored state after the
        /// update rather than the input.
        /// </summary>
        public PrincipalRequestData UpdatePrincipal(PrincipalRequestData updatePrincipal)
        {
            if (updatePrincipal == null)
                throw new ArgumentNullException(nameof(updatePrincipal));

            if (updatePrincipal.PrincipalId == Guid.Empty)
                throw new ArgumentException($"{nameof(updatePrincipal.PrincipalId)} must not be Guid.Empty.", nameof(updatePrincipal));

            var currentData = _securityProvider.GetPrincipalData(updatePrincipal.PrincipalId);
            if (currentData == null)
                throw new KeyNotFoundException($"Principal with id {updatePrincipal.PrincipalId} not found.");

            _securityProvider.UpdatePrincipal(updatePrincipal);

            return _securityProvider.GetPrincipalData(updatePrincipal.PrincipalId)!;
        }

        /// <summary>
        /// Guid.Empty is rejected as ArgumentNullException here and in the lock, unlock and image
        /// methods below.
        /// </summary>
        public void DeletePrincipal(Guid principalId)
        {
            if (principalId == Guid.Empty)
                throw new ArgumentNullException(nameof(principalId));

            _securityProvider.DeletePrincipal(principalId);
        }

        public void LockPrincipal(Guid principalId)
        {
            if (principalId == Guid.Empty)
                throw new ArgumentNullException(nameof(principalId));

            _securityProvider.LockPrincipal(principalId);
        }

        public void UnlockPrincipal(Guid principalId)
        {
            if (principalId == Guid.Empty)
                throw new ArgumentNullException(nameof(principalId));

            _securityProvider.UnlockPrincipal(principalId);
        }

        public Guid? GetPrincipalIdFromEmail(string email)
        {
            return _securityProvider.GetPrincipalIdFromEmail(email);
        }

        /// <summary>
        /// Unlike the image methods, Guid.Empty is not checked and is passed on to the provider;
        /// UpdatePrincipal treats a null result as not found.
        /// </summary>
        public PrincipalRequestData? GetPrincipalData(Guid principalId)
        {
            return _securityProvider.GetPrincipalData(principalId);
        }

        public byte[]? GetPrincipalImage(Guid principalId)
        {
            if (principalId == Guid.Empty)
                throw new ArgumentNullException(nameof(principalId));

            return _securityProvider.GetPrincipalImage(principalId);
        }

        public void DeletePrincipalImage(Guid principalId)
        {
            if (principalId == Guid.Empty)
                throw new ArgumentNullException(nameof(principalId));

            _securityProvider.DeletePrincipalImage(principalId);
        }

        /// <summary>
        /// A null or zero-length array is rejected, both as ArgumentNullException, so the provider
        /// always receives at least one byte.
        /// </summary>
        public void UpdatePrincipalImage(Guid principalId, byte[] imageBytes)
        {
            if (principalId == Guid.Empty)
                throw new ArgumentNullException(nameof(principalId));

            if (imageBytes == null || imageBytes.Length == 0)
                throw new ArgumentNullException(nameof(imageBytes));

            _securityProvider.UpdatePrincipalImage(principalId, imageBytes);
        }

        /// <summary>
        /// Checks the same arguments that the ClaimProvider base class checks, plus that the
        /// provider name is registered. validFrom and validTo are passed on without being compared.
        /// </summary>
        public void StoreClaimMapping(string claimProviderName, PrincipalRequestData principal, string claimType, string claimValue, DateTime validFrom, DateTime? validTo)
        {
            if (string.IsNullOrEmpty(claimProviderName))
                throw new ArgumentNullException(nameof(claimProviderName));

            if (!_claimProviders.ContainsKey(claimProviderName))
                throw new ArgumentException($"Provider '{claimProviderName}' does not exist.");

            if (principal == null)
                throw new ArgumentNullException(nameof(principal));

            if (string.IsNullOrEmpty(claimType))
                throw new ArgumentNullException(nameof(claimType));

            if (string.IsNullOrEmpty(claimValue))
                throw new ArgumentNullException(nameof(claimValue));

            var claimProvider = _claimProviders[claimProviderName];
            claimProvider.StoreClaimMapping(principal, claimType, claimValue, validFrom, validTo);
        }

        public ClaimMapping? ReadClaimMapping(string claimProviderName, Principal principal, string claimType)
        {
            if (string.IsNullOrEmpty(claimProviderName))
                throw new ArgumentNullException(nameof(claimProviderName));

            if (!_claimProviders.ContainsKey(claimProviderName))
                throw new ArgumentException($"Provider '{claimProviderName}' does not exist.");

            if (principal == null)
                throw new ArgumentNullException(nameof(principal));

            if (string.IsNullOrEmpty(claimType))
                throw new ArgumentNullException(nameof(claimType));

            var claimProvider = _claimProviders[claimProviderName];
            return claimProvider.ReadClaimMapping(principal, claimType);
        }

        public void DeleteClaimMapping(string claimProviderName, Guid principalId, string claimType)
        {
            if (string.IsNullOrEmpty(claimProviderName))
                throw new ArgumentNullException(nameof(claimProviderName));

            if (!_claimProviders.ContainsKey(claimProviderName))
                throw new ArgumentException($"Provider '{claimProviderName}' does not exist.");

            if (principalId == Guid.Empty)
                throw new ArgumentNullException(nameof(principalId));

            if (string.IsNullOrEmpty(claimType))
                throw new ArgumentNullException(nameof(claimType));

            var claimProvider = _claimProviders[claimProviderName];
            claimProvider.DeleteClaimMapping(principalId, claimType);
        }

        /// <summary>
        /// Only the provider name is checked here. claimType and claimValue are left to the
        /// provider, and the ClaimProvider base class rejects null or empty values.
        /// </summary>
        public Guid? GetPrincipalFromClaimMapping(string claimProviderName, string claimType, string claimValue)
        {
            if (string.IsNullOrEmpty(claimProviderName))
                throw new ArgumentNullException(nameof(claimProviderName));

            if (!_claimProviders.ContainsKey(claimProviderName))
                throw new ArgumentException($"Provider '{claimProviderName}' does not exist.");

            var claimProvider = _claimProviders[claimProviderName];
            return claimProvider.GetPrincipalFromClaimMapping(claimType, claimValue);
        }

        /// <summary>
        /// Works only for providers of type KeySecretClaimProvider: an unknown name throws
        /// ArgumentException, and any other provider type throws InvalidOperationException. The
        /// name is not checked for empty first, so a null name fails in ContainsKey with
        /// ArgumentNullException.
        /// </summary>
        public bool AuthenticationKeyExists(string claimProviderName, string authenticationKey)
        {
            if (string.IsNullOrEmpty(authenticationKey))
                throw new ArgumentNullException(nameof(authenticationKey));

            if (!_claimProviders.ContainsKey(claimProviderName))
                throw new ArgumentException($"Provider '{claimProviderName}' does not exist.");

            if (!(_claimProviders[claimProviderName] is KeySecretClaimProvider))
                throw new InvalidOperationException($"Getting authentication key only available on '{nameof(KeySecretClaimProvider)}'.");

            var keySecretClaimProvider = (KeySecretClaimProvider)_claimProviders[claimProviderName];
            return keySecretClaimProvider.AuthenticationKeyExists(authenticationKey);
        }

        /// <summary>
        /// Always wraps the data in a new Principal, using the internal constructor that only this
        /// assembly can call.
        /// </summary>
        private Principal? _GetPrincipal(PrincipalRequestData requestData)
        {
            return new Principal(requestData);
        }
    }
}
