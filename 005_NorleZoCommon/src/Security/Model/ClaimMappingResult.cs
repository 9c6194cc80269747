/*
 * Immutable outcome of a claim provider's Authenticate call; the principal id defaults to null
 * when only a result is given.
 */
using NorleZo.Common.Security.ClaimProvider;

namespace NorleZo.Common.Security.Model
{
    public sealed class ClaimMappingResult
    {
        public ClaimMappingResult(AuthenticationResult result, Guid? principalId = null)
        {
            AuthenticationResult = result;
            PrincipalId = principalId;
        }

        public AuthenticationResult AuthenticationResult { get; }
        public Guid? PrincipalId { get; }
    }
}
