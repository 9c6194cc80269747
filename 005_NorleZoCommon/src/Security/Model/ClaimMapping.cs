/*
 * Mutable record of one stored claim mapping: principal, provider, claim type and value, plus a
 * validity window whose end may be null.
 */
namespace NorleZo.Common.Security.Model
{
    public class ClaimMapping
    {
        public Guid PrincipalId { get; set; }
        public string? Provider { get; set; }
        public string? ClaimType { get; set; }
        public string? ClaimValue { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }
    }
}
