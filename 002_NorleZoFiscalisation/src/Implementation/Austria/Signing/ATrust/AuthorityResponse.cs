/*
 * JSON shape of the authority lookup reply, reading its zdaid field.
 */
namespace NorleZo.Fiscalisation.Implementation.Austria.Signing.ATrust
{
    class AuthorityResponse
    {
        [Newtonsoft.Json.JsonProperty("zdaid")]
        public string CertificateAuthority;
    }
}
