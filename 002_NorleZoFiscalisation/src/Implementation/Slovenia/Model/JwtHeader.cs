/*
 * Header of a signed JSON token, built from a signing algorithm name and the signing certificate.
 * The constructor copies the certificate's subject and issuer names and stores its serial number
 * as converted by Conversion.DecimalFromHex. JsonProperty attributes supply the lowercase key
 * names, and the parameterless constructor lets Newtonsoft rebuild a header read back from a
 * response.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using NorleZo.Common;

namespace NorleZo.Fiscalisation.Implementation.Slovenia.Model
{

    public class JwtHeader
    {
        public JwtHeader() { }
        public JwtHeader(string algorithm, X509Certificate2 certificate)
        {
            // Both arguments are required, and an empty algorithm is rejected in the same way as a
            // null one.
            if (string.IsNullOrEmpty(algorithm))
                throw new ArgumentNullException(nameof(algorithm));
            if (certificate == null)
                throw new ArgumentNullException(nameof(certificate));
                
            Alg = algorithm;
            Subject_name = certificate.Subject;
            Issuer_name = certificate.Issuer;
            // X509Certificate2.SerialNumber is a hexadecimal string; Serial holds the result of
            // converting it.
            Serial = Conversion.DecimalFromHex(certificate.SerialNumber);
        }
        
        [JsonProperty("alg")]
        public string Alg { get; set; }
        
        [JsonProperty("subject_name")]
        public string Subject_name { get; set; }
        
        [JsonProperty("issuer_name")]
        public string Issuer_name { get; set; }
        
        [JsonProperty("serial")]
        public string Serial { get; set; }
    }
}
