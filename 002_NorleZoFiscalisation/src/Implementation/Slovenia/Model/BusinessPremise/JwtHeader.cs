/*
 * Extends the signing header with a fixed content type and type. As public getter-only properties,
 * they are still serialized into the header JSON.
 */
using System.Security.Cryptography.X509Certificates;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model.BusinessPremise
{

    public class JwtHeader : Fiscalisation.Implementation.Slovenia.Model.JwtHeader
    {
        public JwtHeader() { }
        public JwtHeader(string algorithm, X509Certificate2 certificate) : base(algorithm, certificate) { }

        public string cty => "application/json";
        public string typ => "JOSE";
    }
}
