namespace NorleZo.Fiscalisation.Implementation.Austria.Signing.PrimeSign
{
    /// <summary>
    /// Only the two serial fields are copied into Certificate; the others are deserialized but not
    /// used by the shown code.
    /// </summary>
    public class PrimeSignCertificate
    {
        [Newtonsoft.Json.JsonProperty("SubjectDN")]
        public string SubjectDn { get; set; }//Distinguished name of the certificate's subject.

        [Newtonsoft.Json.JsonProperty("IssuerDN")]
        public string IssuerDn { get; set; }//Distinguished name of the certificate's issuer.

        /// <summary>
        /// Serial in decimal text form.
        /// </summary>
        public string SerialNumber { get; set; }

        public string SerialNumberHex { get; set; }//Certificate's serial number formatted as a lowercase hex number.

        public ulong NotBefore { get; set; }//Validity start date expressed in UNIX time.

        public ulong NotAfter { get; set; }//Validity end date expressed in UNIX time.
    }
}
