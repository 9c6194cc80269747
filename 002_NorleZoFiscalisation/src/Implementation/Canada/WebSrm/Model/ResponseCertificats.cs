/*
 * Bundles the fields of a certificate response: a version string, two certificate strings, an
 * identifier, a test-case string and a list of ErrorWEBSRM entries.
 */
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Model
{
    internal class ResponseCertificats
    {
        internal string JsonVersi { get; set; }
        internal string CertificatMEVWEB { get; set; }
        internal string Certificat { get; set; }
        internal string IdApprl { get; set; }
        internal string CasEssai { get; set; }
        internal List<ErrorWEBSRM> LstErreurs { get; set; }

        /// <summary>
        /// The parameter order differs from the property order: casEssai comes first and jsonVersi
        /// fifth. Positional callers must follow this signature.
        /// </summary>
        internal ResponseCertificats(string casEssai, string certificatMEVWEB, string certif, string idApprl, string jsonVersi, List<ErrorWEBSRM> lstErreurs)
        {
            JsonVersi = jsonVersi;
            CasEssai = casEssai;
            Certificat = certif;
            CertificatMEVWEB = certificatMEVWEB;
            IdApprl = idApprl;
            LstErreurs = lstErreurs;
        }
    }
}
